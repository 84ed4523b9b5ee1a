using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop.DevExpressUi;
using Velocity.Shared.WinDesktop.Services;

namespace Velocity.Views
{
	/// <summary>
	/// Gallery of docset sources above the page of the selected source; the focused gallery row is
	/// the view model's Selected, and the page is swapped whenever its ContentViewModel changes.
	/// </summary>
	public class AddDocsetsControl : BackstageUserControl
	{
		private readonly AddContentViewModel _vm;
		private readonly IViewManager _viewManager;
		private readonly IWinFormImageSource _imageSource;
		private readonly CompositeDisposable _subs = new CompositeDisposable();
		private Control _contentView;
		private IContainer components;
		private DevExpress.XtraGrid.GridControl _gridControl;
		private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
		private DevExpress.XtraGrid.Columns.GridColumn _colIcon;
		private DevExpress.XtraGrid.Columns.GridColumn _colCaption;
		private DevExpress.XtraGrid.Columns.GridColumn _colDescription;
		private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit _riIcon;
		private DevExpress.XtraEditors.LabelControl _labelLine;
		private DevExpress.XtraEditors.PanelControl _panelContent;

		public AddDocsetsControl(AddContentViewModel vm, IViewManager viewManager, IWinFormImageSource imageSource)
		{
			_vm = vm;
			_viewManager = viewManager;
			_imageSource = imageSource;
			InitializeComponent();

			if (_vm != null)
				SetupViewModel();
		}

		private void SetupViewModel()
		{
			_gridControl.DataSource = _vm.DocsetSources;

			_subs.Add(_vm.WatchProperty(a => a.Selected).Subscribe(selected =>
			{
				var index = _vm.DocsetSources.IndexOf(selected);
				if (index >= 0)
					_gridView.FocusedRowHandle = _gridView.GetRowHandle(index);
			}));
			_gridView.FocusedRowObjectChanged += GridViewFocusedRowObjectChanged;

			_subs.Add(_vm.WatchProperty(a => a.ContentViewModel).Subscribe(ContentViewModelChanged));
		}

		private void GridViewFocusedRowObjectChanged(object sender, FocusedRowObjectChangedEventArgs e)
		{
			var item = e.Row as GalleryItemViewModel;
			if (item != null)
				_vm.Selected = item;
		}

		private void ContentViewModelChanged(IAddContentViewModel contentViewModel)
		{
			// The page of the previous source is dropped with its view model.
			var oldView = _contentView;
			_contentView = contentViewModel != null ? (Control)_viewManager.GetControlView(contentViewModel) : null;

			_panelContent.SuspendLayout();
			_panelContent.Controls.Clear();
			if (_contentView != null)
			{
				_contentView.Dock = DockStyle.Fill;
				_panelContent.Controls.Add(_contentView);
			}
			_panelContent.ResumeLayout();

			if (oldView != null)
				oldView.Dispose();
		}

		private void GridViewCustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
		{
			if (e.Column == _colIcon)
				e.Value = _imageSource.GetImage("AppResource:" + ((GalleryItemViewModel)e.Row).ImageId, 32);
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
			this._gridControl = new DevExpress.XtraGrid.GridControl();
			this._gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this._colIcon = new DevExpress.XtraGrid.Columns.GridColumn();
			this._colCaption = new DevExpress.XtraGrid.Columns.GridColumn();
			this._colDescription = new DevExpress.XtraGrid.Columns.GridColumn();
			this._riIcon = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
			this._labelLine = new DevExpress.XtraEditors.LabelControl();
			this._panelContent = new DevExpress.XtraEditors.PanelControl();
			((System.ComponentModel.ISupportInitialize)(this._gridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._gridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._riIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._panelContent)).BeginInit();
			this.SuspendLayout();
			// 
			// _gridControl
			// 
			this._gridControl.Dock = System.Windows.Forms.DockStyle.Top;
			this._gridControl.Location = new System.Drawing.Point(0, 0);
			this._gridControl.MainView = this._gridView;
			this._gridControl.Name = "_gridControl";
			this._gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
			this._riIcon});
			this._gridControl.Size = new System.Drawing.Size(1060, 132);
			this._gridControl.TabIndex = 0;
			this._gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this._gridView});
			// 
			// _gridView
			// 
			this._gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this._gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
			this._colIcon,
			this._colCaption,
			this._colDescription});
			this._gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this._gridView.GridControl = this._gridControl;
			this._gridView.Name = "_gridView";
			this._gridView.OptionsBehavior.Editable = false;
			this._gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this._gridView.OptionsView.ShowColumnHeaders = false;
			this._gridView.OptionsView.ShowGroupPanel = false;
			this._gridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
			this._gridView.OptionsView.ShowIndicator = false;
			this._gridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
			this._gridView.RowHeight = 44;
			this._gridView.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.GridViewCustomUnboundColumnData);
			// 
			// _colIcon
			// 
			this._colIcon.ColumnEdit = this._riIcon;
			this._colIcon.FieldName = "_colIcon";
			this._colIcon.Name = "_colIcon";
			this._colIcon.OptionsColumn.FixedWidth = true;
			this._colIcon.UnboundType = DevExpress.Data.UnboundColumnType.Object;
			this._colIcon.Visible = true;
			this._colIcon.VisibleIndex = 0;
			this._colIcon.Width = 50;
			// 
			// _colCaption
			// 
			this._colCaption.AppearanceCell.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
			this._colCaption.FieldName = "Caption";
			this._colCaption.Name = "_colCaption";
			this._colCaption.OptionsColumn.FixedWidth = true;
			this._colCaption.Visible = true;
			this._colCaption.VisibleIndex = 1;
			this._colCaption.Width = 160;
			// 
			// _colDescription
			// 
			this._colDescription.FieldName = "Description";
			this._colDescription.Name = "_colDescription";
			this._colDescription.Visible = true;
			this._colDescription.VisibleIndex = 2;
			this._colDescription.Width = 850;
			// 
			// _riIcon
			// 
			this._riIcon.Name = "_riIcon";
			// 
			// _labelLine
			// 
			this._labelLine.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this._labelLine.Dock = System.Windows.Forms.DockStyle.Top;
			this._labelLine.LineVisible = true;
			this._labelLine.Location = new System.Drawing.Point(0, 132);
			this._labelLine.Name = "_labelLine";
			this._labelLine.Size = new System.Drawing.Size(1060, 4);
			this._labelLine.TabIndex = 1;
			this._labelLine.UseMnemonic = false;
			// 
			// _panelContent
			// 
			this._panelContent.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this._panelContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this._panelContent.Location = new System.Drawing.Point(0, 136);
			this._panelContent.Name = "_panelContent";
			this._panelContent.Size = new System.Drawing.Size(1060, 526);
			this._panelContent.TabIndex = 2;
			// 
			// AddDocsetsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this._panelContent);
			this.Controls.Add(this._labelLine);
			this.Controls.Add(this._gridControl);
			this.Name = "AddDocsetsControl";
			this.Size = new System.Drawing.Size(1060, 662);
			((System.ComponentModel.ISupportInitialize)(this._gridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._gridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._riIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._panelContent)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
