/*
 * Shows a searchable grid of docsets from the view model, lets the user download or remove each
 * one, and shows a progress bar in place of the action button while a docset downloads. The
 * constructor wires grid events, icons and fonts. Setup then waits for the view model to
 * initialize, caches one icon per distinct image id, binds the grid and subscribes to each
 * docset's PropertyChanged. Those notifications force a relayout or a data refresh, which re-runs
 * the edit, caption and unbound-column handlers. Dispose unsubscribes only once Setup has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop.DevExpressUi;
using Velocity.Shared.WinDesktop.Services;

namespace Velocity.Views
{
    public partial class AddDashDocsetsView : BackstageUserControl
    {
        private readonly AddDashDocsetsViewModel _vm;
        private readonly IWinFormImageSource _imageSource;
        private readonly IDpiScaleService _scaleService;
        private readonly IExternalWebsiteLauncher _websiteLauncher;
        /// <summary>
        /// Set only after Setup has subscribed the docsets. Dispose reads it to decide whether
        /// there is anything to unsubscribe.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Filled by Setup and keyed by the ImageId of the docsets present at that time. Read by
        /// the icon unbound column.
        /// </summary>
        private Dictionary<string, Image> _images;

        public AddDashDocsetsView(
            AddDashDocsetsViewModel vm, 
            IWinFormImageSource imageSource,
            IExternalWebsiteLauncher websiteLauncher)
        {
            _vm = vm;
            _imageSource = imageSource;
            _scaleService = new DpiScaleService();
            _websiteLauncher = websiteLauncher;
            InitializeComponent();

            _gridView.CustomRowCellEdit += GridViewCustomRowCellEdit;
            _riDownloadProgress.CustomDisplayText += RiDownloadProgressCustomDisplayText;
            _riActionButton.ButtonClick += delegate { ActionButtonButtonClick(); };

            // Recolors the search glyph to the editor's text color, replacing the designer image.
            var colorizedFind = ImageColorizer.GetColoredImage(imageSource.GetImage("AppResource:find", 16), _searchEdit.ForeColor);
            _searchEdit.Properties.Buttons[0].Image = colorizedFind;


            // The title becomes bold and one point larger, for example 9pt gives 10pt bold. It is
            // set on both the repository item and the cell so they agree.
            var originalFont = _colTitle.AppearanceCell.Font;
            var newFont = new Font(originalFont.FontFamily, originalFont.SizeInPoints + 1, FontStyle.Bold);
            _riTitle.Appearance.Font = newFont;
            _colTitle.AppearanceCell.Font = newFont;

            // Columns[2] is _colAction by the designer's column order. Each row's button caption
            // comes from GridViewGetButtonCaption.
            ButtonEditCustomCaptionHelper.Register(
                _gridView.Columns[2], GridViewGetButtonCaption);

            // With a null view model Setup is never run, so the grid stays unbound and
            // _initialized stays false.
            if (vm != null)
                Setup(vm);
        }

        /// <summary>
        /// The icon width is recomputed from 46 logical pixels by the DPI service. The action width
        /// is multiplied by the factor, for example 110 at 1.5 gives 165.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            _colIcon.Width = _scaleService.ScalePixel(46);
            _colAction.Width = (int)Math.Round(_colAction.Width * factor.Width);
            
        }

        /// <summary>
        /// Forwards focus to the search box without calling the base handler.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            _searchEdit.Select();
        }

        private async void Setup(AddDashDocsetsViewModel vm)
        {
            vm.Initialize();
            await vm.Initialized;
            // A view disposed while it waited attaches nothing.
            if (IsDisposed) return;
            var imageIds = from a in vm.Docsets select a.ImageId;
            // Distinct is needed because ToDictionary throws on duplicate keys when docsets share
            // an icon.
            _images = imageIds
                .Distinct()
                .ToDictionary(
                    id => id,
                    id => _imageSource.GetImage("DashDocsetIcon:" + id, 16));

            _gridControl.DataSource = vm.Docsets;
            foreach (var docset in vm.Docsets)
                docset.PropertyChanged += DocsetVmPropertyChanged;
            _initialized = true;
        }

        private void DocsetVmPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A State change alters which editor and caption a row uses, so the layout is rebuilt.
            // Other changes, such as progress, only need row values reloaded.
            if (e.PropertyName == nameof(DocsetViewModel.State))
                _gridView.LayoutChanged();
            else
                _gridView.RefreshData();
        }

        private void GridViewCustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.Column != _colAction)
                return;

            var docset = (DocsetViewModel)_gridView.GetRow(e.RowHandle);
            // Only downloading rows get the progress bar. It shows the DownloadProgress value that
            // the unbound action column supplies. Other rows keep the button.
            if (docset.State == DocsetState.Downloading)
            {
                e.RepositoryItem = _riDownloadProgress;
            }
        }

        private void GridViewGetButtonCaption(ButtonEditCustomCaptionHelper buttonEditCustomCaptionHelper, GetButtonCaptionEventArgs args)
        {
            var docset = (DocsetViewModel)_gridView.GetRow(args.RowHandle);

            switch (docset.State)
            {
                case DocsetState.IsNotInstalled:
                    args.ButtonText = "Download";
                    break;

                // This row shows the progress bar editor, so the button gets no caption.
                case DocsetState.Downloading:
                    args.ButtonText = "";
                    break;

                case DocsetState.IsInstalled:
                    args.ButtonText = "Remove";
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void GridViewCustomUnboundColumnData(object sender,
            CustomColumnDataEventArgs e)
        {
            // The icon column takes its image from the cache. The action column carries the
            // progress value for the progress bar.
            var model = (DocsetViewModel)e.Row;
            if (e.Column == _colIcon)
            {
                e.Value = _images[model.ImageId];
            }
            else if (e.Column == _colAction)
            {
                e.Value = model.DownloadProgress;
            }
        }

        private void SearchEditEditValueChanged(object sender, EventArgs e)
        {
            // The find filter searches only Title, as set by FindFilterColumns in the designer.
            _gridView.ApplyFindFilter((string)_searchEdit.EditValue);
        }

        private void SearchEditKeyDown(object sender, KeyEventArgs e)
        {
            // Clearing the text raises EditValueChanged, which also clears the grid filter.
            if (e.KeyCode == Keys.Escape)
                _searchEdit.EditValue = "";
        }

        private void RiDownloadProgressCustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
        {
            e.DisplayText = "               " + e.DisplayText;
        }

        private void ActionButtonButtonClick()
        {
            // Acts on the focused row. GridControlKeyDown routes Space here as well. Clicking a
            // downloading row does nothing.
            var docset = _gridView.GetFocusedRow() as DocsetViewModel;
            if (docset == null) return;

            switch (docset.State)
            {
                case DocsetState.IsNotInstalled:
                    _vm.Download(docset);
                    break;

                case DocsetState.Downloading:
                    break;

                case DocsetState.IsInstalled:
                    _vm.Remove(docset);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches from the docsets so they no longer reference this view. The guard skips
            // this when Setup never ran or has not finished.
            if (_initialized)
                foreach (var docset in _vm.Docsets)
                    docset.PropertyChanged -= DocsetVmPropertyChanged;

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void LabelDashCreditHyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            _websiteLauncher.OpenPage(e.Link);
        }

        private void GridControlKeyDown(object sender, KeyEventArgs e)
        {
            // Space runs the focused row's action. SuppressKeyPress keeps the key from reaching
            // the grid.
            if (e.KeyData == Keys.Space)
            {
                ActionButtonButtonClick();
                e.SuppressKeyPress = true;
            }
        }
    }
}
