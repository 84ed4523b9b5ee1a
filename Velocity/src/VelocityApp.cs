using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Windows.Forms;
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
            // The UI thread's context that UiThread.Initialize captures; Mono's application base does not install it,
            // and new controls must not replace it.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());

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

        /// <summary>
        /// The WinForms context, whose posted callbacks hand what they throw to Application.OnThreadException (the
        /// crash report), as on Windows; Mono's drops it.
        /// </summary>
        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            private readonly WindowsFormsSynchronizationContext _context = new WindowsFormsSynchronizationContext();

            public override void Post(SendOrPostCallback d, object state) => _context.Post(s =>
            {
                try { d(s); }
                catch (Exception e) { Application.OnThreadException(e); }
            }, state);

            public override void Send(SendOrPostCallback d, object state) => _context.Send(d, state);

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
