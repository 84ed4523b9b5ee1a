namespace Velocity.Views {
    partial class AddDashDocsetsView {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            this._gridControl = new DevExpress.XtraGrid.GridControl();
            this._gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colIcon = new DevExpress.XtraGrid.Columns.GridColumn();
            this._riIcon = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this._colTitle = new DevExpress.XtraGrid.Columns.GridColumn();
            this._riTitle = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this._colAction = new DevExpress.XtraGrid.Columns.GridColumn();
            this._riActionButton = new Velocity.Shared.WinDesktop.DevExpressUi.RepositoryItemExtendedButtonEdit();
            this._riDownloadProgress = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this._searchEdit = new DevExpress.XtraEditors.ButtonEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this._labelDashCredit = new Velocity.Shared.WinDesktop.DevExpressUi.BackstageLabel();
            ((System.ComponentModel.ISupportInitialize)(this._gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._riIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._riTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._riActionButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._riDownloadProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._searchEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // _gridControl
            // 
            this._gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._gridControl.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(6);
            this._gridControl.Location = new System.Drawing.Point(0, 36);
            this._gridControl.MainView = this._gridView;
            this._gridControl.Margin = new System.Windows.Forms.Padding(6);
            this._gridControl.Name = "_gridControl";
            this._gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this._riActionButton,
            this._riTitle,
            this._riIcon,
            this._riDownloadProgress});
            this._gridControl.Size = new System.Drawing.Size(1060, 556);
            this._gridControl.TabIndex = 1;
            this._gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gridView});
            this._gridControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GridControlKeyDown);
            // 
            // _gridView
            // 
            this._gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this._colIcon,
            this._colTitle,
            this._colAction});
            this._gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this._gridView.GridControl = this._gridControl;
            this._gridView.Name = "_gridView";
            this._gridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
            this._gridView.OptionsDetail.EnableMasterViewMode = false;
            this._gridView.OptionsFind.AllowFindPanel = false;
            this._gridView.OptionsFind.FindDelay = 100;
            this._gridView.OptionsFind.FindFilterColumns = "Title";
            this._gridView.OptionsFind.FindMode = DevExpress.XtraEditors.FindMode.Always;
            this._gridView.OptionsFind.ShowClearButton = false;
            this._gridView.OptionsFind.ShowCloseButton = false;
            this._gridView.OptionsFind.ShowFindButton = false;
            this._gridView.OptionsNavigation.UseTabKey = false;
            this._gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this._gridView.OptionsSelection.UseIndicatorForSelection = false;
            this._gridView.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this._gridView.OptionsView.ShowColumnHeaders = false;
            this._gridView.OptionsView.ShowGroupPanel = false;
            this._gridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            this._gridView.OptionsView.ShowIndicator = false;
            this._gridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            this._gridView.RowHeight = 28;
            this._gridView.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.GridViewCustomUnboundColumnData);
            // 
            // _colIcon
            // 
            this._colIcon.Caption = "gridColumn1";
            this._colIcon.ColumnEdit = this._riIcon;
            this._colIcon.FieldName = "_colIcon";
            this._colIcon.Name = "_colIcon";
            this._colIcon.OptionsColumn.AllowEdit = false;
            this._colIcon.OptionsColumn.AllowFocus = false;
            this._colIcon.OptionsColumn.FixedWidth = true;
            this._colIcon.OptionsColumn.ReadOnly = true;
            this._colIcon.OptionsColumn.TabStop = false;
            this._colIcon.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            this._colIcon.Visible = true;
            this._colIcon.VisibleIndex = 0;
            this._colIcon.Width = 50;
            // 
            // _riIcon
            // 
            this._riIcon.Name = "_riIcon";
            // 
            // _colTitle
            // 
            this._colTitle.AppearanceCell.Options.UseTextOptions = true;
            this._colTitle.AppearanceCell.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this._colTitle.Caption = "gridColumn1";
            this._colTitle.ColumnEdit = this._riTitle;
            this._colTitle.FieldName = "Title";
            this._colTitle.Name = "_colTitle";
            this._colTitle.OptionsColumn.AllowEdit = false;
            this._colTitle.OptionsColumn.AllowFocus = false;
            this._colTitle.OptionsColumn.ReadOnly = true;
            this._colTitle.OptionsColumn.TabStop = false;
            this._colTitle.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this._colTitle.Visible = true;
            this._colTitle.VisibleIndex = 1;
            this._colTitle.Width = 311;
            // 
            // _riTitle
            // 
            this._riTitle.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this._riTitle.AutoHeight = false;
            this._riTitle.Name = "_riTitle";
            this._riTitle.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // _colAction
            // 
            this._colAction.Caption = "gridColumn1";
            this._colAction.ColumnEdit = this._riActionButton;
            this._colAction.FieldName = "_colAction";
            this._colAction.Name = "_colAction";
            this._colAction.OptionsColumn.AllowSize = false;
            this._colAction.OptionsColumn.FixedWidth = true;
            this._colAction.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            this._colAction.Visible = true;
            this._colAction.VisibleIndex = 2;
            this._colAction.Width = 110;
            // 
            // _riActionButton
            // 
            this._riActionButton.AppearanceFocused.BorderColor = System.Drawing.Color.Blue;
            this._riActionButton.AppearanceFocused.Options.UseBorderColor = true;
            this._riActionButton.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._riActionButton.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "Download", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, true)});
            this._riActionButton.Name = "_riActionButton";
            this._riActionButton.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // 
            // _riDownloadProgress
            // 
            this._riDownloadProgress.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._riDownloadProgress.Name = "_riDownloadProgress";
            this._riDownloadProgress.ProgressPadding = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this._riDownloadProgress.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
            this._riDownloadProgress.ReadOnly = true;
            this._riDownloadProgress.ShowTitle = true;
            // 
            // _searchEdit
            // 
            this._searchEdit.Dock = System.Windows.Forms.DockStyle.Top;
            this._searchEdit.Location = new System.Drawing.Point(0, 0);
            this._searchEdit.Margin = new System.Windows.Forms.Padding(3);
            this._searchEdit.Name = "_searchEdit";
            this._searchEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._searchEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, true, DevExpress.XtraEditors.ImageLocation.MiddleCenter, global::Velocity.Properties.Resources.find_16x16, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "", null, null, true)});
            this._searchEdit.Size = new System.Drawing.Size(530, 16);
            this._searchEdit.TabIndex = 0;
            this._searchEdit.EditValueChanged += new System.EventHandler(this.SearchEditEditValueChanged);
            this._searchEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SearchEditKeyDown);
            // 
            // labelControl1
            // 
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControl1.LineVisible = true;
            this.labelControl1.Location = new System.Drawing.Point(0, 32);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(6);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(1060, 4);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.UseMnemonic = false;
            // 
            // _labelDashCredit
            // 
            this._labelDashCredit.AllowHtmlString = true;
            this._labelDashCredit.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this._labelDashCredit.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this._labelDashCredit.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this._labelDashCredit.Cursor = System.Windows.Forms.Cursors.Default;
            this._labelDashCredit.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._labelDashCredit.Location = new System.Drawing.Point(0, 592);
            this._labelDashCredit.Margin = new System.Windows.Forms.Padding(3);
            this._labelDashCredit.Name = "_labelDashCredit";
            this._labelDashCredit.Padding = new System.Windows.Forms.Padding(10);
            this._labelDashCredit.Size = new System.Drawing.Size(1060, 35);
            this._labelDashCredit.TabIndex = 3;
            this._labelDashCredit.Text = "Docsets provided by <href=http://kapeli.com/dash><b>Dash</b></href><b>, the OS X" +
    " API Documentation Browser (with permission).</b>";
            this._labelDashCredit.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.LabelDashCreditHyperlinkClick);
            // 
            // AddDashDocsetsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this._gridControl);
            this.Controls.Add(this._labelDashCredit);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this._searchEdit);
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "AddDashDocsetsView";
            this.Size = new System.Drawing.Size(1060, 662);
            ((System.ComponentModel.ISupportInitialize)(this._gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._riIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._riTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._riActionButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._riDownloadProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._searchEdit.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraGrid.GridControl _gridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
        private DevExpress.XtraGrid.Columns.GridColumn _colIcon;
        private DevExpress.XtraGrid.Columns.GridColumn _colTitle;
        private DevExpress.XtraGrid.Columns.GridColumn _colAction;
        private Velocity.Shared.WinDesktop.DevExpressUi.RepositoryItemExtendedButtonEdit _riActionButton;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit _riTitle;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit _riIcon;
        private DevExpress.XtraEditors.ButtonEdit _searchEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar _riDownloadProgress;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private Shared.WinDesktop.DevExpressUi.BackstageLabel _labelDashCredit;
    }
}
