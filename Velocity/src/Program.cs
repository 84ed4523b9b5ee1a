using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using Autofac.Core;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using Mindscape.Raygun4Net;
using Serilog;
using Velocity.Cef;
using Velocity.CefProcess;
using Velocity.Shared;
using Velocity.Shared.Framework;
using Velocity.Shared.Services;
using Velocity.Shared.Support;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop;
using Velocity.Shared.WinDesktop.Native;
using Velocity.Views;
using Xilium.CefGlue;
using Console = System.Console;

namespace Velocity
{
  public static class Program
  {
    private static readonly RaygunClient RaygunClient =
      new RaygunClient("YOUR_RAYGUN_API_KEY");

    internal static Queue<string[]> PendingArgs = new Queue<string[]>();
    internal static AfterShowExecutor AfterShowExecutor = new AfterShowExecutor();
    private static ExceptionReporter _exceptionReporter;
    internal static MainView MainForm;

    [STAThread]
    private static int Main(string[] argsv)
    {
      WinDesktopPlatform.Initialize();
      SetupExceptionHandling();

      try
      {
        Application.SetCompatibleTextRenderingDefault(false);
    	
        UserLookAndFeel.Default.SetSkinStyle("Visual Studio 2013 Dark");
        SkinManager.EnableFormSkins();

        var app = new VelocityApp();
        UiThread.Initialize();
        app.Run(argsv);

        return app.ReturnValue;
      }
      catch (Exception exception)
      {
        Log.Error("Exception report generated.");
        InnerReportException(exception);

        ShowExceptionMessage();
        return -1;
      }
    }

    internal static int MainRun(string[] argsv)
    {
      try
      {
        ProcessArgs(argsv);

        while (PendingArgs.Count > 0)
        {
          ProcessArgs(PendingArgs.Dequeue());
        }

        PendingArgs = null;

        var builder = new ContainerBuilder();

        builder.RegisterModule<SharedModule>();
        builder.RegisterModule<WinDesktopModule>();
        builder.RegisterModule<MainModule>();
        builder.RegisterModule<VelocityCefModule>();

        builder.RegisterType<DocsetSchemeHandlerFactory>().AsSelf()
          .SingleInstance();
        builder.RegisterType<InternalSchemeHandlerFactory>().AsSelf()
          .SingleInstance();
        builder.RegisterType<AppSchemeHandlerFactory>().AsSelf()
          .SingleInstance();

        var container = builder.Build();

        MainForm = container.Resolve<MainView>();
        var vm = container.Resolve<MainViewModel>();

        MainForm.Vm = vm;

        MainForm.Shown += async (s, e) =>
        {
          Application.DoEvents();

          Logging.Setup(container.Resolve<IFolderService>());

          SetupCefRuntime(argsv, container);

          await MainForm.SetupWebBrowser();

          vm.Initialize();

          User32.RegisterHotKey(MainForm.Handle, 1,
            User32.HotKeyModifiers.Control | User32.HotKeyModifiers.Win | User32.HotKeyModifiers.NoRepeat,
            (uint) Keys.V);

          UiThread.Queue(() => { AfterShowExecutor.OnAfterShow(container); });
        };

        Application.AddMessageFilter(new MouseWheelHelper(MainForm));
        Application.Run(MainForm);
      }
      catch (Exception exception)
      {
        Log.Error("Exception report generated.");
        InnerReportException(exception);

        ShowExceptionMessage();
        return -1;
      }
      finally
      {
        CefRuntime.Shutdown();
      }

      return 0;
    }

    internal static void MainNextInstance(string[] argsv)
    {
      if (PendingArgs != null)
      {
        PendingArgs.Enqueue(argsv);
      }
      else
      {
        ProcessArgs(argsv);
      }

      MainForm?.Activate();
    }

    internal static void ProcessArgs(string[] argsv)
    {
      if (argsv.Length != 2)
      {
        return;
      }

      switch (argsv[0])
      {
        case "-installLicense":
          AfterShowExecutor.ExecuteAfterShow(c => InstallLicense(c, argsv));
          break;
        case "-url":
          AfterShowExecutor.ExecuteAfterShow(c => Url(c, argsv[1]));
          break;
      }
    }

