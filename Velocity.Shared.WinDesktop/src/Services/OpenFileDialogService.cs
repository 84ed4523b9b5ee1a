using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Velocity.Shared.Services;

namespace Velocity.Shared.WinDesktop.Services
{
	public class OpenFileDialogService : IOpenFileDialogService
	{
		readonly IWin32Window _mainWindow;

		public OpenFileDialogService(IWin32Window mainWindow)
		{
			_mainWindow = mainWindow;
		}

		/// <summary>
		/// Returns an empty sequence if the user cancels; FileNames holds more than one path only
		/// when multi-select is enabled.
		/// </summary>
		public IEnumerable<string> GetFilePathsToOpen(OpenFileDialogInputArgs args)
		{
			using (var dialog = new OpenFileDialog
			{
				Filter = FileDialogFileType.GetFilterForTypes(args.Types),
				FilterIndex = 1
			})
			{
				if (dialog.ShowDialog(_mainWindow) == DialogResult.OK)
					return dialog.FileNames;
			}

			return Enumerable.Empty<string>();
		}
	}
}
