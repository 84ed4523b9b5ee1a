/*
 * A row of labels used as an in-place control for a DevExpress any-control editor. EditValue
 * carries a semicolon-separated string of title, link target and link text, which is split across
 * the labels. Clicking the author link passes the stored link target to the constructor's
 * callback. Bottom padding is recalculated after title or size changes so the text stays
 * vertically centered.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.CustomEditor;
using Graphics = System.Drawing.Graphics;

namespace Velocity.Shared.WinDesktop.DevExpressUi {
    public partial class TitleWithBylineControl : UserControl, IAnyControlEdit, ICloneable {
        private readonly Action<string> _onLink;
        private int _textHeight;
        private string _linkUrl;

        public TitleWithBylineControl(Action<string> onLink, System.Drawing.Font font) {
            _onLink = onLink;
            InitializeComponent();
            lblTitle.Appearance.Font = font;
       
            lblAuthorLink.HyperlinkClick +=
                (s, e) =>{
                    onLink(_linkUrl);
                };
            _textHeight = font.Height;
        }

        /// <summary>
        /// The clone shares the callback and title font but starts without a value.
        /// </summary>
        public object Clone() {
           return new TitleWithBylineControl(_onLink, lblTitle.Appearance.Font);
        }

        public System.Drawing.Size CalcSize(Graphics g) {
            return Size;
        }

        public void Draw(GraphicsCache cache, AnyControlEditViewInfo viewInfo) {
        }

        /// <summary>
        /// Example: a Height of 32 and a text height of 20 give a bottom padding of 6. When Height
        /// does not exceed the text height, the previous padding stays.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            if (Height > _textHeight)
            {
                Padding = new Padding(0, 0, 0, (Height - _textHeight) / 2);
            }

            base.OnSizeChanged(e);
        }

        public void SetupAsDrawControl() {
        }

        public void SetupAsEditControl() {
        }

        public string GetDisplayText(object editValue) {
            return RepositoryItemAnyControl.GetBasicDisplayText(editValue);
        }

        public bool IsNeededKey(KeyEventArgs e) {
            return false;
        }

        public bool AllowClick(System.Drawing.Point point) {
            return true;
        }

        public object EditValue {
            get { return Text; }
            set {
                if (value == null)
                {
                    return;
                }

                // An identical string returns early, so the labels are not re-measured and
                // EditValueChanged does not fire.
                if (Text == (string)value)
                {
                    return;
                }

                Text = (string)value;
                // Fields are read in the order title, link target, link text; any field after the
                // third is ignored.
                var val = ((string) value).Split(';');
                lblTitle.Text = val[0];
                _linkUrl = val[1];
                lblAuthorLink.Text = val[2];

                System.Drawing.Size titleSize;
                using (var g = CreateGraphics()) {
                    // The title label is sized to its measured text width, and the measured height
                    // replaces the font height used for centering.
                    titleSize = DevExpress.Utils.Text.TextUtils.GetStringSize(g, lblTitle.Text, lblTitle.Appearance.Font);
                }
                lblTitle.Width = titleSize.Width;
                _textHeight = titleSize.Height;

                if (Height > titleSize.Height) {
                    Padding = new Padding(0, 0, 0, (Height - _textHeight) / 2);
                }
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool SupportsDraw {
            get { return false; }
        }

        public bool AllowBorder {
            get { return true; }
        }

        public bool AllowBitmapCache {
            get { return true; }
        }

        public event EventHandler EditValueChanged;


    }
}
