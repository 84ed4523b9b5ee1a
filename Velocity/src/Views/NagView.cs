using System;
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Windows.Forms;
using Velocity.Shared.ViewModels;

namespace Velocity.Views
{
	/// <summary>
	/// Trial reminder. Purchase opens the store page and Continue closes the dialog; both close it
	/// through their DialogResult.
	/// </summary>
	public class NagView : XtraForm
	{
		private readonly NagViewModel _vm;
		private IContainer components;
		private LabelControl _lblMessage;
		private SimpleButton _btnPurchase;
		private SimpleButton _btnContinue;

		public NagView(NagViewModel vm)
		{
			_vm = vm;
			InitializeComponent();
		}

		private void BtnPurchaseClick(object sender, EventArgs e)
		{
			_vm.Purchase();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this._lblMessage = new DevExpress.XtraEditors.LabelControl();
			this._btnPurchase = new DevExpress.XtraEditors.SimpleButton();
			this._btnContinue = new DevExpress.XtraEditors.SimpleButton();
			this.SuspendLayout();
			// 
			// _lblMessage
			// 
			this._lblMessage.Location = new System.Drawing.Point(12, 12);
			this._lblMessage.Name = "_lblMessage";
			this._lblMessage.Size = new System.Drawing.Size(476, 40);
			this._lblMessage.TabIndex = 0;
			this._lblMessage.Text = "You are using an unlicensed trial copy of Velocity.\r\nIf you find Velocity useful, " +
	"please purchase a license.";
			// 
			// _btnPurchase
			// 
			this._btnPurchase.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._btnPurchase.Location = new System.Drawing.Point(346, 61);
			this._btnPurchase.Name = "_btnPurchase";
			this._btnPurchase.Size = new System.Drawing.Size(75, 23);
			this._btnPurchase.TabIndex = 1;
			this._btnPurchase.Text = "&Purchase";
			this._btnPurchase.Click += new System.EventHandler(this.BtnPurchaseClick);
			// 
			// _btnContinue
			// 
			this._btnContinue.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._btnContinue.Location = new System.Drawing.Point(427, 61);
			this._btnContinue.Name = "_btnContinue";
			this._btnContinue.Size = new System.Drawing.Size(75, 23);
			this._btnContinue.TabIndex = 2;
			this._btnContinue.Text = "&Continue";
			// 
			// NagView
			// 
			this.AcceptButton = this._btnPurchase;
			this.CancelButton = this._btnContinue;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(514, 96);
			this.ControlBox = false;
			this.Controls.Add(this._btnContinue);
			this.Controls.Add(this._btnPurchase);
			this.Controls.Add(this._lblMessage);
			this.FormBorderEffect = DevExpress.XtraEditors.FormBorderEffect.Glow;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NagView";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Velocity Trial";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
