using System;
using System.IO;
using Autofac;
using Velocity.Shared.ProxyCredentials;
using Velocity.Shared.Services;
using Velocity.Shared.WinDesktop.ProxyCredentials;
using Velocity.Shared.WinDesktop.Services;

namespace Velocity.Shared.WinDesktop
{
    public class WinDesktopModule : Module
    {
		public static string LocalVelocityPath;

		/// <summary>
		/// Per-user local app data, so each Windows account gets its own docsets and index.
		/// </summary>
		static WinDesktopModule() {
			LocalVelocityPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					"Brinedex Software LLC", "Velocity");
		}

	    protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ViewManager>().As<IViewManager>().SingleInstance();
            // Registered as IStartable too, so Autofac constructs and starts it when the container
            // is built.
            builder.RegisterType<StartupLogoCache>().As<IStartupLogoCache>().As<IStartable>().SingleInstance();
            builder.RegisterType<ApplicationLifetime>().As<IApplicationLifetime>().SingleInstance();
            builder.RegisterInstance(PCLStorage.FileSystem.Current).As<PCLStorage.IFileSystem>();
            builder.RegisterType<ExtractService>().As<IExtractService>().SingleInstance();
            builder.RegisterType<OpenFileDialogService>().As<IOpenFileDialogService>().SingleInstance();
			// The folder service is built eagerly here, so folder creation begins while the
			// container is still being configured.
			builder.RegisterInstance(CreateFolderService());
            builder.RegisterType<MessageBoxService>().As<IMessageBoxService>().SingleInstance();
            builder.RegisterType<WinFormImageSource>().As<IWinFormImageSource>().SingleInstance();
            // Platform.PListProvider must be set by WinDesktopPlatform.Initialize before this
            // module loads, or a null instance is registered.
            builder.RegisterInstance(Platform.PListProvider);

            // Property injection with circular dependencies allowed lets the search engine and the
            // services it uses refer to each other.
            builder.RegisterType<LuceneSearchEngine>().As<ISearchEngine>().SingleInstance().
                PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);

            builder.RegisterType<SoftwareUpdateService>().As<IStartable>().SingleInstance();
            builder.RegisterType<SoftwareUpdateInteractionService>().As<IUpdateInteractionService>().SingleInstance();
            builder.RegisterType<ExternalWebsiteLauncher>().As<IExternalWebsiteLauncher>().SingleInstance();
            // Both a startup task and the license source, sharing one instance.
            builder.RegisterType<LicenseLoader>().As<IStartable>().As<ILicenseSource>().SingleInstance();
            builder.RegisterType<AddDocsetInteractionService>().As<IAddDocsetInteractionService>().SingleInstance();
            builder.RegisterType<DocsetInstallerInteractions>().As<IDocsetInstallerInteractions>().SingleInstance();
            builder.RegisterType<ProxyCredentialService>().As<IProxyCredentialService>().SingleInstance();
        }

		private static IFolderService CreateFolderService() {
			var fs = new FolderService();
			fs.AddFolder(FolderId.Docsets, Path.Combine(LocalVelocityPath, "Docsets"));
			fs.AddFolder(FolderId.Resources, Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Resources"));
			fs.AddFolder(FolderId.Local, LocalVelocityPath);

			// Not awaited; GetFolder waits on the stored task, so callers block until the
			// directories exist.
			fs.CreateFoldersAsync();
			return fs;
		}
    }
}
