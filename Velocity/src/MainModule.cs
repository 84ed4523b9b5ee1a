/*
 * Autofac module that registers the resource manager plus the WinForms forms and user controls,
 * each keyed by the view-model type it displays. A view can then be resolved from a view-model's
 * type through a keyed Form or UserControl lookup. Every view is marked externally owned, so the
 * container never disposes it and the caller or WinForms must.
 */
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Velocity.Properties;
using Velocity.Shared.ViewModels;
using Velocity.Views;

namespace Velocity
{
	public class MainModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterInstance(Resources.ResourceManager);

            // Only the main view is single-instance, and it is also exposed as IWin32Window, so
            // one shared window object can act as the owner for dialogs.
            builder.RegisterType<MainView>().Keyed<System.Windows.Forms.Form>(typeof(MainViewModel))
				.As<System.Windows.Forms.IWin32Window>().AsSelf().SingleInstance().ExternallyOwned();

			// The remaining views get a new instance on each resolution.
			builder.RegisterType<AboutView>().Keyed<System.Windows.Forms.Form>(typeof(AboutViewModel))
				.AsSelf().ExternallyOwned();

			builder.RegisterType<NagView>().Keyed<System.Windows.Forms.Form>(typeof(NagViewModel))
				.AsSelf().ExternallyOwned();

			builder.RegisterType<UpdateNotifyView>().Keyed<System.Windows.Forms.Form>(typeof(UpdateNotifyViewModel))
				.AsSelf().ExternallyOwned();

			builder.RegisterType<AddDocsetsControl>().Keyed<System.Windows.Forms.UserControl>(typeof(AddContentViewModel))
				.AsSelf().ExternallyOwned();

			builder.RegisterType<AddDashDocsetsView>().Keyed<System.Windows.Forms.UserControl>(typeof(AddDashDocsetsViewModel))
				.AsSelf().ExternallyOwned();

			builder.RegisterType<AddUserContribDocsetsView>().Keyed<System.Windows.Forms.UserControl>(typeof(AddUserContribDocsetsViewModel))
				.AsSelf().ExternallyOwned();

			builder.RegisterType<AddXCodeDocsetsView>().Keyed<System.Windows.Forms.UserControl>(typeof(AddXCodeDocsetsViewModel))
				.AsSelf().ExternallyOwned();

			builder.RegisterType<AddManualDocsetsView>().Keyed<System.Windows.Forms.UserControl>(typeof(AddManualDocsetsViewModel))
				.AsSelf().ExternallyOwned();

			builder.RegisterType<ManageDocsetsControl>().Keyed<System.Windows.Forms.UserControl>(typeof(ManageDocsetsViewModel))
				.AsSelf().ExternallyOwned();

			builder.RegisterType<SettingsControl>().Keyed<System.Windows.Forms.UserControl>(typeof(SettingsViewModel))
				.AsSelf().ExternallyOwned();

		}
	}
}
