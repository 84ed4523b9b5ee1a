/*
 * Checks whether a docset family has a newer version than the caller holds. The constructor starts
 * loading the available families once, and each status query awaits that load before it looks up
 * the family and asks the provider for its latest version.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velocity.Shared.Models;
using Velocity.Shared.Services;

namespace Velocity.Shared.Dash
{
	public class DashUserContribUpdateScope : IProviderUpdateScope, IDisposable
	{
		CancellationTokenSource _cts = new CancellationTokenSource();
		private readonly IDocsetProvider _docsetProvider;
		AvailableDocsetFamily[] _docsetFamilies;
		readonly Task _initializeTask;

		public DashUserContribUpdateScope(IDocsetProvider docsetProvider)
		{
			_docsetProvider = docsetProvider;
			_initializeTask = InitializeAsync();
		}

		async Task InitializeAsync()
		{
			_docsetFamilies = await _docsetProvider.GetAvailableDocsetFamilies(_cts.Token);
		}

		public Task Initialized => _initializeTask;

		public async Task<UpdateStatusResult> GetUpdateStatus(string id, string legacyVersion, CancellationToken ct)
		{
			await _initializeTask;
			// The linked source cancels the version lookup when either the caller's token fires or
			// this scope is disposed.
			using (var cts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token, ct))
			{
				// An unknown id yields null and is reported as no update; more than one family
				// with the same id makes SingleOrDefault throw.
				var df = _docsetFamilies.SingleOrDefault(e => e.Identifier == id);
				if (df == null)
					return UpdateStatusResult.NoUpdate;
				var ad = await _docsetProvider.GetLatestVersion(df, cts.Token);
				// Only an exact string match with the legacy version counts as current, so any
				// difference, older or newer, yields an update result.
				return (legacyVersion == ad.GetLegacyVersion()) ? UpdateStatusResult.NoUpdate : new UpdateStatusResult(df, ad);
			}
		}

		public void Dispose()
		{
			_cts?.Cancel();
			_cts = null;
		}
	}
}
