namespace Velocity
{
    partial class MainView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(MainView));
            _splitContainer = new DevExpress.XtraEditors.SplitContainerControl();
            _srGridControl = new DevExpress.XtraGrid.GridControl();
            _srGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            _gcDocsetImage = new DevExpress.XtraGrid.Columns.GridColumn();
            _riImage = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            _gcNodeTypeImage = new DevExpress.XtraGrid.Columns.GridColumn();
            _gcTitle = new DevExpress.XtraGrid.Columns.GridColumn();
            _ribbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            _backstageViewControl = new Velocity.Shared.WinDesktop.DevExpressUi.ExtendedBackstageViewControl();
            barAndDockingController = new DevExpress.XtraBars.BarAndDockingController();
            _images = new DevExpress.Utils.SharedImageCollection();
            _btnCredits = new DevExpress.XtraBars.BarButtonItem();
            btnAbout = new DevExpress.XtraBars.BarButtonItem();
            _btnBuy = new DevExpress.XtraBars.BarButtonItem();
            _rpHome = new DevExpress.XtraBars.Ribbon.RibbonPage();
            ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            ribbonStatusBar1 = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            _sbLeft = new DevExpress.XtraBars.BarStaticItem();
            _sbBrowser = new DevExpress.XtraBars.BarStaticItem();
            _treeList = new DevExpress.XtraTreeList.TreeList();
            panel1 = new System.Windows.Forms.Panel();
            _cbKeywordDocsets = new DevExpress.XtraEditors.ImageComboBoxEdit();
            _teSearch = new DevExpress.XtraEditors.TextEdit();
            _findFlyout = new DevExpress.Utils.FlyoutPanel();
            _btnFind = new DevExpress.XtraEditors.ButtonEdit();
            _browserToolbar = new DevExpress.XtraBars.StandaloneBarDockControl();
            barManager = new DevExpress.XtraBars.BarManager();
            bar3 = new DevExpress.XtraBars.Bar();
            _btnBack = new DevExpress.XtraBars.BarButtonItem();
            _btnForward = new DevExpress.XtraBars.BarButtonItem();
            _siTitle = new DevExpress.XtraBars.BarStaticItem();
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            _taskbarAssistant = new DevExpress.Utils.Taskbar.TaskbarAssistant();
            ((System.ComponentModel.ISupportInitialize) _splitContainer).BeginInit();
            _splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) _srGridControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize) _srGridView).BeginInit();
            ((System.ComponentModel.ISupportInitialize) _riImage).BeginInit();
            ((System.ComponentModel.ISupportInitialize) _ribbonControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize) _backstageViewControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize) barAndDockingController).BeginInit();
            ((System.ComponentModel.ISupportInitialize) _images).BeginInit();
            ((System.ComponentModel.ISupportInitialize) _images.ImageSource).BeginInit();
            ((System.ComponentModel.ISupportInitialize) _treeList).BeginInit();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) _cbKeywordDocsets.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize) _teSearch.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize) _findFlyout).BeginInit();
            _findFlyout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) _btnFind.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize) barManager).BeginInit();
            SuspendLayout();
            // 
            // _splitContainer
            // 
            _splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            _splitContainer.Location = new System.Drawing.Point(0, 143);
            _splitContainer.Margin = new System.Windows.Forms.Padding(0);
            _splitContainer.Name = "_splitContainer";
            _splitContainer.Padding = new System.Windows.Forms.Padding(0, 7, 0, 7);
            _splitContainer.Panel1.Controls.Add(_srGridControl);
            _splitContainer.Panel1.Controls.Add(_treeList);
            _splitContainer.Panel1.Controls.Add(panel1);
            _splitContainer.Panel1.Text = "Panel1";
            _splitContainer.Panel2.Controls.Add(_findFlyout);
            _splitContainer.Panel2.Controls.Add(_backstageViewControl);
            _splitContainer.Panel2.Controls.Add(_browserToolbar);
            _splitContainer.Panel2.Text = "Panel2";
            _splitContainer.Size = new System.Drawing.Size(1283, 634);
            _splitContainer.SplitterPosition = 250;
            _splitContainer.TabIndex = 0;
            _splitContainer.Text = "splitContainerControl1";
            _splitContainer.SplitterPositionChanged += SplitContainerSplitterPositionChanged;
            // 
            // _srGridControl
            // 
            _srGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            _srGridControl.Location = new System.Drawing.Point(0, 35);
            _srGridControl.MainView = _srGridView;
            _srGridControl.MenuManager = _ribbonControl;
            _srGridControl.Name = "_srGridControl";
            _srGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {_riImage});
            _srGridControl.Size = new System.Drawing.Size(250, 585);
            _srGridControl.TabIndex = 9;
            _srGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {_srGridView});
            _srGridControl.Visible = false;
            _srGridControl.KeyDown += SrGridControlKeyDown;
            // 
            // _srGridView
            // 
            _srGridView.Appearance.Row.Font = new System.Drawing.Font("Segoe UI", 9F);
            _srGridView.Appearance.Row.Options.UseFont = true;
            _srGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {_gcDocsetImage, _gcNodeTypeImage, _gcTitle});
            _srGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            _srGridView.GridControl = _srGridControl;
            _srGridView.Name = "_srGridView";
            _srGridView.OptionsBehavior.Editable = false;
            _srGridView.OptionsBehavior.ReadOnly = true;
            _srGridView.OptionsFind.AllowFindPanel = false;
            _srGridView.OptionsNavigation.UseTabKey = false;
            _srGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            _srGridView.OptionsView.ShowColumnHeaders = false;
            _srGridView.OptionsView.ShowGroupPanel = false;
            _srGridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            _srGridView.OptionsView.ShowIndicator = false;
            _srGridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            _srGridView.PreviewFieldName = "Score";
            _srGridView.RowHeight = 22;
            _srGridView.FocusedRowObjectChanged += SrGridViewFocusedRowObjectChanged;
            _srGridView.CustomUnboundColumnData += SrGridViewCustomUnboundColumnData;
            // 
            // _gcDocsetImage
            // 
            _gcDocsetImage.Caption = "gridColumn1";
            _gcDocsetImage.ColumnEdit = _riImage;
            _gcDocsetImage.FieldName = "_gcDocsetImage";
            _gcDocsetImage.MinWidth = 24;
            _gcDocsetImage.Name = "_gcDocsetImage";
            _gcDocsetImage.OptionsColumn.FixedWidth = true;
            _gcDocsetImage.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            _gcDocsetImage.Visible = true;
            _gcDocsetImage.VisibleIndex = 0;
            _gcDocsetImage.Width = 24;
            // 
            // _riImage
            // 
            _riImage.Name = "_riImage";
            // 
            // _gcNodeTypeImage
            // 
            _gcNodeTypeImage.Caption = "gridColumn1";
            _gcNodeTypeImage.ColumnEdit = _riImage;
            _gcNodeTypeImage.FieldName = "_gcNodeTypeImage";
            _gcNodeTypeImage.MinWidth = 22;
            _gcNodeTypeImage.Name = "_gcNodeTypeImage";
            _gcNodeTypeImage.OptionsColumn.FixedWidth = true;
            _gcNodeTypeImage.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            _gcNodeTypeImage.Visible = true;
            _gcNodeTypeImage.VisibleIndex = 1;
            _gcNodeTypeImage.Width = 22;
            // 
            // _gcTitle
            // 
            _gcTitle.Caption = "gridColumn1";
            _gcTitle.FieldName = "Title";
            _gcTitle.Name = "_gcTitle";
            _gcTitle.Visible = true;
            _gcTitle.VisibleIndex = 2;
            _gcTitle.Width = 204;
            // 
            // _ribbonControl
            // 
            _ribbonControl.ApplicationButtonDropDownControl = _backstageViewControl;
            _ribbonControl.Controller = barAndDockingController;
            _ribbonControl.ExpandCollapseItem.Id = 0;
            _ribbonControl.Images = _images;
            _ribbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {_ribbonControl.ExpandCollapseItem, _btnCredits, btnAbout, _btnBuy});
            _ribbonControl.LargeImages = _images;
            _ribbonControl.Location = new System.Drawing.Point(0, 0);
            _ribbonControl.Margin = new System.Windows.Forms.Padding(6);
            _ribbonControl.MaxItemId = 10;
            _ribbonControl.Name = "_ribbonControl";
            _ribbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {_rpHome});
            _ribbonControl.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2013;
            _ribbonControl.ShowFullScreenButton = DevExpress.Utils.DefaultBoolean.False;
            _ribbonControl.ShowToolbarCustomizeItem = false;
            _ribbonControl.Size = new System.Drawing.Size(1283, 143);
            _ribbonControl.StatusBar = ribbonStatusBar1;
            _ribbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // _backstageViewControl
            // 
            _backstageViewControl.ColorScheme = DevExpress.XtraBars.Ribbon.RibbonControlColorScheme.Default;
            _backstageViewControl.Controller = barAndDockingController;
            _backstageViewControl.Location = new System.Drawing.Point(58, 119);
            _backstageViewControl.Name = "_backstageViewControl";
            _backstageViewControl.Ribbon = _ribbonControl;
            _backstageViewControl.SelectedTab = null;
            _backstageViewControl.Size = new System.Drawing.Size(867, 515);
            _backstageViewControl.TabIndex = 7;
            // 
            // barAndDockingController
            // 
            barAndDockingController.PropertiesBar.DefaultGlyphSize = new System.Drawing.Size(16, 16);
            barAndDockingController.PropertiesBar.DefaultLargeGlyphSize = new System.Drawing.Size(32, 32);
            // 
            // _images
            // 
            _images.ImageSource.ImageStream = (DevExpress.Utils.ImageCollectionStreamer) resources.GetObject("_images.ImageSource.ImageStream");
            _images.ImageSource.IsDpiAware = DevExpress.Utils.DefaultBoolean.True;
            _images.ImageSource.ResolveImage += ImagesResolveImage;
            _images.ImageSource.InsertImage(Velocity.Properties.Resources.about_32x32, "about_32x32", typeof(Velocity.Properties.Resources), 0);
            _images.ImageSource.Images.SetKeyName(0, "about_32x32");
            _images.ImageSource.InsertImage(Velocity.Properties.Resources.back_16x16, "back_16x16", typeof(Velocity.Properties.Resources), 1);
            _images.ImageSource.Images.SetKeyName(1, "back_16x16");
            _images.ImageSource.InsertImage(Velocity.Properties.Resources.cart_32x32, "cart_32x32", typeof(Velocity.Properties.Resources), 2);
            _images.ImageSource.Images.SetKeyName(2, "cart_32x32");
            _images.ImageSource.InsertImage(Velocity.Properties.Resources.credits_32x32, "credits_32x32", typeof(Velocity.Properties.Resources), 3);
            _images.ImageSource.Images.SetKeyName(3, "credits_32x32");
            _images.ImageSource.InsertImage(Velocity.Properties.Resources.delete_16x16, "delete_16x16", typeof(Velocity.Properties.Resources), 4);
            _images.ImageSource.Images.SetKeyName(4, "delete_16x16");
            _images.ImageSource.InsertImage(Velocity.Properties.Resources.down_16x16, "down_16x16", typeof(Velocity.Properties.Resources), 5);
            _images.ImageSource.Images.SetKeyName(5, "down_16x16");
            _images.ImageSource.InsertImage(Velocity.Properties.Resources.forward_16x16, "forward_16x16", typeof(Velocity.Properties.Resources), 6);
            _images.ImageSource.Images.SetKeyName(6, "forward_16x16");
            _images.ImageSource.InsertImage(Velocity.Properties.Resources.up_16x16, "up_16x16", typeof(Velocity.Properties.Resources), 7);
            _images.ImageSource.Images.SetKeyName(7, "up_16x16");
            _images.ParentControl = this;
            // 
            // _btnCredits
            // 
            _btnCredits.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            _btnCredits.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            _btnCredits.Caption = "Credits";
            _btnCredits.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            _btnCredits.Id = 5;
            _btnCredits.LargeImageIndex = 3;
            _btnCredits.Name = "_btnCredits";
            _btnCredits.ItemClick += BtnCreditsItemClick;
            // 
            // btnAbout
            // 
            btnAbout.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            btnAbout.Caption = "About...";
            btnAbout.Id = 6;
            btnAbout.LargeImageIndex = 0;
            btnAbout.Name = "btnAbout";
            btnAbout.ItemClick += BtnAboutItemClick;
            // 
            // _btnBuy
            // 
            _btnBuy.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            _btnBuy.Caption = "Buy...";
            _btnBuy.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            _btnBuy.Id = 7;
            _btnBuy.LargeImageIndex = 2;
            _btnBuy.Name = "_btnBuy";
            _btnBuy.ItemClick += BtnBuyItemClick;
            // 
            // _rpHome
            // 
            _rpHome.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {ribbonPageGroup1});
            _rpHome.Name = "_rpHome";
            _rpHome.Text = "Home";
            // 
            // ribbonPageGroup1
            // 
            ribbonPageGroup1.ItemLinks.Add(_btnBuy);
            ribbonPageGroup1.ItemLinks.Add(btnAbout);
            ribbonPageGroup1.ItemLinks.Add(_btnCredits);
            ribbonPageGroup1.Name = "ribbonPageGroup1";
            ribbonPageGroup1.ShowCaptionButton = false;
            ribbonPageGroup1.Text = "About";
            // 
            // ribbonStatusBar1
            // 
            ribbonStatusBar1.ItemLinks.Add(_sbLeft);
            ribbonStatusBar1.ItemLinks.Add(_sbBrowser, true);
            ribbonStatusBar1.Location = new System.Drawing.Point(0, 777);
            ribbonStatusBar1.Name = "ribbonStatusBar1";
            ribbonStatusBar1.Ribbon = _ribbonControl;
            ribbonStatusBar1.Size = new System.Drawing.Size(1283, 31);
            // 
            // _sbLeft
            // 
            _sbLeft.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            _sbLeft.Id = 3;
            _sbLeft.Name = "_sbLeft";
            _sbLeft.TextAlignment = System.Drawing.StringAlignment.Near;
            _sbLeft.Width = 200;
            // 
            // _sbBrowser
            // 
            _sbBrowser.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            _sbBrowser.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            _sbBrowser.Id = 4;
            _sbBrowser.Name = "_sbBrowser";
            _sbBrowser.TextAlignment = System.Drawing.StringAlignment.Near;
            _sbBrowser.Width = 32;
            // 
            // _treeList
            // 
            _treeList.Appearance.Row.Font = new System.Drawing.Font("Segoe UI", 9F);
            _treeList.Appearance.Row.Options.UseFont = true;
            _treeList.Dock = System.Windows.Forms.DockStyle.Fill;
            _treeList.Location = new System.Drawing.Point(0, 35);
            _treeList.Name = "_treeList";
            _treeList.OptionsBehavior.Editable = false;
            _treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            _treeList.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            _treeList.OptionsView.ShowColumns = false;
            _treeList.OptionsView.ShowHorzLines = false;
            _treeList.OptionsView.ShowIndentAsRowStyle = true;
            _treeList.OptionsView.ShowIndicator = false;
            _treeList.OptionsView.ShowVertLines = false;
            _treeList.RowHeight = 22;
            _treeList.Size = new System.Drawing.Size(250, 585);
            _treeList.TabIndex = 0;
            _treeList.KeyDown += TreeListKeyDown;
            // 
            // panel1
            // 
            panel1.Controls.Add(_cbKeywordDocsets);
            panel1.Controls.Add(_teSearch);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(250, 35);
            panel1.TabIndex = 1;
            // 
            // _cbKeywordDocsets
            // 
            _cbKeywordDocsets.Location = new System.Drawing.Point(0, 5);
            _cbKeywordDocsets.MenuManager = _ribbonControl;
            _cbKeywordDocsets.Name = "_cbKeywordDocsets";
            _cbKeywordDocsets.Properties.AllowFocused = false;
            _cbKeywordDocsets.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
            });
            _cbKeywordDocsets.Properties.DropDownItemHeight = 22;
            _cbKeywordDocsets.Properties.DropDownRows = 10;
            _cbKeywordDocsets.Size = new System.Drawing.Size(38, 20);
            _cbKeywordDocsets.TabIndex = 0;
            // 
            // _teSearch
            // 
            _teSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            _teSearch.Location = new System.Drawing.Point(37, 5);
            _teSearch.MenuManager = _ribbonControl;
            _teSearch.Name = "_teSearch";
            _teSearch.Size = new System.Drawing.Size(214, 20);
            _teSearch.TabIndex = 1;
            _teSearch.ToolTip = "Search (Ctrl+E)";
            _teSearch.KeyDown += TeSearchKeyDown;
            // 
            // _findFlyout
            // 
            _findFlyout.Controls.Add(_btnFind);
            _findFlyout.Location = new System.Drawing.Point(505, 38);
            _findFlyout.Name = "_findFlyout";
            _findFlyout.Options.AnchorType = DevExpress.Utils.Win.PopupToolWindowAnchor.TopLeft;
            _findFlyout.Options.HorzIndent = 30;
            _findFlyout.OptionsButtonPanel.ButtonPanelLocation = DevExpress.Utils.FlyoutPanelButtonPanelLocation.Bottom;
            _findFlyout.OwnerControl = _splitContainer.Panel2;
            _findFlyout.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            _findFlyout.Size = new System.Drawing.Size(290, 32);
            _findFlyout.TabIndex = 9;
            // 
            // _btnFind
            // 
            _btnFind.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            _btnFind.Location = new System.Drawing.Point(10, 6);
            _btnFind.Margin = new System.Windows.Forms.Padding(6);
            _btnFind.MenuManager = _ribbonControl;
            _btnFind.Name = "_btnFind";
            _btnFind.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.SpinDown),
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.SpinUp),
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Close)
            });
            _btnFind.Size = new System.Drawing.Size(270, 20);
            _btnFind.TabIndex = 0;
            _btnFind.ButtonClick += OnViewFindButtonClick;
            _btnFind.TextChanged += OnViewFindTextChanged;
            _btnFind.KeyDown += OnViewFindKeyDown;
            // 
            // _browserToolbar
            // 
            _browserToolbar.CausesValidation = false;
            _browserToolbar.Dock = System.Windows.Forms.DockStyle.Top;
            _browserToolbar.Location = new System.Drawing.Point(0, 0);
            _browserToolbar.MaximumSize = new System.Drawing.Size(0, 35);
            _browserToolbar.Name = "_browserToolbar";
            _browserToolbar.Size = new System.Drawing.Size(1028, 35);
            _browserToolbar.Text = "standaloneBarDockControl1";
            // 
            // barManager
            // 
            barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {bar3});
            barManager.Controller = barAndDockingController;
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.DockControls.Add(_browserToolbar);
            barManager.Form = this;
            barManager.Images = _images;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {_btnBack, _btnForward, _siTitle});
            barManager.LargeImages = _images;
            barManager.MaxItemId = 19;
            // 
            // bar3
            // 
            bar3.BarName = "Custom 4";
            bar3.DockCol = 0;
            bar3.DockRow = 0;
            bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Standalone;
            bar3.FloatLocation = new System.Drawing.Point(637, 200);
            bar3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[]
            {
                new DevExpress.XtraBars.LinkPersistInfo(_btnBack),
                new DevExpress.XtraBars.LinkPersistInfo(_btnForward),
                new DevExpress.XtraBars.LinkPersistInfo(_siTitle, true)
            });
            bar3.OptionsBar.AllowQuickCustomization = false;
            bar3.OptionsBar.DisableClose = true;
            bar3.OptionsBar.DisableCustomization = true;
            bar3.OptionsBar.DrawBorder = false;
            bar3.OptionsBar.DrawDragBorder = false;
            bar3.StandaloneBarDockControl = _browserToolbar;
            bar3.Text = "Custom 4";
            // 
            // _btnBack
            // 
            _btnBack.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            _btnBack.Caption = "Back";
            _btnBack.Id = 13;
            _btnBack.ImageIndex = 1;
            _btnBack.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Left);
            _btnBack.Name = "_btnBack";
            _btnBack.ItemClick += BtnBackItemClick;
            // 
            // _btnForward
            // 
            _btnForward.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            _btnForward.Caption = "Forward";
            _btnForward.Id = 14;
            _btnForward.ImageIndex = 6;
            _btnForward.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Right);
            _btnForward.Name = "_btnForward";
            _btnForward.ItemClick += BtnForwardItemClick;
            // 
            // _siTitle
            // 
            _siTitle.AutoSize = DevExpress.XtraBars.BarStaticItemSize.None;
            _siTitle.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            _siTitle.Id = 18;
            _siTitle.ItemAppearance.Normal.Font = new System.Drawing.Font("Segoe UI", 9F);
            _siTitle.ItemAppearance.Normal.Options.UseFont = true;
            _siTitle.ItemAppearance.Normal.Options.UseImage = true;
            _siTitle.ItemInMenuAppearance.Normal.Font = new System.Drawing.Font("Segoe UI", 9F);
            _siTitle.ItemInMenuAppearance.Normal.Options.UseFont = true;
            _siTitle.Name = "_siTitle";
            _siTitle.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            _siTitle.TextAlignment = System.Drawing.StringAlignment.Near;
            _siTitle.Width = 200;
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            barDockControlTop.Location = new System.Drawing.Point(0, 0);
            barDockControlTop.Size = new System.Drawing.Size(1283, 0);
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            barDockControlBottom.Location = new System.Drawing.Point(0, 808);
            barDockControlBottom.Size = new System.Drawing.Size(1283, 0);
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            barDockControlLeft.Size = new System.Drawing.Size(0, 808);
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            barDockControlRight.Location = new System.Drawing.Point(1283, 0);
            barDockControlRight.Size = new System.Drawing.Size(0, 808);
            // 
            // _taskbarAssistant
            // 
            _taskbarAssistant.ParentControl = this;
            // 
            // MainView
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(1283, 808);
            Controls.Add(_splitContainer);
            Controls.Add(_ribbonControl);
            Controls.Add(ribbonStatusBar1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            Font = new System.Drawing.Font("Segoe UI", 9F);
            Icon = (System.Drawing.Icon) resources.GetObject("$this.Icon");
            MinimumSize = new System.Drawing.Size(640, 480);
            Name = "MainView";
            Ribbon = _ribbonControl;
            StatusBar = ribbonStatusBar1;
            Text = "Velocity";
            FormClosing += MainViewFormClosing;
            ((System.ComponentModel.ISupportInitialize) _splitContainer).EndInit();
            _splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) _srGridControl).EndInit();
            ((System.ComponentModel.ISupportInitialize) _srGridView).EndInit();
            ((System.ComponentModel.ISupportInitialize) _riImage).EndInit();
            ((System.ComponentModel.ISupportInitialize) _ribbonControl).EndInit();
            ((System.ComponentModel.ISupportInitialize) _backstageViewControl).EndInit();
            ((System.ComponentModel.ISupportInitialize) barAndDockingController).EndInit();
            ((System.ComponentModel.ISupportInitialize) _images.ImageSource).EndInit();
            ((System.ComponentModel.ISupportInitialize) _images).EndInit();
            ((System.ComponentModel.ISupportInitialize) _treeList).EndInit();
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) _cbKeywordDocsets.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize) _teSearch.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize) _findFlyout).EndInit();
            _findFlyout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) _btnFind.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize) barManager).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private DevExpress.XtraEditors.SplitContainerControl _splitContainer;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraTreeList.TreeList _treeList;
        private DevExpress.XtraBars.StandaloneBarDockControl _browserToolbar;
        private DevExpress.XtraBars.Bar bar3;
        private DevExpress.XtraBars.BarButtonItem _btnBack;
        private DevExpress.XtraBars.BarButtonItem _btnForward;
        private DevExpress.XtraBars.Ribbon.RibbonControl _ribbonControl;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar1;
        private DevExpress.XtraBars.BarStaticItem _sbLeft;
        private Velocity.Shared.WinDesktop.DevExpressUi.ExtendedBackstageViewControl _backstageViewControl;
        private System.Windows.Forms.Panel panel1;
        private DevExpress.XtraEditors.TextEdit _teSearch;
        private DevExpress.XtraBars.BarStaticItem _sbBrowser;
        private DevExpress.XtraGrid.GridControl _srGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView _srGridView;
        private DevExpress.XtraGrid.Columns.GridColumn _gcDocsetImage;
        private DevExpress.XtraGrid.Columns.GridColumn _gcNodeTypeImage;
        private DevExpress.XtraGrid.Columns.GridColumn _gcTitle;
        private DevExpress.XtraBars.BarStaticItem _siTitle;
        private DevExpress.XtraBars.BarButtonItem _btnCredits;
        private DevExpress.XtraBars.Ribbon.RibbonPage _rpHome;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit _riImage;
        private DevExpress.XtraBars.BarButtonItem btnAbout;
        private DevExpress.XtraBars.BarAndDockingController barAndDockingController;
        private DevExpress.Utils.Taskbar.TaskbarAssistant _taskbarAssistant;
        private DevExpress.XtraBars.BarButtonItem _btnBuy;
        private DevExpress.XtraEditors.ImageComboBoxEdit _cbKeywordDocsets;
        private DevExpress.Utils.FlyoutPanel _findFlyout;
        private DevExpress.XtraEditors.ButtonEdit _btnFind;
        private DevExpress.Utils.SharedImageCollection _images;
    }
}
