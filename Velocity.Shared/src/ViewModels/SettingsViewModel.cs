/*
 * Exposes the docset auto-update setting and a manual check-now command. The AutoUpdateDocsets
 * setter writes each change to both the settings service and the update service, and the
 * constructor loads the stored value through that setter. The check-now command stays disabled
 * until Initialize has awaited the update service, and is disabled again while a manual check
 * runs.
 */
using Velocity.Shared.Framework;
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Serilog;
using Nito.AsyncEx;
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Velocity.Shared.ViewModels
{
    public class SettingsViewModel : NotifyPropertyChangedBase, IViewModel
    {
        private readonly ISettingsService _settingsService;
        private readonly IDocsetUpdateService _updateService;

        private bool _checkAndUpdateNowEnabled;
        private bool _autoUpdateDocsets;

        public SettingsViewModel(ISettingsService settingsService, IDocsetUpdateService updateService)
        {
            _settingsService = settingsService;
            _updateService = updateService;
            var settings = settingsService.Settings;
            // Going through the property rather than the field pushes the stored value back into
            // the settings service and the update service at construction.
            AutoUpdateDocsets = settings.AutoUpdateDocsets;

            CheckAndUpdateNowEnabled = false;
        }

        async public void Initialize()
        {
            await _updateService.CheckForUpdatesWaitAsync();
            // Enabled only after CheckForUpdatesWaitAsync completes, so a manual check cannot be
            // started before then.
            CheckAndUpdateNowEnabled = true;
        }

        public bool AutoUpdateDocsets
        {
            get { return _autoUpdateDocsets; }
            set
            {
                SetProperty(ref _autoUpdateDocsets, "AutoUpdateDocsets", value);
                _settingsService.UpdateSettings(s => s.AutoUpdateDocsets = value);
                _updateService.AutoUpdate = value;
            }
        }

        public bool CheckAndUpdateNowEnabled
        {
            get { return _checkAndUpdateNowEnabled; }
            set { SetProperty(ref _checkAndUpdateNowEnabled, "CheckAndUpdateNowEnabled", value); }
        }

        async public void CheckAndUpdateNow()
        {
            using (AppLog.ActionScope("Settings", "UpdateAll", null))
            {
                // Disabled for the duration to prevent overlapping manual checks; cancellation is
                // swallowed and other failures are logged, so the button is re-enabled either way.
                CheckAndUpdateNowEnabled = false;
                try
                {
                    await _updateService.CheckForUpdatesAsync(true, CancellationToken.None);
                }
                catch (OperationCanceledException) { }
                catch (Exception e) { Log.Error(e, "Settings: the docset update check failed"); }
                CheckAndUpdateNowEnabled = true;
            }
        }
    }
}
