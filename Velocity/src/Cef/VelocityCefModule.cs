/*
 * Registers the custom browser control, web client and request handler with Autofac under their
 * CefGlue base types. They are marked externally owned, so the container never disposes them and
 * their owners must.
 */
using System.Windows.Forms;
using Xilium.CefGlue.WindowsForms;
using Xilium.CefGlue;
using Autofac;

namespace Velocity.Cef
{
    public class VelocityCefModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<VelocityCefWebBrowser>().As<CefWebBrowser>().ExternallyOwned();
            builder.RegisterType<VelocityCefWebClient>().As<CefWebClient>().ExternallyOwned();
            builder.RegisterType<VelocityCefRequestHandler>().As<CefRequestHandler>().ExternallyOwned();
        }
    }
}
