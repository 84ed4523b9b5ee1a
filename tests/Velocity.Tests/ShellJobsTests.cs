using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Autofac;
using Serilog;
using Velocity.Cef;
using Velocity.Shared;
using Velocity.Shared.Framework;
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop;
using Velocity.Shared.WinDesktop.Services;
using Xunit;

namespace Velocity.Tests
{
    // The per-user folder, Program's argument state and the log are one per process.
    [CollectionDefinition(nameof(ShellJobsTests), DisableParallelization = true)]
    public class ShellJobsCollection { }

    /// <summary>
    /// The program shell (001): its container, command-line arguments and crash reports, with the
    /// per-user folder under a temporary root.
    /// </summary>
    [Collection(nameof(ShellJobsTests))]
    public class ShellJobsTests : IDisposable
    {
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "velocity-shell-" + Guid.NewGuid().ToString("N"))).FullName;

        static ShellJobsTests()
        {
            // As Program.Main does before anything else.
            WinDesktopPlatform.Initialize();
        }

        public ShellJobsTests()
        {
            WinDesktopModule.LocalVelocityPath = _root;
        }

        public void Dispose()
        {
            // Background work of the container may still be writing there.
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        /// <summary>
        /// The container as Program.MainRun builds it; only the update prompts answer "no", so the
        /// start-up update check ends quietly. The start-up tasks that wait for the docsets are not
        /// the test's to wait for, so they run outside xunit's context, and the UI thread they are
        /// handed to is the thread pool rather than a window an earlier test closed.
        /// </summary>
        private static IContainer BuildProgramContainer()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            UiThread.Initialize();
            SynchronizationContext.SetSynchronizationContext(null);
            var builder = new ContainerBuilder();
            builder.RegisterModule<SharedModule>();
            builder.RegisterModule<WinDesktopModule>();
            builder.RegisterModule<MainModule>();
            builder.RegisterModule<VelocityCefModule>();
            builder.RegisterType<DocsetSchemeHandlerFactory>().AsSelf().SingleInstance();
            builder.RegisterType<InternalSchemeHandlerFactory>().AsSelf().SingleInstance();
            builder.RegisterType<AppSchemeHandlerFactory>().AsSelf().SingleInstance();
            builder.RegisterType<NoUpdates>().As<IUpdateInteractionService>();
            return builder.Build();
        }

        [Fact]
        public void ProgramContainerBuildsTheMainWindowAndItsViewModel()
        {
            using (var container = BuildProgramContainer())
            using (var view = container.Resolve<MainView>())
            {
                var vm = container.Resolve<MainViewModel>();
                Assert.Same(vm, container.Resolve<IMainViewModel>());
                Assert.Same(view, container.Resolve<System.Windows.Forms.IWin32Window>());
            }
        }

        [Fact]
        public async Task UrlArgumentSearchesOnceShownAndLoadedAndANextInstanceSearchesAtOnce()
        {
            using (var container = BuildProgramContainer())
            {
                var vm = container.Resolve<MainViewModel>();
                Program.AfterShowExecutor = new AfterShowExecutor();

                Program.ProcessArgs(new[] { "-url", "dash://pebble:print" });
                Program.AfterShowExecutor.OnAfterShow(container);
                Assert.Null(vm.SearchText);

                await container.Resolve<IDocsetsManager>().Load();
                Assert.True(SpinWait.SpinUntil(() => vm.SearchText == "print", 5000));

                Program.PendingArgs = null;
                Program.MainNextInstance(new[] { "-url", "dash-plugin://keys=pebble&query=read" });
                Assert.True(SpinWait.SpinUntil(() => vm.SearchText == "read", 5000));
                // The throttled search that setting SearchText queues still reads the index.
                await Task.Delay(500);
            }
        }

        [Fact]
        public void CrashWritesTheReportKeepsThePreviousOneAndLogs()
        {
            var folders = new FolderService();
            folders.AddFolder(FolderId.Local, _root);
            folders.CreateFoldersAsync();
            var log = Path.Combine(_root, "log.txt");
            File.WriteAllText(log, "previous session");
            var report = Path.Combine(_root, "ExceptionReport.xml");
            File.WriteAllText(report, "previous report");
            Exception crash;
            try
            {
                throw new InvalidOperationException("boom", new FileLoadException("not loaded", "Lib.dll"));
            }
            catch (Exception e)
            {
                crash = e;
            }

            Logging.Setup(folders);
            Log.Error("Exception report generated.");
            Log.CloseAndFlush();
            // Written on a machine nine hours ahead of UTC, the report's time is still UTC.
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try { Logging.WriteExceptionReport(new ExceptionReporter { ProductName = "Velocity", ProductVersion = "0.1" }, crash); }
            finally { Environment.SetEnvironmentVariable("TZ", null); TimeZoneInfo.ClearCachedData(); }

            Assert.DoesNotContain("previous session", File.ReadAllText(log));
            Assert.Contains("[Error] Exception report generated.", File.ReadAllText(log));
            Assert.Equal("previous report", File.ReadAllText(Path.Combine(_root, "ExceptionReport_Saved.xml")));
            XNamespace ns = ExceptionReporter.Namespace;
            var root = XDocument.Parse(File.ReadAllText(report)).Root;
            Assert.Equal("Velocity", (string)root.Attribute("productName"));
            Assert.InRange(DateTime.ParseExact((string)root.Attribute("when"), "u", null), DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow);
            var exception = root.Element(ns + "Exception");
            Assert.Equal("InvalidOperationException", (string)exception.Element(ns + "Type"));
            Assert.Equal("boom", (string)exception.Element(ns + "Message"));
            Assert.Contains(nameof(CrashWritesTheReportKeepsThePreviousOneAndLogs), (string)exception.Element(ns + "StackTrace"));
            var inner = exception.Element(ns + "InnerException");
            Assert.Equal("FileLoadException", (string)inner.Element(ns + "Type"));
            // The platform's own writer for this type, added by WinDesktopPlatform.Initialize.
            Assert.Equal("null", (string)inner.Element(ns + "FusionLog"));
        }

        private class NoUpdates : IUpdateInteractionService
        {
            public bool OnCheckException(Exception e) => false;
            public UpdateResponseType OnDownloadNeeded(UpdateInformation updateInfo) => UpdateResponseType.Cancel;
            public bool OnDownloadException(Exception e) => false;
            public UpdateResponseType OnInstallNeeded(UpdateInformation updateInfo) => UpdateResponseType.Cancel;
        }
    }
}
