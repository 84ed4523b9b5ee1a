/*
 * Checks every key event before the page sees it: the main form's shortcuts get the first chance,
 * then Backspace with or without Shift is swallowed. Returning true keeps the key from the page,
 * and any other key goes to the base handler.
 */
using System;
using System.Windows.Forms;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace Velocity.Cef
{
    public class VelocityCefKeyboardHandler : CefKeyboardHandler
    {
        protected override bool OnPreKeyEvent(CefBrowser browser, CefKeyEvent keyEvent, IntPtr os_event, out bool isKeyboardShortcut)
        {
            // The masked modifier bits are shifted up by 15 into the range Keys uses for modifier
            // flags, with the unmodified character in the low bits, so Shift+Backspace equals
            // Keys.Back | Keys.Shift.
            var keyCode = (Keys) (((uint) keyEvent.Modifiers & 0xE) << 15 | keyEvent.UnmodifiedCharacter);
            if (Program.MainForm.ProcessKeyboardShortcuts(keyCode, browser))
            {
                isKeyboardShortcut = false;
                return true;
            }

            if (keyCode == Keys.Back || keyCode == (Keys.Back | Keys.Shift))
            {
                isKeyboardShortcut = false;
                return true;
            }

            return base.OnPreKeyEvent(browser, keyEvent, os_event, out isKeyboardShortcut);
        }
    }
}
