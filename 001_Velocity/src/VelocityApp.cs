using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using Microsoft.VisualBasic.ApplicationServices;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop;

namespace Velocity
{
    class VelocityApp : WindowsFormsApplicationBase
    {
        public VelocityApp()
        {
            // A second launch is routed to OnStartupNextInstance in the first process instead of
            // starting again.
            IsSingleInstance = true;
            // The UI thread's context that UiThread.Initialize captures; Mono's application base does not install it.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());

            // HACK: This enables an already running app to show the current
            // window when the user tries to run it a second time.
            var proc = Process.GetCurrentProcess();
            var otherProc = Process.GetProcessesByName(proc.ProcessName).FirstOrDefault(a => a.Id != proc.Id);
            // Grants the other running process permission to bring its window to the foreground.
            if (otherProc != null) Shared.WinDesktop.Native.User32.AllowSetForegroundWindow(otherProc.Id);
        }

        public int ReturnValue { get; private set; }

        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            // Returning false ends the application-base run loop, since MainRun runs the app and
            // supplies the exit code.
            ReturnValue = Program.MainRun(eventArgs.CommandLine.ToArray());
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            Program.MainNextInstance(eventArgs.CommandLine.ToArray());
        }
    }
}
