/*
 * Builds a settings panel with a heading, an auto-update checkbox and a check-now button, and
 * binds them to an optional view model. The constructor builds the designer controls, recolours
 * them, hides the browser panel, and wires bindings only when a view model is given. View model
 * property changes drive the checkbox and button state, while checkbox changes and button clicks
 * call back into the view model. Without a view model the controls keep their designer defaults
 * and the button does nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reactive.Linq;
using System.Windows.Forms;
using Velocity.Cef;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop.DevExpressUi;

namespace Velocity.Views
{
	/// <summary>
	/// Settings panel for docset updates, bound to a SettingsViewModel that may be null.
	/// </summary>
	public class SettingsControl : BackstageUserControl
	{
		private readonly SettingsViewModel _vm;
		private IContainer components;
		private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControl1;
		private DevExpress.XtraEditors.PanelControl panelControl1;
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private DevExpress.XtraEditors.SimpleButton _btnCheckAndUpdateNow;
		private DevExpress.XtraEditors.CheckEdit checkEdit1;
		private UiCefWebBrowserPanel _browserPanelUi;

		public SettingsControl(SettingsViewModel vm)
		{
			_vm = vm;
			InitializeComponent();

			// The designer gives the underline a red LineColor; the label, checkbox and line all
			// take the skin's control-text colour here instead.
			var color = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(checkEdit1.LookAndFeel, SystemColors.ControlText);
			ForeColor = color;
			checkEdit1.ForeColor = color;
			labelControl1.ForeColor = color;
			labelControl1.LineColor = color;

			_browserPanelUi.Visible = false;

			if (_vm != null)
				SetupViewModel();
		}

		private void SetupViewModel()
		{
			// Setting Checked here raises CheckedChanged, which writes the same value back to the
			// view model.
			_vm.WatchProperty(a => a.AutoUpdateDocsets).Subscribe(a => checkEdit1.Checked = a);
			_vm.WatchProperty(a => a.CheckAndUpdateNowEnabled).Subscribe(a => _btnCheckAndUpdateNow.Enabled = a);

			// Checkbox changes flow back to the view model, which makes the checkbox binding
			// two-way.
			checkEdit1.CheckedChanged += (s, e) => _vm.AutoUpdateDocsets = checkEdit1.Checked;
		}

		private void BtnCheckAndUpdateNowClick(object sender, EventArgs e)
		{
			// The null-conditional call makes a click a no-op when no view model was supplied.
			_vm?.CheckAndUpdateNow();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The scroll area's minimum width of 825 matches the panel's 20-pixel left offset plus its
		/// 805 width, so at the default 614-pixel width a horizontal scrollbar appears.
		/// </summary>
		private void InitializeComponent()
		{
			this.xtraScrollableControl1 = new DevExpress.XtraEditors.XtraScrollableControl();
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this._btnCheckAndUpdateNow = new DevExpress.XtraEditors.SimpleButton();
			this.checkEdit1 = new DevExpress.XtraEditors.CheckEdit();
			this._browserPanelUi = new Velocity.Cef.UiCefWebBrowserPanel();
			this.xtraScrollableControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// xtraScrollableControl1
			// 
			this.xtraScrollableControl1.AutoScrollMinSize = new System.Drawing.Size(825, 0);
			this.xtraScrollableControl1.Controls.Add(this.panelControl1);
			this.xtraScrollableControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xtraScrollableControl1.Location = new System.Drawing.Point(0, 0);
			this.xtraScrollableControl1.Name = "xtraScrollableControl1";
			this.xtraScrollableControl1.Padding = new System.Windows.Forms.Padding(20);
			this.xtraScrollableControl1.Size = new System.Drawing.Size(614, 402);
			this.xtraScrollableControl1.TabIndex = 0;
			this.xtraScrollableControl1.TabStop = false;
			// 
			// panelControl1
			// 
			this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelControl1.Controls.Add(this.labelControl1);
			this.panelControl1.Controls.Add(this._btnCheckAndUpdateNow);
			this.panelControl1.Controls.Add(this.checkEdit1);
			this.panelControl1.Controls.Add(this._browserPanelUi);
			this.panelControl1.Dock = DockStyle.Fill;
			this.panelControl1.Location = new System.Drawing.Point(20, 20);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(805, 345);
			this.panelControl1.TabIndex = 3;
			// 
			// labelControl1
			// 
			this.labelControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.labelControl1.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
			this.labelControl1.Appearance.Options.UseFont = true;
			this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.labelControl1.LineColor = System.Drawing.Color.Red;
			this.labelControl1.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
			this.labelControl1.LineOrientation = DevExpress.XtraEditors.LabelLineOrientation.Horizontal;
			this.labelControl1.LineVisible = true;
			this.labelControl1.Location = new System.Drawing.Point(0, -2);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(805, 41);
			this.labelControl1.TabIndex = 5;
			this.labelControl1.Text = "Documentation Set Updates";
			// 
			// _btnCheckAndUpdateNow
			// 
			this._btnCheckAndUpdateNow.Location = new System.Drawing.Point(262, 45);
			this._btnCheckAndUpdateNow.Name = "_btnCheckAndUpdateNow";
			this._btnCheckAndUpdateNow.Size = new System.Drawing.Size(155, 23);
			this._btnCheckAndUpdateNow.TabIndex = 2;
			this._btnCheckAndUpdateNow.Text = "Check and Update Now";
			this._btnCheckAndUpdateNow.Click += new System.EventHandler(this.BtnCheckAndUpdateNowClick);
			// 
			// checkEdit1
			// 
			this.checkEdit1.Location = new System.Drawing.Point(5, 47);
			this.checkEdit1.Name = "checkEdit1";
			this.checkEdit1.Properties.Caption = "Automatically Check and Update Docsets";
			this.checkEdit1.Size = new System.Drawing.Size(312, 19);
			this.checkEdit1.TabIndex = 1;
			// 
			// _browserPanelUi
			// 
			this._browserPanelUi.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._browserPanelUi.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
			this._browserPanelUi.Location = new System.Drawing.Point(25, 87);
			this._browserPanelUi.Name = "_browserPanelUi";
			this._browserPanelUi.Size = new System.Drawing.Size(760, 237);
			this._browserPanelUi.TabIndex = 3;
			this._browserPanelUi.Text = "_browserPanelUi";
			// 
			// SettingsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.xtraScrollableControl1);
			this.Name = "SettingsControl";
			this.Size = new System.Drawing.Size(614, 402);
			this.xtraScrollableControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
