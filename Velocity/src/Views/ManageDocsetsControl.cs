using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reactive.Disposables;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop.DevExpressUi;
using Velocity.Shared.WinDesktop.Services;

namespace Velocity.Views
{
	/// <summary>
	/// Installed docsets in search order, with their enabled flags; the focused row is the view
	/// model's Selection, which the move and delete buttons act on.
	/// </summary>
	public class ManageDocsetsControl : BackstageUserControl
	{
		private readonly ManageDocsetsViewModel _vm;
		private readonly IWinFormImageSource _imageSource;
		private readonly Dictionary<string, Image> _images = new Dictionary<string, Image>();
		private readonly CompositeDisposable _subs = new CompositeDisposable();
		private bool _moving;
		private IContainer components;
		private DevExpress.XtraEditors.PanelControl _panelButtons;
		private DevExpress.XtraEditors.SimpleButton _btnMoveUp;
		private DevExpress.XtraEditors.SimpleButton _btnMoveDown;
		private DevExpress.XtraEditors.SimpleButton _btnDelete;
		private DevExpress.XtraGrid.GridControl _gridControl;
		private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
		private DevExpress.XtraGrid.Columns.GridColumn _colIcon;
		private DevExpress.XtraGrid.Columns.GridColumn _colTitle;
		private DevExpress.XtraGrid.Columns.GridColumn _colKeyword;
		private DevExpress.XtraGrid.Columns.GridColumn _colEnabled;
		private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit _riIcon;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit _riEnabled;

		public ManageDocsetsControl(ManageDocsetsViewModel vm, IWinFormImageSource imageSource)
		{
			_vm = vm;
			_imageSource = imageSource;
			InitializeComponent();

			if (_vm != null)
				Setup();
		}

		private async void Setup()
		{
			await _vm.Initialized;
			if (IsDisposed)
				return;

			_gridControl.DataSource = _vm.Docsets;
			_gridView.FocusedRowObjectChanged += GridViewFocusedRowObjectChanged;

			_subs.Add(_vm.WatchProperty(a => a.Selection).Subscribe(FocusSelection));
			_subs.Add(_vm.WatchProperty(a => a.MoveUpEnabled).Subscribe(a => _btnMoveUp.Enabled = a));
			_subs.Add(_vm.WatchProperty(a => a.MoveDownEnabled).Subscribe(a => _btnMoveDown.Enabled = a));
			_subs.Add(_vm.WatchProperty(a => a.DeleteEnabled).Subscribe(a => _btnDelete.Enabled = a));
		}

		private void FocusSelection(ManageDocsetsEntryViewModel selection)
		{
			var index = _vm.Docsets.IndexOf(selection);
			if (index >= 0)
				_gridView.FocusedRowHandle = _gridView.GetRowHandle(index);
		}

		private void GridViewFocusedRowObjectChanged(object sender, FocusedRowObjectChangedEventArgs e)
		{
			// A move shifts another row under the focused row handle; the selection stays with the
			// moved entry instead.
			if (!_moving)
				_vm.Selection = e.Row as ManageDocsetsEntryViewModel;
		}

		private void MoveSelection(Action move)
		{
			_moving = true;
			move();
			_moving = false;
			FocusSelection(_vm.Selection);

			// The selection itself is unchanged, so the move buttons are read again here.
			_btnMoveUp.Enabled = _vm.MoveUpEnabled;
			_btnMoveDown.Enabled = _vm.MoveDownEnabled;
		}

		private void GridViewCustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
		{
			if (e.Column != _colIcon)
				return;

			var imageId = ((ManageDocsetsEntryViewModel)e.Row).ImageId ?? "";
			Image image;
			if (!_images.TryGetValue(imageId, out image))
			{
				image = _imageSource.GetImage(imageId, 16);
				_images.Add(imageId, image);
			}
			e.Value = image;
		}

		private void BtnMoveUpClick(object sender, EventArgs e)
		{
			MoveSelection(_vm.MoveUp);
		}

		private void BtnMoveDownClick(object sender, EventArgs e)
		{
			MoveSelection(_vm.MoveDown);
		}

