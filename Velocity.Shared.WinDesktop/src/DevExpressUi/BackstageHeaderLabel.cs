/*
 * Bold header variant of the backstage label, sized horizontally to its text at a fixed 32-pixel
 * height, with an unshadowed line drawn beneath it.
 */
using System.Drawing;

namespace Velocity.Shared.WinDesktop.DevExpressUi
{
    public class BackstageHeaderLabel : BackstageLabel
    {
        public BackstageHeaderLabel()
        {
            Appearance.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 204);
            AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
            LineVisible = true;
            ShowLineShadow = false;
            Height = 32;
        }
    }
}
