/*
 * Configures the process-wide Serilog logger to write to a per-session log file and to trace
 * output, and saves crash reports to disk while keeping one previous report. Setup has to run
 * before logging for events to reach the file. WriteExceptionReport renames the prior report to a
 * saved name before writing the new one.
 */
using System;
using System.IO;
using Serilog;
using Serilog.Events;
using Serilog.Core;
using Velocity.Shared;
using Velocity.Shared.Framework;
using Velocity.Shared.Services;
using Xilium.CefGlue;

namespace Velocity
{
    public static class Logging
    {
        public static void Setup(IFolderService folderService)
        {
            var logpath = Path.Combine(folderService.GetFolder(FolderId.Logs).Path, "log.txt");

            // Clear old log, but throw away errors in case it is locked by other instance or something
            if (File.Exists(logpath)) {
                try { File.Delete(logpath); }
                catch {}
            }

            // A fresh GUID is attached to every event as the SessionId property and logged at
            // startup, so lines from different sessions can be told apart.
            var sessionId = Guid.NewGuid();
            // File output is capped at 104857600 bytes (100 MiB), and CefFrame values are reduced
            // to just Name, Url and IsValid when destructured.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("SessionId", sessionId)
                .WriteTo.File(logpath, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}", fileSizeLimitBytes: 104857600L)
                .WriteTo.Trace()
                .Destructure.ByTransforming<CefFrame>(a => new {a.Name, a.Url, a.IsValid})
                .CreateLogger();

            Log.Information("Session {sessionId} started", sessionId);
        }

        public static void WriteExceptionReport(ExceptionReporter exceptionReporter, Exception exception)
        {
            // Two fixed names in the local app folder, the current report and one saved copy, so
            // anything older is lost.
            var oldPath = Path.Combine(Shared.WinDesktop.WinDesktopModule.LocalVelocityPath, "ExceptionReport_Saved.xml");
            var newPath = Path.Combine(Shared.WinDesktop.WinDesktopModule.LocalVelocityPath, "ExceptionReport.xml");

            // Preserve any old reports, but suppress errors because we don't really care too much
            try {
                // Delete comes first because File.Move throws if the destination exists; if this
                // step fails, rotation is skipped and WriteAllText overwrites the current report.
                if (File.Exists(oldPath)) File.Delete(oldPath);
                if (File.Exists(newPath)) File.Move(newPath, oldPath);
            }
            catch {}

            // Generate the new report
            File.WriteAllText(newPath, exceptionReporter.GetReport(exception));
        }

    }
}