		private void BtnDeleteClick(object sender, EventArgs e)
		{
			_vm.Delete();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_subs.Dispose();
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this._panelButtons = new DevExpress.XtraEditors.PanelControl();
			this._btnMoveUp = new DevExpress.XtraEditors.SimpleButton();
			this._btnMoveDown = new DevExpress.XtraEditors.SimpleButton();
			this._btnDelete = new DevExpress.XtraEditors.SimpleButton();
			this._gridControl = new DevExpress.XtraGrid.GridControl();
			this._gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this._colIcon = new DevExpress.XtraGrid.Columns.GridColumn();
			this._colTitle = new DevExpress.XtraGrid.Columns.GridColumn();
			this._colKeyword = new DevExpress.XtraGrid.Columns.GridColumn();
			this._colEnabled = new DevExpress.XtraGrid.Columns.GridColumn();
			this._riIcon = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
			this._riEnabled = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			((System.ComponentModel.ISupportInitialize)(this._panelButtons)).BeginInit();
			this._panelButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._gridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._gridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._riIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._riEnabled)).BeginInit();
			this.SuspendLayout();
			// 
			// _panelButtons
			// 
			this._panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this._panelButtons.Controls.Add(this._btnMoveUp);
			this._panelButtons.Controls.Add(this._btnMoveDown);
			this._panelButtons.Controls.Add(this._btnDelete);
			this._panelButtons.Dock = System.Windows.Forms.DockStyle.Top;
			this._panelButtons.Location = new System.Drawing.Point(0, 0);
			this._panelButtons.Name = "_panelButtons";
			this._panelButtons.Size = new System.Drawing.Size(614, 44);
			this._panelButtons.TabIndex = 0;
			// 
			// _btnMoveUp
			// 
			this._btnMoveUp.Location = new System.Drawing.Point(10, 10);
			this._btnMoveUp.Name = "_btnMoveUp";
			this._btnMoveUp.Size = new System.Drawing.Size(90, 23);
			this._btnMoveUp.TabIndex = 0;
			this._btnMoveUp.Text = "Move &Up";
			this._btnMoveUp.Click += new System.EventHandler(this.BtnMoveUpClick);
			// 
			// _btnMoveDown
			// 
			this._btnMoveDown.Location = new System.Drawing.Point(106, 10);
			this._btnMoveDown.Name = "_btnMoveDown";
			this._btnMoveDown.Size = new System.Drawing.Size(90, 23);
			this._btnMoveDown.TabIndex = 1;
			this._btnMoveDown.Text = "Move &Down";
			this._btnMoveDown.Click += new System.EventHandler(this.BtnMoveDownClick);
			// 
			// _btnDelete
			// 
			this._btnDelete.Location = new System.Drawing.Point(202, 10);
			this._btnDelete.Name = "_btnDelete";
			this._btnDelete.Size = new System.Drawing.Size(90, 23);
			this._btnDelete.TabIndex = 2;
			this._btnDelete.Text = "De&lete";
			this._btnDelete.Click += new System.EventHandler(this.BtnDeleteClick);
			// 
			// _gridControl
			// 
			this._gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._gridControl.Location = new System.Drawing.Point(0, 44);
			this._gridControl.MainView = this._gridView;
			this._gridControl.Name = "_gridControl";
			this._gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
			this._riIcon,
			this._riEnabled});
			this._gridControl.Size = new System.Drawing.Size(614, 358);
			this._gridControl.TabIndex = 1;
			this._gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this._gridView});
			// 
			// _gridView
			// 
			this._gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this._gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
			this._colEnabled,
			this._colIcon,
			this._colTitle,
			this._colKeyword});
			this._gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this._gridView.GridControl = this._gridControl;
			this._gridView.Name = "_gridView";
			this._gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this._gridView.OptionsView.ShowGroupPanel = false;
			this._gridView.OptionsView.ShowIndicator = false;
			this._gridView.RowHeight = 28;
			this._gridView.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.GridViewCustomUnboundColumnData);
			// 
			// _colEnabled
			// 
			this._colEnabled.Caption = "Enabled";
			this._colEnabled.ColumnEdit = this._riEnabled;
			this._colEnabled.FieldName = "Enabled";
			this._colEnabled.Name = "_colEnabled";
			this._colEnabled.OptionsColumn.FixedWidth = true;
			this._colEnabled.Visible = true;
			this._colEnabled.VisibleIndex = 0;
			this._colEnabled.Width = 60;
			// 
			// _colIcon
			// 
			this._colIcon.ColumnEdit = this._riIcon;
			this._colIcon.FieldName = "_colIcon";
			this._colIcon.Name = "_colIcon";
			this._colIcon.OptionsColumn.AllowEdit = false;
			this._colIcon.OptionsColumn.FixedWidth = true;
			this._colIcon.UnboundType = DevExpress.Data.UnboundColumnType.Object;
			this._colIcon.Visible = true;
			this._colIcon.VisibleIndex = 1;
			this._colIcon.Width = 30;
			// 
			// _colTitle
			// 
			this._colTitle.Caption = "Docset";
			this._colTitle.FieldName = "Title";
			this._colTitle.Name = "_colTitle";
			this._colTitle.OptionsColumn.AllowEdit = false;
			this._colTitle.Visible = true;
			this._colTitle.VisibleIndex = 2;
			this._colTitle.Width = 350;
			// 
			// _colKeyword
			// 
			this._colKeyword.Caption = "Keyword";
			this._colKeyword.FieldName = "Keyword";
			this._colKeyword.Name = "_colKeyword";
			this._colKeyword.OptionsColumn.AllowEdit = false;
			this._colKeyword.Visible = true;
			this._colKeyword.VisibleIndex = 3;
			this._colKeyword.Width = 150;
			// 
			// _riIcon
			// 
			this._riIcon.Name = "_riIcon";
			// 
			// _riEnabled
			// 
			this._riEnabled.Name = "_riEnabled";
			// 
			// ManageDocsetsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this._gridControl);
			this.Controls.Add(this._panelButtons);
			this.Name = "ManageDocsetsControl";
			this.Size = new System.Drawing.Size(614, 402);
			((System.ComponentModel.ISupportInitialize)(this._panelButtons)).EndInit();
			this._panelButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._gridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._gridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._riIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._riEnabled)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
