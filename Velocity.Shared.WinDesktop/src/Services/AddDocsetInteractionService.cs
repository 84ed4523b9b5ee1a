using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Velocity.Shared.Framework;
using Velocity.Shared.Services;

namespace Velocity.Shared.WinDesktop.Services {
	public class AddDocsetInteractionService : IAddDocsetInteractionService {
		/// <summary>
		/// Only the last inner exception of an aggregate is shown to the user.
		/// </summary>
		public bool OnGetDocsetGetFamiliesException(string providerTitle, Exception e) {
			var aggregateException = e as AggregateException;
			if (aggregateException != null)
				e = aggregateException.InnerExceptions.Last();

			// The dialog runs on the UI thread; true means the caller should retry.
			return UiThread.Run(() => AskUserToRetryGetDocsetFamilies(providerTitle, e));
		}

		public bool OnGetFeedInfoException(string docsetTitle, Exception e) {
			// A cancellation is treated as "don't retry" without asking the user.
			if (e is OperationCanceledException)
				return false;

			return UiThread.Run(() => AskUserToRetryGetFeedInfo(docsetTitle, e));
		}

		public bool OnDownloadException(string docsetTitle, Exception e) {
			return UiThread.Run(() => AskUserToRetryDownload(docsetTitle, e));
		}

		private static bool AskUserToRetryGetDocsetFamilies(string providerTitle, Exception e) {
			return XtraMessageBox.Show(
				$"Velocity was unable get a list of {providerTitle} docsets because of an error.\n" + 
				"This may indicate a problem with your network connection or the server.\n" + 
				$"The error was \"{ExceptionHelper.GetUserMessage(e)}\"",
				"Velocity",
				MessageBoxButtons.RetryCancel
			) == DialogResult.Retry;
		}

		private static bool AskUserToRetryGetFeedInfo(string docsetTitle, Exception e) {
			return XtraMessageBox.Show(
				$"Velocity was unable get feed information for the {docsetTitle} docset because of an error.\n" +
				"This may indicate a problem with your network connection or the server.\n" +
				$"The error was \"{ExceptionHelper.GetUserMessage(e)}\"",
				"Velocity",
				MessageBoxButtons.RetryCancel
			) == DialogResult.Retry;
		}

		private static bool AskUserToRetryDownload(string docsetTitle, Exception e) {
			return XtraMessageBox.Show(
				$"Velocity was unable to download the {docsetTitle} docset because of an error.\n" +
				"This may indicate a problem with your network connection or the server.\n" +
				$"The error was \"{ExceptionHelper.GetUserMessage(e)}\"",
				"Velocity",
				MessageBoxButtons.RetryCancel
			) == DialogResult.Retry;
		}
	}
}
