/*
 * Entry point for every CEF process of the app. It loads the native runtime, builds settings and
 * passes the command line to CefRuntime.ExecuteProcess with a VelocityCefApp, so child processes
 * get its render handler. Only the browser process goes on to CefRuntime.Initialize.
 */
using System;
using System.IO;
using System.Reflection;
using Xilium.CefGlue;

namespace Velocity.CefProcess
{
    class Program
    {
        static int Main(string[] args)
        {
            CefRuntime.EnableHighDpiSupport();

            CefRuntime.Load();

            var settings = new CefSettings()
            {
                MultiThreadedMessageLoop = CefRuntime.Platform == CefRuntimePlatform.Windows,
                LogSeverity = CefLogSeverity.Disable,
                LogFile = "cef.log",
                SingleProcess = false,
                ResourcesDirPath = Path.GetDirectoryName(new Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath),
                RemoteDebuggingPort = 20480
            };

            var mainArgs = new CefMainArgs(args);
            var app = new VelocityCefApp();

            // CEF returns -1 here for the browser process; any other value is the exit code of a
            // child process that has finished running.
            var exitCode = CefRuntime.ExecuteProcess(mainArgs, app, IntPtr.Zero);
            if (exitCode != -1)
            {
                return exitCode;
            }

            CefRuntime.Initialize(mainArgs, settings, app, IntPtr.Zero);

            return 0;
        }

    }
}
