using System.Windows.Forms;
using DevExpress.XtraEditors;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop.Services;

namespace Velocity.Views
{
  public class AboutView : XtraForm
  {
    private readonly AboutViewModel _vm;
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.PictureBox _logoImage;
    private System.Windows.Forms.Label _lblVersion;
    private System.Windows.Forms.Label _lblCopyright;
    private System.Windows.Forms.Label _lblLicensed;
    private System.Windows.Forms.Label _lblLicensee;
    private System.Windows.Forms.Label _lblLicenseType;

    public AboutView(AboutViewModel vm, IWinFormImageSource imageSource
      )
    {
      _vm = vm;
      // Creates the labels and the picture box, so it must run before SetupVm and the logo
      // assignment, which would otherwise write to null fields.
      InitializeComponent();
      SetupVm();
      _logoImage.Image = imageSource.GetImage("AppResource:Velocity", 128);
    }

    private void SetupVm()
    {
      // With no view model the labels keep their designer text, such as "Velocity 0.0.0" and
      // "TRIAL - NO LICENSE".
      if (_vm == null)
      {
        return;
      }

      _lblVersion.Text = _vm.Version;
      _lblCopyright.Text = _vm.CopyrightNotice;
      _lblLicensed.Text = _vm.Licensed;
      _lblLicensee.Text = _vm.Licensee;
      _lblLicenseType.Text = _vm.LicenseType;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this._lblVersion = new System.Windows.Forms.Label();
      this._lblCopyright = new System.Windows.Forms.Label();
      this._lblLicensed = new System.Windows.Forms.Label();
      this._lblLicensee = new System.Windows.Forms.Label();
      this._logoImage = new System.Windows.Forms.PictureBox();
      this._lblLicenseType = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this._logoImage)).BeginInit();
      this.SuspendLayout();
      // 
      // _lblVersion
      // 
      this._lblVersion.AutoSize = true;
      this._lblVersion.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
      this._lblVersion.Location = new System.Drawing.Point(177, 32);
      this._lblVersion.Name = "_lblVersion";
      this._lblVersion.Size = new System.Drawing.Size(103, 20);
      this._lblVersion.TabIndex = 1;
      this._lblVersion.Text = "Velocity 0.0.0";
      // 
      // _lblCopyright
      // 
      this._lblCopyright.AutoSize = true;
      this._lblCopyright.Font = new System.Drawing.Font("Segoe UI", 9F);
      this._lblCopyright.Location = new System.Drawing.Point(178, 52);
      this._lblCopyright.Name = "_lblCopyright";
      this._lblCopyright.Size = new System.Drawing.Size(334, 15);
      this._lblCopyright.TabIndex = 2;
      this._lblCopyright.Text = "Copyright © 2014, Brinedex Software LLC. All Rights Reserved";
      // 
      // _lblLicensed
      // 
      this._lblLicensed.AutoSize = true;
      this._lblLicensed.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
      this._lblLicensed.Location = new System.Drawing.Point(177, 82);
      this._lblLicensed.Name = "_lblLicensed";
      this._lblLicensed.Size = new System.Drawing.Size(140, 19);
      this._lblLicensed.TabIndex = 2;
      this._lblLicensed.Text = "TRIAL - NO LICENSE";
      // 
      // _lblLicensee
      // 
      this._lblLicensee.AutoSize = true;
      this._lblLicensee.Font = new System.Drawing.Font("Segoe UI", 9F);
      this._lblLicensee.Location = new System.Drawing.Point(179, 101);
      this._lblLicensee.Name = "_lblLicensee";
      this._lblLicensee.Size = new System.Drawing.Size(0, 15);
      this._lblLicensee.TabIndex = 2;
      // 
      // _logoImage
      // 
      this._logoImage.Location = new System.Drawing.Point(5, 7);
      this._logoImage.Name = "_logoImage";
      this._logoImage.Size = new System.Drawing.Size(168, 155);
      this._logoImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this._logoImage.TabIndex = 0;
      this._logoImage.TabStop = false;
      // 
      // _lblLicenseType
      // 
      this._lblLicenseType.AutoSize = true;
      this._lblLicenseType.Font = new System.Drawing.Font("Segoe UI", 9F);
      this._lblLicenseType.Location = new System.Drawing.Point(179, 116);
      this._lblLicenseType.Name = "_lblLicenseType";
      this._lblLicenseType.Size = new System.Drawing.Size(0, 15);
      this._lblLicenseType.TabIndex = 3;
      // 
      // AboutView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(543, 169);
      this.Controls.Add(this._lblLicenseType);
      this.Controls.Add(this._lblLicensee);
      this.Controls.Add(this._lblLicensed);
      this.Controls.Add(this._lblCopyright);
      this.Controls.Add(this._lblVersion);
      this.Controls.Add(this._logoImage);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AboutView";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "About Velocity...";
      ((System.ComponentModel.ISupportInitialize)(this._logoImage)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
