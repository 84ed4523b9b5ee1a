using System;
using DevExpress.XtraEditors;
using Velocity.Shared.Framework;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.WinDesktop.Services
{
	public class SoftwareUpdateInteractionService : IUpdateInteractionService
	{
		readonly IViewManager _viewManager;
		readonly IApplicationLifetime _appLifetime;
		readonly Func<UpdateInformation, UpdateNotifyViewModel> _updateNotifyVmFactory;

		public SoftwareUpdateInteractionService(IViewManager viewManager, IApplicationLifetime appLifetime, Func<UpdateInformation, UpdateNotifyViewModel> updateNotifyVmFactory)
		{
			_viewManager = viewManager;
			_appLifetime = appLifetime;
			_updateNotifyVmFactory = updateNotifyVmFactory;
		}

		/// <summary>
		/// Returns true to retry the check; a cancellation never prompts the user.
		/// </summary>
		public bool OnCheckException(Exception e)
		{
			if (e is OperationCanceledException)
				return false;

			// Dialogs must run on the UI thread because the updater calls back from a background
			// thread.
			return UiThread.Run(() => AskUserToRetryCheck(e));
		}

		public bool OnDownloadException(Exception e)
		{
			if (e is OperationCanceledException)
				return false;

			return UiThread.Run(() => AskUserToRetryDownload(e));
		}

		public UpdateResponseType OnDownloadNeeded(UpdateInformation updateInfo)
		{
			// No prompts while the application is exiting.
			if (_appLifetime.IsExitPending)
				return UpdateResponseType.Cancel;

			return UiThread.Run(() => AskUserToDownload(updateInfo));
		}

		public UpdateResponseType OnInstallNeeded(UpdateInformation updateInfo)
		{
			if (_appLifetime.IsExitPending)
				return UpdateResponseType.Cancel;

			return UiThread.Run(() => AskUserToInstall(updateInfo));
		}

		static bool AskUserToRetryCheck(Exception e)
		{
			var result = XtraMessageBox.Show(string.Format("Velocity was unable to check for updates because of an error.\nThe error was \"{0}\"", e.GetUserMessage()), "Velocity", System.Windows.Forms.MessageBoxButtons.RetryCancel);
			return result == System.Windows.Forms.DialogResult.Retry;
		}

		static bool AskUserToRetryDownload(Exception e)
		{
			var result = XtraMessageBox.Show(string.Format("Velocity was unable to download the update because of an error.\nThe error was \"{0}\"", e.GetUserMessage()), "Velocity", System.Windows.Forms.MessageBoxButtons.RetryCancel);
			return result == System.Windows.Forms.DialogResult.Retry;
		}

		UpdateResponseType AskUserToDownload(UpdateInformation updateInfo)
		{
			var result = _viewManager.ShowModalView<UpdateNotifyViewModel>(() => _updateNotifyVmFactory(updateInfo));
			// Any result other than Yes, including closing the dialog, counts as a decline.
			return result == (int)System.Windows.Forms.DialogResult.Yes ? UpdateResponseType.Accept : UpdateResponseType.Decline;
		}

		static UpdateResponseType AskUserToInstall(UpdateInformation updateInfo)
		{
			var result = XtraMessageBox.Show(string.Format("Velocity {0} has been downloaded.  Would you like to install the update now? (Velocity will restart)", updateInfo.AvailableVersion), "Velocity", System.Windows.Forms.MessageBoxButtons.YesNo);

			return result == System.Windows.Forms.DialogResult.Yes
				? UpdateResponseType.Accept
				: UpdateResponseType.Decline;
		}
	}
}
