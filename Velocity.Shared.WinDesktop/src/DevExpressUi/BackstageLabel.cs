/*
 * Label whose text colour is the ControlText system colour, resolved through the label's own skin
 * look-and-feel.
 */
using System.Drawing;
using DevExpress.LookAndFeel;

namespace Velocity.Shared.WinDesktop.DevExpressUi
{
    public class BackstageLabel : DevExpress.XtraEditors.LabelControl
    {
        public BackstageLabel()
        {
            Appearance.ForeColor = LookAndFeelHelper.GetSystemColor(LookAndFeel, SystemColors.ControlText);
        }
    }
}
