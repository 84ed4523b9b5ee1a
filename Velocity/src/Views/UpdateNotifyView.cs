/*
 * Update prompt: the Yes and No buttons set the matching DialogResult, while the release-notes
 * button asks the view model to show the notes and leaves the form open.
 */
using System;
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Windows.Forms;
using Velocity.Shared.ViewModels;

namespace Velocity.Views
{
	public class UpdateNotifyView : XtraForm
	{
		private readonly UpdateNotifyViewModel _vm;
		private IContainer components;
		private LabelControl _lblMessage;
		private SimpleButton _btnOk;
		private SimpleButton _btnNo;
		private SimpleButton _btnReleaseNotes;

		public UpdateNotifyView(UpdateNotifyViewModel vm)
		{
			_vm = vm;
			InitializeComponent();

			// Fills the designer's label template, where {0} becomes the available version and {1}
			// the current one.
			_lblMessage.Text = string.Format(_lblMessage.Text, vm.AvailableVersion, vm.CurrentVersion);
		}

		private void BtnReleaseNotesClick(object sender, EventArgs e)
		{
			_vm.ReleaseNotes();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this._lblMessage = new DevExpress.XtraEditors.LabelControl();
			this._btnOk = new DevExpress.XtraEditors.SimpleButton();
			this._btnNo = new DevExpress.XtraEditors.SimpleButton();
			this._btnReleaseNotes = new DevExpress.XtraEditors.SimpleButton();
			this.SuspendLayout();
			// 
			// _lblMessage
			// 
			this._lblMessage.Location = new System.Drawing.Point(12, 12);
			this._lblMessage.Name = "_lblMessage";
			this._lblMessage.Size = new System.Drawing.Size(476, 26);
			this._lblMessage.TabIndex = 0;
			this._lblMessage.Text = "Velocity {0} is now available; you currently have {1}.  Would you like to download" +
	" the update now?\r\nYou can continue using Velocity while the update is downloaded" +
	".";
			// 
			// _btnOk
			// 
			this._btnOk.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this._btnOk.Location = new System.Drawing.Point(346, 61);
			this._btnOk.Name = "_btnOk";
			this._btnOk.Size = new System.Drawing.Size(75, 23);
			this._btnOk.TabIndex = 1;
			this._btnOk.Text = "&Yes";
			// 
			// _btnNo
			// 
			this._btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this._btnNo.Location = new System.Drawing.Point(427, 61);
			this._btnNo.Name = "_btnNo";
			this._btnNo.Size = new System.Drawing.Size(75, 23);
			this._btnNo.TabIndex = 2;
			this._btnNo.Text = "&No";
			// 
			// _btnReleaseNotes
			// 
			this._btnReleaseNotes.Location = new System.Drawing.Point(12, 61);
			this._btnReleaseNotes.Name = "_btnReleaseNotes";
			this._btnReleaseNotes.Size = new System.Drawing.Size(129, 23);
			this._btnReleaseNotes.TabIndex = 3;
			this._btnReleaseNotes.Text = "&Open Release Notes";
			this._btnReleaseNotes.Click += new System.EventHandler(this.BtnReleaseNotesClick);
			// 
			// UpdateNotifyView
			// 
			this.AcceptButton = this._btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(514, 96);
			this.ControlBox = false;
			this.Controls.Add(this._btnReleaseNotes);
			this.Controls.Add(this._btnNo);
			this.Controls.Add(this._btnOk);
			this.Controls.Add(this._lblMessage);
			this.FormBorderEffect = DevExpress.XtraEditors.FormBorderEffect.Glow;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateNotifyView";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Velocity";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
