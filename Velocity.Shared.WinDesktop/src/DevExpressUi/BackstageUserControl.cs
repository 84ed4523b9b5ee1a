/*
 * A user control that blends into a backstage view. It reports its background color from a
 * BackstageViewClientControl parent, and when its grandparent is a BackstageViewControl it paints
 * that view's backstage image after normal painting.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Drawing;

namespace Velocity.Shared.WinDesktop.DevExpressUi {
    public partial class BackstageUserControl : UserControl {

        public BackstageUserControl() {
            InitializeComponent();
        }

        /// <summary>
        /// The setter stores the value, but the getter never returns it: only the parent's color or
        /// Transparent is reported.
        /// </summary>
        public override Color BackColor {
            get { return GetBackgroundColor(); }
            set { base.BackColor = value; }
        }

        Color GetBackgroundColor() {
            var bcc = Parent as BackstageViewClientControl;
            if (bcc != null) {
                return bcc.GetBackgroundColor();
            }
            return Color.Transparent;
        }

        public BackstageViewControl BackstageView {
            get {
                if (Parent != null) {
                    return Parent.Parent as BackstageViewControl;
                }
                return null;
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            if (BackstageView != null) {
                BackstageViewPainter.DrawBackstageViewImage(e, this, BackstageView);
            }
        }
    }
}
