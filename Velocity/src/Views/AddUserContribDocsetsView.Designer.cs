namespace Velocity.Views
{
	partial class AddUserContribDocsetsView
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			_gridControl = new DevExpress.XtraGrid.GridControl();
			_gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			_colIcon = new DevExpress.XtraGrid.Columns.GridColumn();
			_riIcon = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
			_colTitle = new DevExpress.XtraGrid.Columns.GridColumn();
			_riTitle = new DevExpress.XtraEditors.CustomEditor.RepositoryItemAnyControl();
			_colAction = new DevExpress.XtraGrid.Columns.GridColumn();
			_riActionButton = new Shared.WinDesktop.DevExpressUi.RepositoryItemExtendedButtonEdit();
			_riDownloadProgress = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
			_searchEdit = new DevExpress.XtraEditors.ButtonEdit();
			labelControl1 = new DevExpress.XtraEditors.LabelControl();
			_labelDashCredit = new Shared.WinDesktop.DevExpressUi.BackstageLabel();
			((System.ComponentModel.ISupportInitialize)(_gridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_gridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_riIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_riTitle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_riActionButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_riDownloadProgress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_searchEdit.Properties)).BeginInit();
			SuspendLayout();
			// 
			// _gridControl
			// 
			_gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
			_gridControl.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(6);
			_gridControl.Location = new System.Drawing.Point(0, 36);
			_gridControl.MainView = _gridView;
			_gridControl.Margin = new System.Windows.Forms.Padding(6);
			_gridControl.Name = "_gridControl";
			_gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { _riActionButton, _riTitle, _riIcon, _riDownloadProgress });
			_gridControl.Size = new System.Drawing.Size(1128, 556);
			_gridControl.TabIndex = 1;
			_gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { _gridView });
			_gridControl.KeyDown += GridControlKeyDown;
			// 
			// _gridView
			// 
			_gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			_gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { _colIcon, _colTitle, _colAction });
			_gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			_gridView.GridControl = _gridControl;
			_gridView.Name = "_gridView";
			_gridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
			_gridView.OptionsDetail.EnableMasterViewMode = false;
			_gridView.OptionsFind.AllowFindPanel = false;
			_gridView.OptionsFind.FindDelay = 100;
			_gridView.OptionsFind.FindFilterColumns = "Title";
			_gridView.OptionsFind.FindMode = DevExpress.XtraEditors.FindMode.Always;
			_gridView.OptionsFind.ShowClearButton = false;
			_gridView.OptionsFind.ShowCloseButton = false;
			_gridView.OptionsFind.ShowFindButton = false;
			_gridView.OptionsNavigation.UseTabKey = false;
			_gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			_gridView.OptionsSelection.UseIndicatorForSelection = false;
			_gridView.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
			_gridView.OptionsView.ShowColumnHeaders = false;
			_gridView.OptionsView.ShowGroupPanel = false;
			_gridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
			_gridView.OptionsView.ShowIndicator = false;
			_gridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
			_gridView.RowHeight = 28;
			_gridView.CustomUnboundColumnData += GridViewCustomUnboundColumnData;
			// 
			// _colIcon
			// 
			_colIcon.AppearanceCell.Options.UseTextOptions = true;
			_colIcon.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			_colIcon.Caption = "gridColumn1";
			_colIcon.ColumnEdit = _riIcon;
			_colIcon.FieldName = "_colIcon";
			_colIcon.Name = "_colIcon";
			_colIcon.OptionsColumn.AllowEdit = false;
			_colIcon.OptionsColumn.AllowFocus = false;
			_colIcon.OptionsColumn.FixedWidth = true;
			_colIcon.OptionsColumn.ReadOnly = true;
			_colIcon.OptionsColumn.TabStop = false;
			_colIcon.UnboundType = DevExpress.Data.UnboundColumnType.Object;
			_colIcon.Visible = true;
			_colIcon.VisibleIndex = 0;
			_colIcon.Width = 50;
			// 
			// _riIcon
			// 
			_riIcon.Name = "_riIcon";
			// 
			// _colTitle
			// 
			_colTitle.AppearanceCell.Options.UseTextOptions = true;
			_colTitle.AppearanceCell.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			_colTitle.Caption = "gridColumn1";
			_colTitle.ColumnEdit = _riTitle;
			_colTitle.FieldName = "Title";
			_colTitle.Name = "_colTitle";
			_colTitle.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
			_colTitle.Visible = true;
			_colTitle.VisibleIndex = 1;
			_colTitle.Width = 311;
			// 
			// _riTitle
			// 
			_riTitle.AutoHeight = false;
			_riTitle.Control = null;
			_riTitle.Name = "_riTitle";
			// 
			// _colAction
			// 
			_colAction.Caption = "gridColumn1";
			_colAction.ColumnEdit = _riActionButton;
			_colAction.FieldName = "_colAction";
			_colAction.Name = "_colAction";
			_colAction.OptionsColumn.AllowSize = false;
			_colAction.OptionsColumn.FixedWidth = true;
			_colAction.UnboundType = DevExpress.Data.UnboundColumnType.Object;
			_colAction.Visible = true;
			_colAction.VisibleIndex = 2;
			_colAction.Width = 110;
			// 
			// _riActionButton
			// 
			_riActionButton.AppearanceFocused.BackColor2 = System.Drawing.SystemColors.Control;
			_riActionButton.AppearanceFocused.BorderColor = System.Drawing.Color.Blue;
			_riActionButton.AppearanceFocused.Options.UseBorderColor = true;
			_riActionButton.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			_riActionButton.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "Download", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), new DevExpress.Utils.SerializableAppearanceObject(), "", null, null, true) });
			_riActionButton.Name = "_riActionButton";
			_riActionButton.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			// 
			// _riDownloadProgress
			// 
			_riDownloadProgress.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			_riDownloadProgress.Name = "_riDownloadProgress";
			_riDownloadProgress.ProgressPadding = new System.Windows.Forms.Padding(8, 4, 8, 4);
			_riDownloadProgress.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
			_riDownloadProgress.ReadOnly = true;
			_riDownloadProgress.ShowTitle = true;
			// 
			// _searchEdit
			// 
			_searchEdit.Dock = System.Windows.Forms.DockStyle.Top;
			_searchEdit.Location = new System.Drawing.Point(0, 0);
			_searchEdit.Margin = new System.Windows.Forms.Padding(6);
			_searchEdit.Name = "_searchEdit";
			_searchEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			_searchEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, true, DevExpress.XtraEditors.ImageLocation.MiddleCenter, Properties.Resources.find_16x16, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), new DevExpress.Utils.SerializableAppearanceObject(), "", null, null, true) });
			_searchEdit.Size = new System.Drawing.Size(1128, 32);
			_searchEdit.TabIndex = 0;
			_searchEdit.EditValueChanged += SearchEditEditValueChanged;
			_searchEdit.KeyDown += SearchEditKeyDown;
			// 
			// labelControl1
			// 
			labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			labelControl1.Dock = System.Windows.Forms.DockStyle.Top;
			labelControl1.LineVisible = true;
			labelControl1.Location = new System.Drawing.Point(0, 32);
			labelControl1.Margin = new System.Windows.Forms.Padding(6);
			labelControl1.Name = "labelControl1";
			labelControl1.Size = new System.Drawing.Size(1128, 4);
			labelControl1.TabIndex = 2;
			labelControl1.UseMnemonic = false;
			// 
			// _labelDashCredit
			// 
			_labelDashCredit.AllowHtmlString = true;
			_labelDashCredit.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
			_labelDashCredit.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			_labelDashCredit.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			_labelDashCredit.Cursor = System.Windows.Forms.Cursors.Default;
			_labelDashCredit.Dock = System.Windows.Forms.DockStyle.Bottom;
			_labelDashCredit.Location = new System.Drawing.Point(0, 592);
			_labelDashCredit.Margin = new System.Windows.Forms.Padding(3);
			_labelDashCredit.Name = "_labelDashCredit";
			_labelDashCredit.Padding = new System.Windows.Forms.Padding(10, 10, 10, 10);
			_labelDashCredit.Size = new System.Drawing.Size(1128, 35);
			_labelDashCredit.TabIndex = 3;
			_labelDashCredit.Text = "Docsets provided by author listed and hosted by <href=http://kapeli.com/dash><b>Dash</b></href><b>, the OS X API Documentation Browser.</b>";
			_labelDashCredit.HyperlinkClick += LabelDashCreditHyperlinkClick;
			// 
			// AddUserContribDocsetsView
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			Controls.Add(_gridControl);
			Controls.Add(_labelDashCredit);
			Controls.Add(labelControl1);
			Controls.Add(_searchEdit);
			Margin = new System.Windows.Forms.Padding(6);
			Name = "AddUserContribDocsetsView";
			Size = new System.Drawing.Size(1128, 662);
			((System.ComponentModel.ISupportInitialize)(_gridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(_gridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(_riIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(_riTitle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(_riActionButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(_riDownloadProgress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(_searchEdit.Properties)).EndInit();
			ResumeLayout(false);
		}
		#endregion
		private DevExpress.XtraGrid.GridControl _gridControl;
		private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
		private DevExpress.XtraGrid.Columns.GridColumn _colIcon;
		private DevExpress.XtraGrid.Columns.GridColumn _colTitle;
		private Shared.WinDesktop.DevExpressUi.RepositoryItemExtendedButtonEdit _riActionButton;
		private DevExpress.XtraEditors.CustomEditor.RepositoryItemAnyControl _riTitle;
		private DevExpress.XtraGrid.Columns.GridColumn _colAction;
		private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit _riIcon;
		private DevExpress.XtraEditors.ButtonEdit _searchEdit;
		private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar _riDownloadProgress;
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private Shared.WinDesktop.DevExpressUi.BackstageLabel _labelDashCredit;
	}
}
