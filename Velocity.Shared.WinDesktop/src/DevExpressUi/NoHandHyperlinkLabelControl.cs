/*
 * Hyperlink label whose cursor update only resets the cursor, whatever the mouse is over.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Velocity.Shared.WinDesktop.DevExpressUi
{
	public class NoHandHyperlinkLabelControl : HyperlinkLabelControl
	{
		protected override void UpdateHyperlinkCursor(MouseEventArgs e)
		{
			ResetCursor();
		}
	}
}
