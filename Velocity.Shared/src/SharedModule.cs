using System.Net.Http;
using Autofac;
using Velocity.Shared.Dash;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared
{
    /// <summary>
    /// Registers the shared services and view models; the platform module adds folders, views,
    /// search engine and the user-interaction services they use.
    /// </summary>
    public class SharedModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // One main view model serves the window, the status bar, the backstage and the browser.
            builder.RegisterType<MainViewModel>().AsSelf().As<IMainViewModel>().As<IStatusViewModel>()
                .As<IBackstageViewModel>().As<IBrowserNavViewModel>().SingleInstance();

            builder.RegisterType<DocsetsManager>().As<IDocsetsManager>().SingleInstance();
            builder.RegisterType<DocsetLibraryAccess>().As<IDocsetLibraryAccess>().SingleInstance();
            builder.RegisterType<DocsetFactory>().As<IDocsetFactory>().SingleInstance();
            builder.RegisterType<SettingsService>().As<ISettingsService>().As<ISettingsSource>().As<IStartable>().SingleInstance();
            builder.RegisterType<DocsetUpdateService>().As<IDocsetUpdateService>().As<IStartable>().SingleInstance();
            builder.RegisterType<SearchIndexDocsetWatcher>().As<IStartable>().SingleInstance();
            builder.RegisterType<BackgroundActivityTracker>().As<IBackgroundActivityTracker>().SingleInstance();
            builder.RegisterType<SQLiteResourceFileStrategy>().As<IResourceFileStrategy>().SingleInstance();
            builder.RegisterType<HttpClientFactory>().As<IHttpClientFactory>().SingleInstance();
            builder.RegisterType<DownloadService>().As<IDownloadService>().SingleInstance();
            // The parameterless constructors allow four installs and four downloads at once.
            builder.RegisterType<InstallThrottle>().As<IInstallThrottle>().SingleInstance();
            builder.RegisterType<DownloadThrottle>().As<IDownloadThrottle>().SingleInstance();
            builder.RegisterType<DocsetInstaller>().As<IDocsetInstaller>().SingleInstance();
            builder.RegisterType<DocsetInstaller2>().As<IDocsetInstaller2>().SingleInstance();
            builder.RegisterType<DocsetUpdater>().As<IDocsetUpdater>().SingleInstance();
            builder.RegisterType<DocsetInstallStatePersistor>().As<IDocsetInstallStatePersistor>().SingleInstance();
            builder.RegisterType<DocsetUpdateStatePersistor>().As<IDocsetUpdateStatePersistor>().SingleInstance();
            builder.RegisterType<StartPageFinder>().As<IStartPageFinder>().SingleInstance();
            builder.RegisterType<DocsetIconFinder>().As<IDocsetIconFinder>().SingleInstance();

            // Docset sources. Only providers with update scopes are keyed by their identifier:
            // the update service asks the keyed provider of every installed docset's source, and
            // Dash docsets are updated by the legacy AddDashDocsetsStaticViewModel instead.
            builder.Register(c => c.Resolve<IHttpClientFactory>().Create()).As<HttpClient>().SingleInstance();
            builder.RegisterType<KapeliHostService>().AsSelf().SingleInstance();
            builder.RegisterType<DashFeedService>().As<IFeedService>().AsSelf().SingleInstance();
            builder.RegisterType<DashDocsetProvider>().AsSelf().SingleInstance();
            builder.RegisterType<DashUserContribDocsetProvider>().Keyed<IDocsetProvider>("DashUserContrib").AsSelf().SingleInstance();

            // Shared by the Dash page and the update service, as is the list of running imports.
            builder.RegisterType<AddDashDocsetsStaticViewModel>().AsSelf().SingleInstance();
            builder.RegisterType<InstallingDocsetsViewModel>().AsSelf().SingleInstance();

            // The content pages of Add / Download, keyed by their gallery item's ImageId.
            builder.RegisterType<AddDashDocsetsViewModel>().Keyed<IAddContentViewModel>("Dash").AsSelf();
            builder.RegisterType<AddUserContribDocsetsViewModel>().Keyed<IAddContentViewModel>("UserContrib").AsSelf();
            builder.RegisterType<AddXCodeDocsetsViewModel>().Keyed<IAddContentViewModel>("XCode").AsSelf();
            builder.RegisterType<AddManualDocsetsViewModel>().AsSelf();

            builder.RegisterType<AddContentViewModel>().AsSelf();
            builder.RegisterType<ManageDocsetsViewModel>().AsSelf();
            // Built once at start-up too: its constructor hands the stored auto-update setting to
            // the update service.
            builder.RegisterType<SettingsViewModel>().AsSelf().AutoActivate();
            builder.RegisterType<AboutViewModel>().AsSelf();
            builder.RegisterType<NagViewModel>().AsSelf();
            builder.RegisterType<UpdateNotifyViewModel>().AsSelf();
        }
    }
}
