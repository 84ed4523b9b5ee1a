/*
 * Main window logic that connects the ribbon, the docset tree, the search box with its results
 * grid, the find flyout and an embedded CEF browser to a MainViewModel. The constructor finishes
 * layout and scaling. Assigning Vm runs BindToVm, which subscribes the controls to the model's
 * property streams and collections. SetupWebBrowser must come after that, because it reads _vm.Url
 * and attaches the bridge to _vm. Search text and find text flow both ways between editors and
 * model, and flag fields break the echo in each direction. Keys go through
 * ProcessKeyboardShortcuts, which queues its actions on the UI thread, and the subscriptions
 * gathered in _subs are disposed when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Data;
using DevExpress.XtraTreeList.Nodes;
using Velocity.Cef;
using Velocity.Properties;
using Velocity.Shared;
using Velocity.Shared.Framework;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop;
using Velocity.Shared.WinDesktop.DevExpressUi;
using Velocity.Shared.WinDesktop.Services;
using Velocity.ViewSupport;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace Velocity
{
    public partial class MainView : RibbonForm
    {
        /// <summary>
        /// Invoked once, in SetupWebBrowser, to create the browser control.
        /// </summary>
        private readonly System.Func<CefWebBrowser> _cefWebBrowserFactory;
        private readonly DpiScaleService _dpiScaleService;
        private readonly IDocsetsManager _docsetsManager;
        private readonly ILicenseSource _licenseSource;
        private readonly IViewManager _viewManager;
        private readonly IWinFormImageSource _imageSource;
        /// <summary>
        /// Holds the model and browser subscriptions; OnClosed disposes it.
        /// </summary>
        private readonly CompositeDisposable _subs = new CompositeDisposable();
        /// <summary>
        /// Emits a Unit each time the browser reports that loading has finished; SetupWebBrowser
        /// awaits the first one before showing the browser.
        /// </summary>
        private IObservable<Unit> _anyLoadingEnd;
        private ContentTreeAdapter _contentTreeAdapter;
        /// <summary>
        /// Number of dots appended to the status text, from 0 to 3; OnProgressChanged cycles it 1,
        /// 2, 3, 1 and an empty status resets it to 0.
        /// </summary>
        private int _dotSuffix;
        /// <summary>
        /// True while ActiveKeywordsChanged sets the combo selection, so that
        /// SelectedKeywordChanged does not write that selection back into the model.
        /// </summary>
        private bool _inActiveKeywordsChanged;
        /// <summary>
        /// True while model find text is copied into _btnFind, so OnViewFindTextChanged does not
        /// push it straight back.
        /// </summary>
        private bool _inVmFindTextChanged;
        private CefWebBrowserVmBridge _webBrowserVmBridge;
        /// <summary>
        /// The text the view is pushing into SearchText; the model's SearchText stream drops values
        /// equal to it, so the editor is not rewritten and its caret is not moved by its own edit.
        /// It is null when no push is under way.
        /// </summary>
        private string _updatingSearchTextFromView;
        /// <summary>
        /// True from the flyout's Hiding event, or from FindStop, until Hidden; while set, model
        /// find text is not copied into the editor, and Hidden then syncs the editor once.
        /// </summary>
        private bool _viewFindIsHiding;
        /// <summary>
        /// Stays null until SetupWebBrowser runs, so the find and shortcut code checks it before
        /// use.
        /// </summary>
        internal CefWebBrowser _webBrowser;
        private MainViewModel _vm;

        public MainView(
            IWinFormImageSource imageSource,
            IViewManager viewManager,
            ILicenseSource licenseSource,
            IDocsetsManager docsetsManager,
            System.Func<CefWebBrowser> cefWebBrowserFactory)
        {
            _imageSource = imageSource;
            _dpiScaleService = new DpiScaleService();
            _viewManager = viewManager;
            _licenseSource = licenseSource;
            _docsetsManager = docsetsManager;
            _cefWebBrowserFactory = cefWebBrowserFactory;
            // Creates every designer control, so all the event hooks and settings below must
            // follow it.
            InitializeComponent();
            // Windows scales the form (ScaleControl) in InitializeComponent even at factor 1; Mono skips it then.
            if (_dpiScaleService.ScalePixel(1) == 0) Scale(new SizeF(1, 1));

            // Toolbar icons keep their pixel size while ribbon icons follow the DPI.
            barAndDockingController.PropertiesBar.ScaleIcons = false;
            barAndDockingController.PropertiesRibbon.ScaleIcons = true;

            _findFlyout.Showing += OnViewFindShowing;
            _findFlyout.Hidden += OnViewFindHidden;
            _findFlyout.Hiding += OnViewFindHiding;

            // Calling the splitter handler once sizes the status bar's left item and the title
            // item to the initial layout.
            _ribbonControl.Minimized = true;
            SplitContainerSplitterPositionChanged(this, EventArgs.Empty);
            _treeList.OptionsSelection.MultiSelect = false;

            _treeList.MouseDown += TreeListMouseDown;

            // The tree gets its single unbound string column at runtime, since the designer
            // defines none.
            var col = _treeList.Columns.Add();
            col.Caption = "Title";
            col.VisibleIndex = 0;
            col.UnboundType = UnboundColumnType.String;

            barManager.Controller.AppearancesRibbon.FormCaption.Font = new Font("Segoe UI", 9);
            // Starts with the trial caption; UpdateCaption runs asynchronously and may replace it.
            _ribbonControl.ApplicationCaption = "Velocity (TRIAL - NO LICENSE)";
            UpdateCaption();
            // Created here, but it is only attached to a browser and the model in SetupWebBrowser.
            _webBrowserVmBridge = new CefWebBrowserVmBridge();
        }

        /// <summary>
        /// Runs when WinForms scales the form. SetDpi is called first, so every ScalePixel call
        /// below uses the current DPI. Both editors get auto height turned off and a fixed height
        /// of 20 before the base scaling.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            DpiScaleService.SetDpi(CurrentAutoScaleDimensions);
            _teSearch.Properties.AutoHeight = false;
            _teSearch.Height = 20;
            _cbKeywordDocsets.Properties.AutoHeight = false;
            _cbKeywordDocsets.Height = 20;
            base.ScaleControl(factor, specified);
            // Divides the tree's top by the vertical factor: a Top of 70 at factor 2 gives a
            // toolbar height of 35.
            _browserToolbar.Height = (int) (_treeList.Top/factor.Height);
            // The flyout indent of 30 follows the horizontal factor, so a factor of 1.5 gives 45.
            _findFlyout.Options.HorzIndent = (int) Math.Round(factor.Width*30);
            _gcDocsetImage.Width = _dpiScaleService.ScalePixel(24);
            _gcNodeTypeImage.Width = _dpiScaleService.ScalePixel(24);
            _cbKeywordDocsets.Properties.DropDownItemHeight = _dpiScaleService.ScalePixel(22);
        }

        protected override DevExpress.Skins.XtraForm.FormPainter CreateFormBorderPainter()
        {
            var osv = Environment.OSVersion;

            if ((osv.Platform == PlatformID.Win32NT && osv.Version.Major > 6) ||
                (osv.Version.Major == 6 && osv.Version.Minor >= 2))
            {
                return base.CreateFormBorderPainter();
            }

            return new MainViewFormPainter(this, LookAndFeel);
        }

        /// <summary>
        /// Handles WM_HOTKEY with id 1 and does not pass it to the base. If the form was not
        /// active, it is activated and the search box text is selected even if the box already had
        /// focus.
        /// </summary>
        protected override void WndProc(ref Message msg)
        {
            const int SpecialFocusHk = 1;
            const int WmHotkey = 0x0312;
            if (msg.Msg == WmHotkey && msg.WParam.ToInt32() == SpecialFocusHk)
            {
                var activated = ActiveForm != this;
                if (activated) Activate();
                FocusSearchBoxCommand(activated);
                return;
            }

            base.WndProc(ref msg);
        }

        /// <summary>
        /// The setter binds the view to the new model; SetupWebBrowser depends on this having run.
        /// </summary>
        public MainViewModel Vm
        {
            get { return _vm; }
            set
            {
                _vm = value;
                BindToVm();
            }
        }

        private void BindToVm()
        {
            _subs.Add(new BackstageViewModelBinder(_imageSource, _viewManager, _vm, Ribbon, _backstageViewControl));

            _subs.Add(_vm.WatchProperty(a => a.CanBackward).Subscribe(a => _btnBack.Enabled = a));
            _subs.Add(_vm.WatchProperty(a => a.CanForward).Subscribe(a => _btnForward.Enabled = a));
            _subs.Add(_vm.WatchProperty(a => a.StatusMessage).ObserveOnUiThread().Subscribe(OnStatusMessageChanged));
            _subs.Add(_vm.WatchProperty(a => a.Title).ObserveOnUiThread().Subscribe(title => _siTitle.Caption = title));
            // DistinctUntilChanged keeps a repeated progress value from advancing the status dots
            // again.
            _subs.Add(_vm.WatchProperty(a => a.Progress)
                          .DistinctUntilChanged()
                          .ObserveOnUiThread()
                          .Subscribe(OnProgressChanged));
            // The Where filter drops the echo of the view's own edit; see
            // _updatingSearchTextFromView.
            _subs.Add(_vm.WatchProperty(a => a.SearchText)
                          .Where(t => t != _updatingSearchTextFromView)
                          .ObserveOnUiThread()
                          .Subscribe(OnVmSearchTextChanged));
            _subs.Add(_vm.WatchProperty(a => a.FindText)
                          .ObserveOnUiThread()
                          .Subscribe(OnVmFindTextChanged));

            // The keyword combo is updated now and again on every change to the model's active
            // keywords.
            _vm.ActiveKeywords.CollectionChanged += (s, e) => ActiveKeywordsChanged();
            ActiveKeywordsChanged();

            _cbKeywordDocsets.SelectedValueChanged += (s, e) => SelectedKeywordChanged();

            // The adapter builds the tree from the model's ContentTree children; the click and
            // Enter handlers cast each node's Tag to ITreeNodeViewModel.
            _contentTreeAdapter = new ContentTreeAdapter(_imageSource, _dpiScaleService, _treeList);
            _contentTreeAdapter.Connect(_vm.ContentTree.ChildNodes);
            _subs.Add(_vm.WatchProperty(a => a.SelectedNode).Subscribe(VmSelectedNodeChanged));

            _subs.Add(_docsetsManager.WatchProperty(a => a.AllDocsets).Subscribe(OnAllDocsetsChanged));

            // Binds the grid to the results. Editor changes are pushed to the model, and each
            // change to the results toggles between grid and tree.
            _srGridControl.DataSource = _vm.SearchResults;
            Observable.FromEventPattern(_teSearch, "TextChanged").Subscribe(a => OnSearchTextChanged(_teSearch.Text));
            Observable.FromEventPattern(_vm.SearchResults, "CollectionChanged")
                      .Subscribe(a => SearchResultsChanged());

            // Clears focus so that no tree node starts out selected.
            _treeList.FocusedNode = null;
        }

        private void VmSelectedNodeChanged(ITreeNodeViewModel treeNodeViewModel)
        {
            // A null selection and a model node with no tree node both leave the tree's focus
            // unchanged.
            if (treeNodeViewModel == null) return;
            var node = _contentTreeAdapter.GetTreeNodeForVm(treeNodeViewModel);
            if (node != null) _treeList.FocusedNode = node;
        }

        /// <summary>
        /// Keeps only the active keywords that match a combo item value and shows the first match.
        /// With no match the combo is hidden and the search box starts at 0. Otherwise the box
        /// starts 1 px left of the combo's right edge, so the borders overlap: a 38 px combo gives
        /// Left 37, and in a 250 px panel a width of 213.
        /// </summary>
        private void ActiveKeywordsChanged()
        {
            _inActiveKeywordsChanged = true;

            var matchingActiveKeywords = _vm.ActiveKeywords.Where(
                    a => _cbKeywordDocsets.Properties.Items.Cast<ImageComboBoxItem>()
                                          .Any(b => (string) b.Value == a))
                                .ToList();

            if (matchingActiveKeywords.Count == 0)
            {
                _cbKeywordDocsets.Visible = false;
                _teSearch.Left = 0;
            }
            else
            {
                var keyword = matchingActiveKeywords[0];
                _cbKeywordDocsets.Visible = true;
                _teSearch.Left = _cbKeywordDocsets.Width - 1;
                _cbKeywordDocsets.SelectedItem =
                    _cbKeywordDocsets.Properties.Items.Cast<ImageComboBoxItem>().First(a => (string) a.Value == keyword);
            }

            _teSearch.Width = panel1.Width - _teSearch.Left;
            _inActiveKeywordsChanged = false;
        }

        private void SelectedKeywordChanged()
        {
            // Only a selection the user makes while a keyword context is active replaces the
            // model's keywords with the single chosen value.
            if (!_inActiveKeywordsChanged && _vm.ActiveKeywords.Count > 0)
                _vm.SetActiveKeywords(new[] {(string) _cbKeywordDocsets.EditValue});
        }

        private void OnAllDocsetsChanged(IEnumerable<Docset> allDocsets)
        {
            // A null docset list is ignored.
            if (allDocsets == null) return;
            var docsetAdapter = new ContextDocsetAdapter(_imageSource, _dpiScaleService, _cbKeywordDocsets.Properties);
            docsetAdapter.Connect(allDocsets.GroupBy(a => a.Keyword.ToLowerInvariant()));
            // Runs on every docset list change and rebuilds the combo items from docsets grouped
            // by lowercase keyword, then shows the VM's active keyword again.
            ActiveKeywordsChanged();
        }

        /// <summary>
        /// Awaits the license lookup. If it returns null or the source's data check does not match,
        /// the trial caption and the Buy button stay; otherwise the plain caption is set and Buy is
        /// hidden.
        /// </summary>
        public async void UpdateCaption()
        {
            var lic = await _licenseSource.GetLicenseAsync();
            if (lic == null || _licenseSource.GetData(21) != 17)
            {
                return;
            }
            _ribbonControl.ApplicationCaption = "Velocity";
            _btnBuy.Visibility = BarItemVisibility.Never;
        }

        /// <summary>
        /// Records the text before assigning it, so a notification raised during the assignment
        /// carries an equal value and is filtered out. The field is then cleared.
        /// </summary>
        private void OnSearchTextChanged(string text)
        {
            _updatingSearchTextFromView = text;
            _vm.SearchText = text;
            _updatingSearchTextFromView = null;
        }

        /// <summary>
        /// Focuses the box and puts the caret at the end with no selection, so typing continues
        /// after text the model supplied.
        /// </summary>
        private void OnVmSearchTextChanged(string text)
        {
            _teSearch.Text = text;
            _teSearch.Focus();
            _teSearch.SelectionStart = text.Length;
            _teSearch.SelectionLength = 0;
        }

        /// <summary>
        /// The grid is shown only when there are results, and the tree otherwise. Focusing the
        /// first row also sets the model's FocusedSearchResult through FocusedRowObjectChanged.
        /// </summary>
        private void SearchResultsChanged()
        {
            _srGridControl.Visible = _vm.SearchResults.Count > 0;
            _treeList.Visible = !_srGridControl.Visible;
            _srGridView.RefreshData();
            _srGridView.FocusedRowHandle = _srGridView.GetRowHandle(0);
        }

        /// <summary>
        /// Creates the browser and attaches the bridge. Each load that starts closes the find
        /// flyout. The browser stays hidden until the first load ends, and then the search box
        /// takes focus.
        /// </summary>
        public async Task SetupWebBrowser()
        {
            var browserPanel = _splitContainer.Panel2;
            _webBrowser = _cefWebBrowserFactory();

            _webBrowserVmBridge.Attach(_webBrowser, _vm);

            _anyLoadingEnd = Observable.FromEventPattern<LoadingStateChangeEventArgs>(_webBrowser, "LoadingStateChange")
                                        .Where(a => !a.EventArgs.IsLoading)
                                        .Select(a => Unit.Default);
            _subs.Add(Observable.FromEventPattern<LoadingStateChangeEventArgs>(_webBrowser, "LoadingStateChange")
                          .Where(a => a.EventArgs.IsLoading)
                          .Select(a => Unit.Default)
                          .ObserveOnUiThread()
                          .Subscribe(_ => FindStop()));

            _webBrowser.Location = new Point(0, 0);
            _webBrowser.Dock = DockStyle.Fill;
            _webBrowser.StartUrl = _vm.Url;

            browserPanel.Controls.Add(_webBrowser);
            // Child index 0 is laid out last among the docked controls, so the Fill browser takes
            // the space left below the top-docked toolbar.
            browserPanel.Controls.SetChildIndex(_webBrowser, 0);
            // The find flyout is re-anchored from Panel2 onto the browser.
            _findFlyout.OwnerControl = _webBrowser;

            _webBrowser.Visible = false;
            await _anyLoadingEnd.FirstAsync();
            _webBrowser.Visible = true;

            _teSearch.Focus();
        }

        /// <summary>
        /// Null until the browser has been created.
        /// </summary>
        private CefBrowser Browser
        {
            get { return _webBrowser == null ? null : _webBrowser.Browser; }
        }

        public string GetDocsetFolderOrDefault(string url)
        {
            if (url == null) return null;
            var uri = new Uri(url);
            if (uri.GetComponents(UriComponents.Host, UriFormat.Unescaped) != "docset.velocity")
                return null;

            var path = uri.GetComponents(UriComponents.Path, UriFormat.Unescaped);
            var firstSlash = path.IndexOf('/');
            return firstSlash < 0 ? path : path.Substring(0, firstSlash);
        }

        public string CleanUrl(string url)
        {
            if (url == null) return null;
            var uri = new Uri(url);

            if (uri.GetComponents(UriComponents.Host, UriFormat.Unescaped) != "docset.velocity")
                return url;

            var path = uri.GetComponents(UriComponents.Path, UriFormat.Unescaped);
            var firstSlash = path.IndexOf('/');
            var hashIndex = url.IndexOf('#');

            if (firstSlash + 1 == path.Length && hashIndex >= 0)
                return url.Remove(hashIndex, 1);

            return url;
        }

        /// <summary>
        /// A left click on a node row runs the node model's Click. Nodes without a Tag and clicks
        /// on the expand button are ignored.
        /// </summary>
        private void TreeListMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            var hi = _treeList.CalcHitInfo(e.Location);
            if (hi.Node == null || hi.Node.Tag == null) return;
            if (hi.HitInfoType == HitInfoType.Button) return;
            ((ITreeNodeViewModel)hi.Node.Tag).Click();
        }

        private void BtnBackItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _vm.NavBackward();
        }

        private void BtnForwardItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _vm.NavForward();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Subscriptions are disposed only after the base close has run.
            _subs.Dispose();
        }

        private void SplitContainerSplitterPositionChanged(object sender, EventArgs e)
        {
            // Aligns the status bar's left item with the splitter's centre. If ScalePixel returns
            // its input and the splitter is 6 px wide, a position of 250 gives 250 + 3 - 3 = 250.
            _sbLeft.Width = _dpiScaleService.ScalePixel(_splitContainer.SplitterPosition) +
                            _splitContainer.SplitterBounds.Width/2 - _dpiScaleService.ScalePixel(3);
            _siTitle.Width = _browserToolbar.Width - 100;
            StatusBar.Refresh();
        }

        protected override void OnResize(EventArgs e)
        {
            // Skipped while minimized, so the title keeps its last width.
            if (WindowState != FormWindowState.Minimized)
                _siTitle.Width = _browserToolbar.Width - 100;
            base.OnResize(e);
        }

        private void TeSearchKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Clearing the text also reaches the model through the TextChanged subscription.
                case Keys.Escape:
                    _teSearch.Text = "";
                    break;

                case Keys.Back:
                    // Delete the previous word
                    if (e.Control)
                    {
                        if (_teSearch.SelectionStart > 0)
                        {
                            var text = _teSearch.Text;
                            // Walks back over whitespace and then over one word. For "foo bar  "
                            // with the caret at 9, the first loop stops at index 6 and the second
                            // at index 3, so start becomes 4 and "bar  " is removed, leaving "foo
                            // ".
                            var start = _teSearch.SelectionStart - 1;

                            while (start >= 0 && Char.IsWhiteSpace(text[start]))
                                start--;
                            while (start >= 0 && !Char.IsWhiteSpace(text[start]))
                                start--;
                            start++;

                            var len = _teSearch.SelectionStart - start;
                            if (len > 0)
                            {
                                _teSearch.Text = text.Remove(start, len);
                                _teSearch.SelectionStart = start;
                            }
                        }
                        // Suppressed so the editor does not also apply its own handling of the
                        // key.
                        e.SuppressKeyPress = true;
                    }
                    else if (_teSearch.SelectionStart == 0 && _teSearch.SelectionLength == 0)
                    {
                        // Backspace at the very start with no selection clears the search context
                        // in the model.
                        _vm.ClearSearchContext();
                    }
                    break;

                case Keys.Down:
                case Keys.PageDown:
                    // Down and PageDown move focus into the results grid.
                    _srGridControl.Focus();
                    break;
            }
        }

        private void SrGridControlKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    _teSearch.Text = "";
                    // Escape clears the search and moves focus to the tree.
                    _treeList.Focus();
                    break;

                case Keys.Up:
                case Keys.PageUp:
                    // Up or PageUp on the first result returns focus to the search box.
                    if (_srGridView.GetFocusedRow() == _vm.SearchResults[0])
                    {
                        _teSearch.Focus();
                    }
                    break;
            }
        }

        private void BtnBuyItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _vm.Buy();
        }

        private void BtnCreditsItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _vm.OpenCredits();
        }

        private void BtnAboutItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _vm.AboutVelocity();
        }

        private void SrGridViewFocusedRowObjectChanged(object sender,
            DevExpress.XtraGrid.Views.Base.FocusedRowObjectChangedEventArgs e)
        {
            // Mirrors the grid's focused row into the model.
            _vm.FocusedSearchResult = (SearchResult) e.Row;
        }

        private void SrGridViewCustomUnboundColumnData(object sender,
            DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
        {
            // Both image columns are unbound, so their 16 px images come from the row's image ids
            // here; Title is bound by field name.
            var row = (SearchResult) e.Row;

            if (e.Column == _gcNodeTypeImage)
            {
                e.Value = GetImage(row.EntryTypeImageId);
            }
            else if (e.Column == _gcDocsetImage)
            {
                e.Value = GetImage(row.DocsetImageId);
            }
        }

        private Image GetImage(string imageId)
        {
            return _imageSource.GetImage(imageId, 16);
        }

        private void OnStatusMessageChanged(string message)
        {
            // Appends the current dots: "Indexing" with _dotSuffix 2 shows "Indexing..".
            _sbLeft.Caption = message + new string('.', _dotSuffix);

            // A null or empty message shows "Ready", turns off taskbar progress and resets the
            // dots.
            if (string.IsNullOrEmpty(message))
            {
                _sbLeft.Caption = "Ready";
                _taskbarAssistant.ProgressMode = DevExpress.Utils.Taskbar.Core.TaskbarButtonProgressMode.NoProgress;
                _dotSuffix = 0;
            }

            StatusBar.Refresh();
        }

        private void OnProgressChanged(int progress)
        {
            // Values of 0 or less leave taskbar progress as it is; it is turned off through an
            // empty status message.
            if (progress > 0)
            {
                _taskbarAssistant.ProgressMode = DevExpress.Utils.Taskbar.Core.TaskbarButtonProgressMode.Normal;
                _taskbarAssistant.ProgressCurrentValue = progress;
            }

            if (!string.IsNullOrEmpty(_vm.StatusMessage))
            {
                // Each new progress value during a status message advances the dots 1, 2, 3, 1 and
                // redraws the status.
                if (++_dotSuffix > 3) _dotSuffix = 1;

                OnStatusMessageChanged(_vm.StatusMessage);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Form keys go through the shared shortcut table with no browser source, and unmatched
            // keys fall back to the base handling.
            return ProcessKeyboardShortcuts(keyData, null) || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// A non-null browserSource means the key came from the browser. Matched keys return true
        /// and their action is queued on the UI thread; any other key returns false.
        /// </summary>
        public bool ProcessKeyboardShortcuts(Keys keyData, CefBrowser browserSource)
        {
            switch (keyData)
            {
                // Ctrl+Tab toggles focus between the browser and the form's active control.
                case Keys.Tab | Keys.Control:
                    // From the browser, focus goes back to the form's active control; from the
                    // form, it goes into the browser if one exists.
                    if (browserSource != null)
                        UiThread.Queue(() => ActiveControl.Focus());
                    else if (Browser != null)
                        Browser.GetHost().SetFocus(true);
                    return true;

                case Keys.E | Keys.Control:
                    UiThread.Queue(() => FocusSearchBoxCommand(false));
                    return true;

                case Keys.F | Keys.Control:
                    UiThread.Queue(FindStart);
                    return true;

                case Keys.F3:
                    UiThread.Queue(FindGoToNext);
                    return true;

                case Keys.F3 | Keys.Shift:
                    UiThread.Queue(FindGoToPrev);
                    return true;

                case Keys.BrowserBack:
                case Keys.Left | Keys.Alt:
                    UiThread.Queue(() => _vm.NavBackward());
                    return true;

                case Keys.BrowserForward:
                case Keys.Right | Keys.Alt:
                    UiThread.Queue(() => _vm.NavForward());
                    return true;
            }

            return false;
        }

        private void FocusSearchBoxCommand(bool forceSelect)
        {
            // When the search box already has focus and selection is not forced, nothing changes,
            // so Ctrl+E does not reselect text the user is editing.
            if (_teSearch.EditorContainsFocus && !forceSelect) return;

            _teSearch.Select();
            _teSearch.SelectAll();
        }

        private void TreeListKeyDown(object sender, KeyEventArgs e)
        {
            // Matches on KeyData, so a key with any extra modifier falls through to default
            // handling.
            switch (e.KeyData)
            {
                case Keys.Right:
                    if (_treeList.FocusedNode != null)
                        _treeList.FocusedNode.Expanded = true;
                    e.SuppressKeyPress = true;
                    break;

                case Keys.Left:
                    if (_treeList.FocusedNode != null)
                    {
                        // Left collapses an expanded node; on a collapsed node it moves focus to
                        // the parent.
                        if (_treeList.FocusedNode.Expanded)
                        {
                            _treeList.FocusedNode.Expanded = false;
                        }
                        else if (_treeList.FocusedNode.ParentNode != null)
                        {
                            _treeList.FocusedNode = _treeList.FocusedNode.ParentNode;
                        }
                    }
                    e.SuppressKeyPress = true;
                    break;

                case Keys.Enter:
                    // Enter runs the focused node model's Click, the same as a mouse click.
                    if (_treeList.FocusedNode != null)
                        ((ITreeNodeViewModel) _treeList.FocusedNode.Tag).Click();
                    e.SuppressKeyPress = true;
                    break;

                // Ctrl+Left and Ctrl+Right are swallowed so they do not act on the tree.
                case Keys.Left | Keys.Control:
                case Keys.Right | Keys.Control:
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        private void OnVmFindTextChanged(string text)
        {
            _inVmFindTextChanged = true;
            // Skipped while the flyout hides, so clearing the find text in FindStop does not blank
            // the editor as it closes.
            if (!_viewFindIsHiding) _btnFind.Text = _vm.FindText;
            _inVmFindTextChanged = false;
            if (_webBrowser == null) return;
            // Clears the previous highlight and starts a new forward, case-insensitive search that
            // is not a find-next. Empty or whitespace text only clears.
            _webBrowser.Browser.GetHost().StopFinding(true);
            if (!string.IsNullOrWhiteSpace(text))
                _webBrowser.Browser.GetHost().Find(1, text, true, false, false);
        }

        private void FindStart()
        {
            _findFlyout.ShowPopup();
            _btnFind.Focus();
            // Existing text is selected so that typing replaces it.
            if (_btnFind.Text.Length > 0)
                _btnFind.SelectAll();
        }

        private void FindStop()
        {
            // Set before hiding, so the clear of FindText below does not reach the editor; the
            // Hidden handler then syncs it.
            _viewFindIsHiding = true;
            _findFlyout.HidePopup();
            if (_webBrowser != null)
                _webBrowser.Browser.GetHost().StopFinding(false);
            // Emptying the model's find text also stops finding again through OnVmFindTextChanged.
            _vm.FindText = "";
        }

        private void FindGoToNext()
        {
            // The last argument makes this a find-next from the current match; the third argument
            // sets the direction.
            if (_webBrowser != null)
                _webBrowser.Browser.GetHost().Find(1, _vm.FindText, true, false, true);
        }

        private void FindGoToPrev()
        {
            if (_webBrowser != null)
                _webBrowser.Browser.GetHost().Find(1, _vm.FindText, false, false, true);
        }

        private void OnViewFindKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                FindStop();
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.F3)
            {
                // F3 goes forward and Shift+F3 backward, matching the form shortcuts.
                if (!e.Shift) FindGoToNext();
                else FindGoToPrev();
                e.SuppressKeyPress = true;
            }
            else if (e.Control && e.KeyCode == Keys.F)
            {
                FindStart();
                e.SuppressKeyPress = true;
            }
        }

        private void OnViewFindButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            switch (e.Button.Kind)
            {
                case DevExpress.XtraEditors.Controls.ButtonPredefines.Close:
                    FindStop();
                    break;

                // SpinUp goes to the next match and SpinDown to the previous one.
                case DevExpress.XtraEditors.Controls.ButtonPredefines.SpinUp:
                    FindGoToNext();
                    break;

                case DevExpress.XtraEditors.Controls.ButtonPredefines.SpinDown:
                    FindGoToPrev();
                    break;
            }
        }

        private void OnViewFindTextChanged(object sender, EventArgs e)
        {
            // Ignores changes the model made; only user edits reach FindText.
            if (_inVmFindTextChanged) return;
            _vm.FindText = _btnFind.Text;
        }

        private void OnViewFindShowing(object sender, DevExpress.Utils.FlyoutPanelEventArgs e)
        {
            _viewFindIsHiding = false;
        }

        private void OnViewFindHiding(object sender, DevExpress.Utils.FlyoutPanelEventArgs e)
        {
            _viewFindIsHiding = true;
        }

        private void OnViewFindHidden(object sender, DevExpress.Utils.FlyoutPanelEventArgs e)
        {
            // Once hidden, the editor shows the model's find text, which is empty after FindStop.
            _viewFindIsHiding = false;
            _btnFind.Text = _vm.FindText;
        }

        private void MainViewFormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close other than an application exit is cancelled and passed to the model's
            // Exit, so the form closes only when the application exits.
            if (e.CloseReason != CloseReason.ApplicationExitCall)
            {
                e.Cancel = true;
                _vm.Exit();
            }
        }

        private void ImagesResolveImage(object sender, DevExpress.Utils.ImageCollectionResolveImageEventArgs e)
        {
            // Resolves the shared image collection's entries from the application's resource
            // manager.
            WinDesktopPlatform.ResolveImage(e, Resources.ResourceManager);
        }

        /// <summary>
        /// Adds nothing to RibbonFormPainter; CreateFormBorderPainter uses it on Windows versions
        /// before 6.2.
        /// </summary>
        private class MainViewFormPainter : DevExpress.Skins.XtraForm.RibbonFormPainter
        {
            public MainViewFormPainter(RibbonForm form, DevExpress.Skins.ISkinProvider provider) : base(form, provider)
            {
            }
        }
    }
}
