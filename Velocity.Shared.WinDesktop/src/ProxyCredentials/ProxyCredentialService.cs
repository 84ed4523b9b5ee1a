/*
 * Supplies proxy credentials per target from an in-memory cache, then from the Windows credential
 * store, and otherwise by asking the user in a credential dialog. GetFromUser only builds a
 * result; ConfirmResult is what caches it and, when the save box stays ticked, writes it to the
 * store with enterprise persistence. Cancelling, or any prompt within one second of the last
 * cancel, returns one shared cancelled result.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Windows.Forms;
using Ookii.Dialogs;
using Simple.CredentialManager;
using Velocity.Shared.ProxyCredentials;

namespace Velocity.Shared.WinDesktop.ProxyCredentials
{
	public class ProxyCredentialService : IProxyCredentialService
	{
		private readonly Dictionary<string, NetworkCredential> _credentialsByTarget = new Dictionary<string, NetworkCredential>();
		/// <summary>
		/// MinValue means no cancel yet, so the first prompt is never suppressed.
		/// </summary>
		private DateTime _lastCancel = DateTime.MinValue;

		public NetworkCredential Load(string target)
		{
			NetworkCredential networkCredential;
			if(_credentialsByTarget.TryGetValue(target, out networkCredential))
				return networkCredential;

			var cm = new Credential
			{
				Target = target,
				Type = CredentialType.Generic,
				PersistenceType = PersistenceType.Enterprise
			};

			// A target missing from the store yields null; store hits are not added to the cache.
			if(!cm.Load())
				return null;

			return new NetworkCredential(cm.Username, cm.SecurePassword);
		}

		public CredentialResult GetFromUser(string target, string realm)
		{
			string content = "The server " + target + " is asking for your user name and password.  " +
							(!string.IsNullOrWhiteSpace(realm) ? "The server reports that it is from " + realm + "." : "");

			var dialog = new CredentialDialog
			{
				Content = content,
				MainInstruction = "Proxy authentication required in Velocity",
				WindowTitle = "Proxy Credentials",
				ShowSaveCheckBox = true,
				ShowUIForSavedCredentials = true,
				IsSaveChecked = true,
				Target = target
			};

			// While a cancel is recent the dialog is not shown at all, so a burst of proxy
			// challenges gives one prompt; a skipped prompt also restarts the one-second window.
			if(HasRecentCancel() || dialog.ShowDialog() != DialogResult.OK)
			{
				_lastCancel = DateTime.UtcNow;
				return CancelledResult;
			}

			return new CredentialResult
			{
				Credential = new NetworkCredential
				{
					UserName = dialog.UserName,
					SecurePassword = MakeSecureString(dialog.Password)
				},
				Cancelled = false,
				ShouldSave = dialog.IsSaveChecked,
				Target = target
			};
		}

		private bool HasRecentCancel()
		{
			// E.g. a cancel at t=5.2 s suppresses prompts until t=6.2 s.
			return _lastCancel.AddSeconds(1) > DateTime.UtcNow;
		}

		private static readonly CredentialResult CancelledResult = new CredentialResult { Cancelled = true };

		private static SecureString MakeSecureString(string value)
		{
			var ss = new SecureString();
			foreach(var c in value)
				ss.AppendChar(c);

			return ss;
		}

		public void ConfirmResult(CredentialResult credentialResult)
		{
			if(credentialResult.Cancelled)
				return;

			// Cached even when not saved, so later Load calls this session reuse it without the
			// store.
			_credentialsByTarget[credentialResult.Target] = credentialResult.Credential;

			if(!credentialResult.ShouldSave)
				return;

			var cm = new Credential
			{
				Username = credentialResult.Credential.UserName,
				SecurePassword = credentialResult.Credential.SecurePassword,
				Target = credentialResult.Target,
				Type = CredentialType.Generic,
				PersistenceType = PersistenceType.Enterprise
			};

			cm.Save();
		}
	}
}
