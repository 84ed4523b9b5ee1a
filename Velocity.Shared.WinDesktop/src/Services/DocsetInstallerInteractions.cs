using System.Windows.Forms;
using DevExpress.XtraEditors;
using Velocity.Shared.Framework;
using Velocity.Shared.Services;

namespace Velocity.Shared.WinDesktop.Services
{
	public class DocsetInstallerInteractions : IDocsetInstallerInteractions
	{
		/// <summary>
		/// Both prompts return true only when the user chooses OK, meaning the existing content may
		/// be deleted.
		/// </summary>
		public bool OnRootFolderExistingDocset(string docsetTitle) {
			return UiThread.Run(() => AskUserAboutExistingDocset(docsetTitle));
		}

		public bool OnRootFolderNotEmpty(string docsetTitle, string rootFolder) {
			return UiThread.Run(() => AskUserAboutNonEmptyFolder(docsetTitle, rootFolder));
		}

		private static bool AskUserAboutExistingDocset(string docsetTitle) {
			return XtraMessageBox.Show(
				$"The docset {docsetTitle} is already installed.\nWould you like to delete the existing docset and continue?",
				"Velocity", MessageBoxButtons.OKCancel) == DialogResult.OK;
		}

		private static bool AskUserAboutNonEmptyFolder(string docsetTitle, string rootFolder) {
			return XtraMessageBox.Show(
				$"The target folder to install {docsetTitle} was not empty. The folder is:\n{rootFolder}\nWould you like to delete the existing folder and continue?",
				"Velocity", MessageBoxButtons.OKCancel) == DialogResult.OK;
		}
	}
}
