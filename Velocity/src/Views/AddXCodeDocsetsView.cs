using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Forms;
using Velocity.Shared.Framework;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop.DevExpressUi;

namespace Velocity.Views
{
	/// <summary>
	/// Import button for a local docset archive, above the shared list of installs in progress.
	/// </summary>
	public class AddXCodeDocsetsView : BackstageUserControl
	{
		private readonly Action _import;
		private readonly ObservableCollection<ProgressInfoViewModel> _installingDocsets;
		private readonly CompositeDisposable _subs = new CompositeDisposable();
		private IContainer components;
		private DevExpress.XtraEditors.PanelControl _panelTop;
		private DevExpress.XtraEditors.SimpleButton _btnImport;
		private DevExpress.XtraEditors.LabelControl _lblImport;
		private DevExpress.XtraGrid.GridControl _gridControl;
		private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
		private DevExpress.XtraGrid.Columns.GridColumn _colStatus;
		private DevExpress.XtraGrid.Columns.GridColumn _colPercent;
		private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar _riProgress;

		public AddXCodeDocsetsView(AddXCodeDocsetsViewModel vm)
			: this(vm.Import, vm.InstallingDocsets)
		{
		}

		protected AddXCodeDocsetsView(Action import, ObservableCollection<ProgressInfoViewModel> installingDocsets)
		{
			_import = import;
			_installingDocsets = installingDocsets;
			InitializeComponent();

			_gridControl.DataSource = _installingDocsets;

			// Progress is reported from the install task's thread, so every change of the list or
			// of a row is shown from the UI thread.
			_subs.Add(_installingDocsets.WatchCollection().Select(_ => 0).StartWith(0)
				.Select(_ => _installingDocsets
					.Select(row => row.WatchProperty(a => a.Status).Select(a => 0).Merge(row.WatchProperty(a => a.PercentComplete)))
					.Merge()
					.StartWith(0))
				.Switch()
				.ObserveOnUiThread()
				.Subscribe(_ => _gridView.RefreshData()));
		}

		private void BtnImportClick(object sender, EventArgs e)
		{
			_import();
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
			this._panelTop = new DevExpress.XtraEditors.PanelControl();
			this._btnImport = new DevExpress.XtraEditors.SimpleButton();
			this._lblImport = new DevExpress.XtraEditors.LabelControl();
			this._gridControl = new DevExpress.XtraGrid.GridControl();
			this._gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this._colStatus = new DevExpress.XtraGrid.Columns.GridColumn();
			this._colPercent = new DevExpress.XtraGrid.Columns.GridColumn();
			this._riProgress = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
			((System.ComponentModel.ISupportInitialize)(this._panelTop)).BeginInit();
			this._panelTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._gridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._gridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._riProgress)).BeginInit();
			this.SuspendLayout();
			// 
			// _panelTop
			// 
			this._panelTop.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this._panelTop.Controls.Add(this._lblImport);
			this._panelTop.Controls.Add(this._btnImport);
			this._panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this._panelTop.Location = new System.Drawing.Point(0, 0);
			this._panelTop.Name = "_panelTop";
			this._panelTop.Size = new System.Drawing.Size(614, 44);
			this._panelTop.TabIndex = 0;
			// 
			// _btnImport
			// 
			this._btnImport.Location = new System.Drawing.Point(10, 10);
			this._btnImport.Name = "_btnImport";
			this._btnImport.Size = new System.Drawing.Size(100, 23);
			this._btnImport.TabIndex = 0;
			this._btnImport.Text = "&Import...";
			this._btnImport.Click += new System.EventHandler(this.BtnImportClick);
			// 
			// _lblImport
			// 
			this._lblImport.Location = new System.Drawing.Point(120, 14);
			this._lblImport.Name = "_lblImport";
			this._lblImport.Size = new System.Drawing.Size(300, 15);
			this._lblImport.TabIndex = 1;
			this._lblImport.Text = "Choose a packaged docset (*.docset.tgz) to install.";
			// 
			// _gridControl
			// 
			this._gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._gridControl.Location = new System.Drawing.Point(0, 44);
			this._gridControl.MainView = this._gridView;
			this._gridControl.Name = "_gridControl";
			this._gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
			this._riProgress});
			this._gridControl.Size = new System.Drawing.Size(614, 358);
			this._gridControl.TabIndex = 1;
			this._gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this._gridView});
			// 
			// _gridView
			// 
			this._gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this._gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
			this._colStatus,
			this._colPercent});
			this._gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this._gridView.GridControl = this._gridControl;
			this._gridView.Name = "_gridView";
			this._gridView.OptionsBehavior.Editable = false;
			this._gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this._gridView.OptionsView.ShowColumnHeaders = false;
			this._gridView.OptionsView.ShowGroupPanel = false;
			this._gridView.OptionsView.ShowIndicator = false;
			this._gridView.RowHeight = 28;
			// 
			// _colStatus
			// 
			this._colStatus.Caption = "Status";
			this._colStatus.FieldName = "Status";
			this._colStatus.Name = "_colStatus";
			this._colStatus.Visible = true;
			this._colStatus.VisibleIndex = 0;
			this._colStatus.Width = 400;
			// 
			// _colPercent
			// 
			this._colPercent.Caption = "Progress";
			this._colPercent.ColumnEdit = this._riProgress;
			this._colPercent.FieldName = "PercentComplete";
			this._colPercent.Name = "_colPercent";
			this._colPercent.OptionsColumn.FixedWidth = true;
			this._colPercent.Visible = true;
			this._colPercent.VisibleIndex = 1;
			this._colPercent.Width = 200;
			// 
			// _riProgress
			// 
			this._riProgress.Name = "_riProgress";
			this._riProgress.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
			this._riProgress.ShowTitle = true;
			// 
			// AddXCodeDocsetsView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this._gridControl);
			this.Controls.Add(this._panelTop);
			this.Name = "AddXCodeDocsetsView";
			this.Size = new System.Drawing.Size(614, 402);
			((System.ComponentModel.ISupportInitialize)(this._panelTop)).EndInit();
			this._panelTop.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._gridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._gridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._riProgress)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
