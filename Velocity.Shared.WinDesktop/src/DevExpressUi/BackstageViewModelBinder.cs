/*
 * Keeps a ribbon backstage view and a backstage view model in step in both directions. On
 * construction it builds tab, button and separator items from the view model's item list. It then
 * watches the view model's visibility and current tab, and listens to the control's and the
 * ribbon's show and hide events. View-model visibility calls the ribbon's show or hide, and the
 * control's visibility is written back into the view model. Tab content is built lazily: each
 * tab's client control starts hidden, and its visibility changes are queued and handled on a later
 * message, which builds the tab's view on show and disposes it on hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Velocity.Shared.Framework;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop.Native;
using Velocity.Shared.WinDesktop.Services;

namespace Velocity.Shared.WinDesktop.DevExpressUi
{
    public sealed class BackstageViewModelBinder : IDisposable
    {
        private readonly IBackstageViewModel _vm;
        private readonly IWinFormImageSource _imageSource;
        private readonly IViewManager _viewManager;
        private readonly BackstageViewControl _backstageViewControl;
        private readonly RibbonControl _ribbon;
        private readonly CompositeDisposable _subs = new CompositeDisposable();
        /// <summary>
        /// Pending (client control, visible) pairs in arrival order, filled by
        /// ClientControlVisibleChanged and drained by ProcessVisibilityChanges.
        /// </summary>
        private readonly List<Tuple<BackstageViewClientControl, bool>> _visibilityChanges = new List<Tuple<BackstageViewClientControl, bool>>();

        public BackstageViewModelBinder(
            IWinFormImageSource imageSource,
            IViewManager viewManager,
            IBackstageViewModel vm,
            RibbonControl ribbon,
            BackstageViewControl backstageViewControl)
        {
            _vm = vm;
            _imageSource = imageSource;
            _viewManager = viewManager;
            _backstageViewControl = backstageViewControl;
            _ribbon = ribbon;

            Bind();
        }

        public void Bind()
        {
            // Builds the items before subscribing, so the handlers below find the tabs already
            // added when they look one up.
            LoadBackstageItems(_vm.BackstageItems);

            _subs.Add(
                _vm
                .WatchProperty(a => a.BackstageVisible)
                .Subscribe(BackstageVisibleChanged));

            _backstageViewControl.VisibleChanged += BackstageViewControlVisibleChanged;

            _subs.Add(
                _vm.WatchProperty(a => a.CurrentBackstageTabItem)
                .Subscribe(
                    CurrentBackstageTabItemChanged));

            _ribbon.BeforeApplicationButtonContentControlShow += RibbonBeforeApplicationButtonContentControlShow;
            _ribbon.AfterApplicationButtonContentControlHidden += RibbonAfterApplicationButtonContentControlHidden;
        }

        public void BackstageVisibleChanged(bool visible)
        {
            // Each branch acts only when the control differs from the requested state. The
            // control's VisibleChanged writes back into BackstageVisible, and this check stops
            // that echoed value from showing or hiding the ribbon content again.
            if (visible && !_backstageViewControl.Visible)
            {
                _ribbon.ShowApplicationButtonContentControl();
            }

            if (!visible && _backstageViewControl.Visible)
            {
                _ribbon.HideApplicationButtonContentControl();
            }
        }

        private void BackstageViewControlVisibleChanged(object sender, EventArgs e)
        {
            // Mirrors the control into the view model. The selection is reapplied on show because
            // CurrentBackstageTabItemChanged skips tab changes made while the backstage is hidden.
            _vm.BackstageVisible = _backstageViewControl.Visible;

            if (_backstageViewControl.Visible)
            {
                SetCurrentBackstageTabItem(_vm.CurrentBackstageTabItem);
            }
        }

        private void CurrentBackstageTabItemChanged(BackstageTabItemViewModel backstageTabItemViewModel)
        {
            // While the backstage is hidden the selection is left alone; it is applied the next
            // time the backstage is shown.
            if (!_backstageViewControl.Visible)
            {
                return;
            }

            SetCurrentBackstageTabItem(backstageTabItemViewModel);
        }

        private void RibbonAfterApplicationButtonContentControlHidden(object sender, EventArgs e)
        {
            // Reuses the visibility handler so the view model learns that the backstage was hidden
            // through the ribbon.
            BackstageViewControlVisibleChanged(sender, e);
        }

        private void SetCurrentBackstageTabItem(BackstageTabItemViewModel backstageTabItemViewModel)
        {
            _backstageViewControl.BeginUpdate();
            // Matches by the view-model reference stored in Tag. If no tab matches, FirstOrDefault
            // yields null and no tab is selected; BeginUpdate and EndUpdate batch the change.
            var tabItem = _backstageViewControl.Items.OfType<BackstageViewTabItem>().FirstOrDefault(a => a.Tag == backstageTabItemViewModel);
            _backstageViewControl.SelectedTab = tabItem;
            _backstageViewControl.EndUpdate();
        }

        private void RibbonBeforeApplicationButtonContentControlShow(object sender, EventArgs e)
        {
            SetCurrentBackstageTabItem(_vm.CurrentBackstageTabItem);
        }

        private void LoadBackstageItems(System.Collections.ObjectModel.ObservableCollection<BackstageItemViewModel> backstageItems)
        {
            _backstageViewControl.SuspendLayout();

            // Each item becomes a tab, a button or a separator according to its runtime type; an
            // item of none of these types is skipped.
            foreach (var backstageItem in backstageItems)
            {
                var tabItem = backstageItem as BackstageTabItemViewModel;

                if (tabItem != null)
                {
                    // The client control starts hidden and carries the tab view model in Tag.
                    // ProcessVisibilityChanges casts that Tag to build the tab's view once the
                    // control becomes visible.
                    var content = new ExtendedBackstageViewClientControl();
                    content.Tag = tabItem;
                    content.Visible = false;
                    content.VisibleChanged += ClientControlVisibleChanged;

                    _backstageViewControl.Controls.Add(content);

                    var backstageViewTabItem = new BackstageViewTabItem
                    {
                        Caption = tabItem.Caption,
                        Tag = backstageItem,
                        ContentControl = content
                    };
                    _backstageViewControl.Items.Add(backstageViewTabItem);
                }

                var buttonItem = backstageItem as BackstageButtonItemViewModel;

                if (buttonItem != null)
                {
                    var backstageViewButtonItem = new BackstageViewButtonItem
                    {
                        Caption = buttonItem.Caption,
                        Tag = buttonItem,
                        KeyTip = buttonItem.KeyTip,
                        Glyph = _imageSource.GetImage(buttonItem.ImageId, 16),
                        AllowGlyphSkinning = DefaultBoolean.True
                    };
                    backstageViewButtonItem.ItemClick += ButtonItemClick;

                    _backstageViewControl.Items.Add(backstageViewButtonItem);
                }

                if (backstageItem is BackstageSeparatorItemViewModel)
                {
                    _backstageViewControl.Items.Add(new BackstageViewItemSeparator());
                }
            }

            _backstageViewControl.ResumeLayout(false);
            _backstageViewControl.PerformLayout();
        }

        private static void ButtonItemClick(object sender, BackstageViewItemEventArgs e)
        {
            // Items whose Tag is not a button view model are ignored, and disabled buttons run no
            // action.
            var buttonItem = e.Item.Tag as BackstageButtonItemViewModel;

            if (buttonItem == null)
            {
                return;
            }

            if (buttonItem.IsEnabled)
            {
                buttonItem.Action();
            }
        }

        private void ClientControlVisibleChanged(object sender, EventArgs e)
        {
            var control = (BackstageViewClientControl)sender;

            // Records the change and defers processing to a later message through the current
            // SynchronizationContext, so this must be raised on a thread that has one. Changes
            // made in one burst are handled together, and later posts find the list already empty.
            _visibilityChanges.Add(Tuple.Create(control, control.Visible));

            SynchronizationContext.Current.Post(_ =>
            {
                ProcessVisibilityChanges();
            },
            null);
        }

        private void ProcessVisibilityChanges()
        {
            // Redraw is suspended over the whole batch and the control is refreshed afterwards, so
            // the swap of views is painted together.
            ControlHelper.SuspendRedraw(_backstageViewControl);

            // Takes the first pending control, applies only its last recorded state and drops all
            // of its entries. For [(A,true),(B,true),(A,false)], A is handled as hidden and B as
            // shown, in two passes.
            while (_visibilityChanges.Count > 0)
            {
                var clientControl = _visibilityChanges[0].Item1;
                var visible = _visibilityChanges.Last(a => a.Item1 == clientControl).Item2;
                _visibilityChanges.RemoveAll(a => a.Item1 == clientControl);

                clientControl.SuspendLayout();

                if (visible)
                {
                    // A new view model and view are built on every show, so a tab's state does not
                    // survive hiding.
                    var viewModel = ((BackstageTabItemViewModel)clientControl.Tag).ViewModelFactory();
                    viewModel.Initialize();

                    var view = (Control)_viewManager.GetControlView(viewModel);
                    view.Dock = DockStyle.Fill;
                    clientControl.Controls.Add(view);

                    // Focus is queued so that it happens after the view has been added and layout
                    // has resumed.
                    UiThread.Queue(
                        () =>
                            {
                                view.Focus();
                            });
                }
                else
                {
                    // Copies the children before clearing and then disposes them, because Clear
                    // removes controls without disposing them.
                    var views = clientControl.Controls.Cast<Control>().ToList();
                    clientControl.Controls.Clear();
                    views.ForEach(a => a.Dispose());
                }

                clientControl.ResumeLayout();
            }

            ControlHelper.ResumeRedraw(_backstageViewControl);
            _backstageViewControl.Refresh();
        }

        public void Dispose()
        {
            // Drops the view-model subscriptions and detaches the control and ribbon handlers that
            // Bind attached.
            _subs.Dispose();
            _backstageViewControl.VisibleChanged -= BackstageViewControlVisibleChanged;
            _ribbon.BeforeApplicationButtonContentControlShow -= RibbonBeforeApplicationButtonContentControlShow;
            _ribbon.AfterApplicationButtonContentControlHidden -= RibbonAfterApplicationButtonContentControlHidden;
        }
    }
}
