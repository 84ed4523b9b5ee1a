namespace Velocity.Shared.WinDesktop.DevExpressUi {
    partial class TitleWithBylineControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.lblAuthorLink = new Velocity.Shared.WinDesktop.DevExpressUi.NoHandHyperlinkLabelControl();
            this.lblBy = new DevExpress.XtraEditors.LabelControl();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lblTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(58, 32);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Title";
            // 
            // lblAuthorLink
            // 
            this.lblAuthorLink.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblAuthorLink.Appearance.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblAuthorLink.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lblAuthorLink.Appearance.VisitedColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblAuthorLink.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lblAuthorLink.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblAuthorLink.Location = new System.Drawing.Point(106, 0);
            this.lblAuthorLink.Margin = new System.Windows.Forms.Padding(0);
            this.lblAuthorLink.Name = "lblAuthorLink";
            this.lblAuthorLink.Size = new System.Drawing.Size(212, 32);
            this.lblAuthorLink.TabIndex = 1;
            this.lblAuthorLink.Text = "Author";
            // 
            // lblBy
            // 
            this.lblBy.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblBy.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lblBy.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lblBy.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblBy.Location = new System.Drawing.Point(58, 0);
            this.lblBy.Name = "lblBy";
            this.lblBy.Padding = new System.Windows.Forms.Padding(16, 0, 0, 0);
            this.lblBy.Size = new System.Drawing.Size(48, 32);
            this.lblBy.TabIndex = 2;
            this.lblBy.Text = "by";
            // 
            // TitleWithBylineControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblAuthorLink);
            this.Controls.Add(this.lblBy);
            this.Controls.Add(this.lblTitle);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "TitleWithBylineControl";
            this.Size = new System.Drawing.Size(660, 32);
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblTitle;
        private DevExpress.XtraEditors.LabelControl lblBy;
        private NoHandHyperlinkLabelControl lblAuthorLink;
    }
}