    private static async void InstallLicense(IComponentContext context,
      string[] argsv)
    {
      var ls = context.Resolve<ILicenseSource>();
      var owner = context.Resolve<IWin32Window>();

      try
      {
        if (!await ls.VerifyLicense(argsv[1]))
        {
          throw new Exception("The license is not a valid license.");
        }

        File.Copy(argsv[1],
          Path.Combine(WinDesktopModule.LocalVelocityPath,
            "license.velocity-license"));
        MainForm?.UpdateCaption();

        XtraMessageBox.Show(owner,
          "Your license has been installed. You may now enjoy Velocity nag free!",
          "Velocity");
      }
      catch (Exception e)
      {
        XtraMessageBox.Show(owner,
          $"The license could not be installed because of the following error:\n{e.Message}",
          "Velocity", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private static async void Url(IComponentContext context, string url)
    {
      // The request's keywords are matched against the installed docsets, so they must be loaded.
      await context.Resolve<IDocsetsManager>().WaitForLoad();
      context.Resolve<IMainViewModel>()
        .SetSearchRequest(new SearchUrlParser(url).Parse());
    }

    private static void SetupExceptionHandling()
    {
      _exceptionReporter = new ExceptionReporter
      {
        ProductName = "Velocity",
        ProductVersion = "0.1"
      };

      Platform.ReportException = ReportException;

      Application.ThreadException += OnApplicationThreadException;
      AppDomain.CurrentDomain.UnhandledException +=
        OnCurrentDomainUnhandledException;
      Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
    }

    private static void ReportException(Exception e,
      System.Collections.IDictionary customData)
    {
      Task.Run(() =>
      {
        try
        {
          InnerReportException(e, customData);
        }
        catch
        {
        }
      });
    }

    private static void InnerReportException(Exception e,
      System.Collections.IDictionary customData = null)
    {
      try
      {
        lock (_exceptionReporter)
        {
          Logging.WriteExceptionReport(_exceptionReporter, e);
        }
      }
      catch
      {
      }

      RaygunClient.Send(e, null, customData);
    }

    private static void OnApplicationThreadException(object sender,
      ThreadExceptionEventArgs e)
    {
      Log.Error("Exception report generated.");
      InnerReportException(e.Exception);

      ShowExceptionMessage();
      Application.Exit();
    }


    private static void OnCurrentDomainUnhandledException(object sender,
      UnhandledExceptionEventArgs e)
    {
      var exception = e.ExceptionObject as Exception;
      if (exception == null)
      {
        Log.Error("Exception {Exception} occurred (not Exception type)", e.ExceptionObject);
      }
      else
      {
        Log.Error("Exception report generated.");
        InnerReportException(exception);
      }

      ShowExceptionMessage();
    }

    private static void ShowExceptionMessage()
    {
      var parent = Application.OpenForms.OfType<MainView>().FirstOrDefault();
      XtraMessageBox.Show(parent,
        "I'm sorry, but Velocity has crashed with an unhandled exception.\nAn error report has been sent to Brinedex Software LLC and we will look into it as soon as possible.",
        "Velocity Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    private static int SetupCefRuntime(string[] argsv, IContainer container)
    {
      CefRuntime.Load();

      var settings = new CefSettings
      {
        MultiThreadedMessageLoop = (CefRuntime.Platform == CefRuntimePlatform.Windows),
        LogSeverity = CefLogSeverity.Disable,
        LogFile = "cef.log",
        SingleProcess = false,
        BrowserSubprocessPath = "Velocity.CefProcess.exe",
        ResourcesDirPath = Path.GetDirectoryName(
          new Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath),
#if DEBUG
        RemoteDebuggingPort = 20480,
#endif
        UserAgent =
          "Velocity/1.0.0 Dash/3.3.1 Xcode/6.1.0 AppleWebKit/601.7.8 (KHTML, like Gecko) Chrome/52.0.2743.75 Safari/601.7.7",
      };

      var mainArgs = new CefMainArgs(argsv);
      var app = new VelocityCefApp();

      var code = CefRuntime.ExecuteProcess(mainArgs, app, IntPtr.Zero);

      if (code != -1)
      {
        return code;
      }

      CefRuntime.Initialize(mainArgs, settings, app, IntPtr.Zero);

      CefRuntime.RegisterSchemeHandlerFactory(
        "http",
        "docset.velocity",
        container.Resolve<DocsetSchemeHandlerFactory>());

      CefRuntime.RegisterSchemeHandlerFactory(
        "http",
        "internal.velocity",
        container.Resolve<InternalSchemeHandlerFactory>());

      CefRuntime.RegisterSchemeHandlerFactory(
        "http",
        "app.velocity",
        container.Resolve<AppSchemeHandlerFactory>());

      return 0;
    }
  }
}
