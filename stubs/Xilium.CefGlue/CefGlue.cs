// Stand-in for Xilium.CefGlue (the CEF browser engine binding): only the members the program calls.
// No native engine, no renderer process, no script engine: the scheme handler factories registered here
// serve the pages, the WindowsForms CefWebBrowser shows them as text, and process messages to the
// "renderer" go in-process to the render-process handler of the CefApp given to CefRuntime.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xilium.CefGlue.WindowsForms;

namespace Xilium.CefGlue
{
    public enum CefRuntimePlatform { Windows, Linux }

    public enum CefLogSeverity { Disable }

    public enum CefProcessId { Browser, Renderer }

    public enum CefFocusSource { Navigation, System }

    public enum CefResourceType { MainFrame, Stylesheet, Script, Image }

    public enum CefReturnValue { Cancel, Continue }

    [Flags]
    public enum CefEventFlags { None = 0, ShiftDown = 2, ControlDown = 4, AltDown = 8 }

    public struct CefRectangle
    {
        public CefRectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }
    }

    public sealed class CefMainArgs
    {
        public CefMainArgs(string[] args)
        {
            Args = args ?? new string[0];
        }

        internal string[] Args { get; }
    }

    public sealed class CefSettings
    {
        public bool MultiThreadedMessageLoop { get; set; }
        public CefLogSeverity LogSeverity { get; set; }
        public string LogFile { get; set; }
        public bool SingleProcess { get; set; }
        public string BrowserSubprocessPath { get; set; }
        public string ResourcesDirPath { get; set; }
        public string UserAgent { get; set; }
        public int RemoteDebuggingPort { get; set; }
    }

    public static class CefRuntime
    {
        private static readonly Dictionary<string, CefSchemeHandlerFactory> Factories = new Dictionary<string, CefSchemeHandlerFactory>();

        internal static CefApp App { get; private set; }

        public static CefRuntimePlatform Platform =>
            Environment.OSVersion.Platform == PlatformID.Win32NT ? CefRuntimePlatform.Windows : CefRuntimePlatform.Linux;

        // Nothing to load: the stand-in has no native library.
        public static void Load()
        {
        }

        public static void EnableHighDpiSupport()
        {
        }

        // The renderer runs in-process here, so a sub-process (one started with --type=...) has nothing to
        // do; the browser process gets -1 and goes on to Initialize.
        public static int ExecuteProcess(CefMainArgs args, CefApp application, IntPtr windowsSandboxInfo)
        {
            return args.Args.Any(a => a.StartsWith("--type=", StringComparison.Ordinal)) ? 0 : -1;
        }

        public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application, IntPtr windowsSandboxInfo)
        {
            App = application;
        }

        public static bool RegisterSchemeHandlerFactory(string schemeName, string domainName, CefSchemeHandlerFactory factory)
        {
            lock (Factories)
                Factories[(schemeName + "://" + domainName).ToLowerInvariant()] = factory;
            return true;
        }

        public static void Shutdown()
        {
            lock (Factories)
                Factories.Clear();
            App = null;
        }

        /// <summary>The factory registered for the scheme and host, else the one for the whole scheme.</summary>
        internal static CefSchemeHandlerFactory FindFactory(string scheme, string host)
        {
            lock (Factories)
            {
                CefSchemeHandlerFactory factory;
                if (Factories.TryGetValue((scheme + "://" + host).ToLowerInvariant(), out factory) ||
                    Factories.TryGetValue((scheme + "://").ToLowerInvariant(), out factory))
                    return factory;
                return null;
            }
        }
    }

    public abstract class CefApp
    {
        protected internal virtual CefRenderProcessHandler GetRenderProcessHandler()
        {
            return null;
        }
    }

    public abstract class CefRenderProcessHandler
    {
        protected internal virtual bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            return false;
        }
    }

    public abstract class CefClient
    {
        protected internal virtual CefContextMenuHandler GetContextMenuHandler() { return null; }
        protected internal virtual CefFocusHandler GetFocusHandler() { return null; }
        protected internal virtual CefRequestHandler GetRequestHandler() { return null; }
        protected internal virtual CefKeyboardHandler GetKeyboardHandler() { return null; }
        protected internal virtual CefFindHandler GetFindHandler() { return null; }

        protected internal virtual bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            return false;
        }
    }

    public abstract class CefContextMenuHandler
    {
        protected internal virtual void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model)
        {
        }
    }

    public sealed class CefContextMenuParams
    {
        internal CefContextMenuParams()
        {
        }
    }

    /// <summary>The items of the browser's context menu; each item runs an action.</summary>
    public sealed class CefMenuModel
    {
        internal readonly List<KeyValuePair<string, Action>> Items = new List<KeyValuePair<string, Action>>();

        public bool Clear()
        {
            Items.Clear();
            return true;
        }
    }

    public abstract class CefFindHandler
    {
        protected internal virtual void OnFindResult(CefBrowser browser, int identifier, int count, CefRectangle selectionRect, int activeMatchOrdinal, bool finalUpdate)
        {
        }
    }

    public abstract class CefFocusHandler
    {
        /// <summary>Returning true refuses the focus.</summary>
        protected internal virtual bool OnSetFocus(CefBrowser browser, CefFocusSource source)
        {
            return false;
        }
    }

    public sealed class CefKeyEvent
    {
        public CefEventFlags Modifiers { get; set; }
        public char UnmodifiedCharacter { get; set; }
    }

    public abstract class CefKeyboardHandler
    {
        /// <summary>Returning true consumes the key.</summary>
        protected internal virtual bool OnPreKeyEvent(CefBrowser browser, CefKeyEvent keyEvent, IntPtr os_event, out bool isKeyboardShortcut)
        {
            isKeyboardShortcut = false;
            return false;
        }
    }

    public sealed class CefRequest
    {
        internal CefRequest(string url, CefResourceType resourceType)
        {
            Url = url;
            ResourceType = resourceType;
        }

        public string Url { get; }
        public CefResourceType ResourceType { get; }
    }

    public sealed class CefRequestCallback
    {
        internal CefRequestCallback()
        {
        }
    }

    /// <summary>Proxy and server sign-in; the stand-in fetches nothing from the network, so it never asks.</summary>
    public sealed class CefAuthCallback
    {
        internal string UserName { get; private set; }
        internal string Password { get; private set; }

        public void Continue(string username, string password)
        {
            UserName = username;
            Password = password;
        }
    }

    public abstract class CefRequestHandler
    {
        /// <summary>Returning true cancels the navigation.</summary>
        protected internal virtual bool OnBeforeBrowse(CefBrowser browser, CefFrame frame, CefRequest request, bool isRedirect)
        {
            return false;
        }

        protected internal virtual CefReturnValue OnBeforeResourceLoad(CefBrowser browser, CefFrame frame, CefRequest request, CefRequestCallback callback)
        {
            return CefReturnValue.Continue;
        }

        protected internal virtual bool GetAuthCredentials(CefBrowser browser, CefFrame frame, bool isProxy, string host, int port, string realm, string scheme, CefAuthCallback callback)
        {
            return false;
        }
    }

    public sealed class CefCookie
    {
        internal CefCookie()
        {
        }
    }

    public sealed class CefResponse
    {
        public string MimeType { get; set; }
    }

    /// <summary>Lets a resource handler answer later: the loader waits until Continue is called.</summary>
    public sealed class CefCallback
    {
        private readonly ManualResetEventSlim _continued = new ManualResetEventSlim();

        public void Continue()
        {
            _continued.Set();
        }

        internal void Wait()
        {
            _continued.Wait();
        }
    }

    public abstract class CefSchemeHandlerFactory
    {
        protected internal abstract CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request);
    }

    public abstract class CefResourceHandler
    {
        /// <summary>Return true and call callback.Continue() once the headers are known; false cancels the request.</summary>
        protected internal abstract bool ProcessRequest(CefRequest request, CefCallback callback);

        /// <summary>responseLength -1 means unknown: then ReadResponse is called until it returns false.</summary>
        protected internal abstract void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl);

        /// <summary>Writes up to bytesToRead bytes; true with bytesRead 0 means "wait for callback.Continue()"; false ends the response.</summary>
        protected internal abstract bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback);

        protected internal virtual bool CanGetCookie(CefCookie cookie)
        {
            return true;
        }

        protected internal virtual bool CanSetCookie(CefCookie cookie)
        {
            return true;
        }

        protected internal abstract void Cancel();
    }

    /// <summary>A list of ints, strings and lists, as carried by process messages.</summary>
    public sealed class CefListValue : IDisposable
    {
        private readonly List<object> _values = new List<object>();

        private CefListValue()
        {
        }

        public static CefListValue Create()
        {
            return new CefListValue();
        }

        public int Count => _values.Count;

        public bool SetInt(int index, int value) { return Set(index, value); }
        public bool SetString(int index, string value) { return Set(index, value); }
        public bool SetList(int index, CefListValue value) { return Set(index, value.Copy()); }

        public int GetInt(int index) { return Get(index) is int value ? value : 0; }
        public string GetString(int index) { return Get(index) as string; }
        public CefListValue GetList(int index) { return Get(index) as CefListValue; }

        internal CefListValue Copy()
        {
            var copy = new CefListValue();
            copy._values.AddRange(_values.Select(v => v is CefListValue list ? list.Copy() : v));
            return copy;
        }

        private bool Set(int index, object value)
        {
            while (_values.Count <= index)
                _values.Add(null);
            _values[index] = value;
            return true;
        }

        private object Get(int index)
        {
            return index >= 0 && index < _values.Count ? _values[index] : null;
        }

        public void Dispose()
        {
        }
    }

    public sealed class CefProcessMessage : IDisposable
    {
        private CefProcessMessage(string name, CefListValue arguments)
        {
            Name = name;
            Arguments = arguments;
        }

        public static CefProcessMessage Create(string name)
        {
            return new CefProcessMessage(name, CefListValue.Create());
        }

        public string Name { get; }
        public CefListValue Arguments { get; }

        /// <summary>What the other side receives: messages are copied as they cross between processes.</summary>
        internal CefProcessMessage Copy()
        {
            return new CefProcessMessage(Name, Arguments.Copy());
        }

        public void Dispose()
        {
        }
    }

    /// <summary>One browser: its host, its single (main) frame, and the process-message channel to its renderer.</summary>
    public sealed class CefBrowser
    {
        private readonly CefWebBrowser _control;
        private readonly CefClient _client;
        private readonly CefBrowserHost _host;
        private readonly CefFrame _mainFrame;

        internal CefBrowser(CefWebBrowser control, CefClient client)
        {
            _control = control;
            _client = client;
            _host = new CefBrowserHost(control);
            _mainFrame = new CefFrame(control, "");
        }

        public CefBrowserHost GetHost()
        {
            return _host;
        }

        public CefFrame GetMainFrame()
        {
            return _mainFrame;
        }

        public CefFrame GetFrame(string name)
        {
            return string.IsNullOrEmpty(name) ? _mainFrame : null;
        }

        public string[] GetFrameNames()
        {
            return new[] { _mainFrame.Name };
        }

        /// <summary>
        /// To the renderer: the render-process handler of the CefApp given to CefRuntime gets it; to the browser:
        /// the client gets it. Either way it arrives later on the UI thread, like a message from another process.
        /// </summary>
        public bool SendProcessMessage(CefProcessId target, CefProcessMessage message)
        {
            var copy = message.Copy();
            return _control.Post(() =>
            {
                if (target == CefProcessId.Renderer)
                    CefRuntime.App?.GetRenderProcessHandler()?.OnProcessMessageReceived(this, CefProcessId.Browser, copy);
                else
                    _client.OnProcessMessageReceived(this, CefProcessId.Renderer, copy);
            });
        }
    }

    public sealed class CefBrowserHost
    {
        private readonly CefWebBrowser _control;

        internal CefBrowserHost(CefWebBrowser control)
        {
            _control = control;
        }

        public void SetFocus(bool focus)
        {
            _control.SetViewFocus(focus);
        }

        public void Find(int identifier, string searchText, bool forward, bool matchCase, bool findNext)
        {
            _control.Find(identifier, searchText, forward, matchCase, findNext);
        }

        public void StopFinding(bool clearSelection)
        {
            _control.StopFinding(clearSelection);
        }
    }

    public sealed class CefFrame
    {
        private readonly CefWebBrowser _control;

        internal CefFrame(CefWebBrowser control, string name)
        {
            _control = control;
            Name = name;
        }

        public string Name { get; }
        public string Url => _control.Address;
        public bool IsValid => !_control.IsDisposed;
        public CefV8Context V8Context => new CefV8Context(_control);

        public void LoadUrl(string url)
        {
            _control.Navigate(url);
        }
    }

    /// <summary>
    /// No script engine: the few expressions the render-process handler evaluates (reading the page's
    /// scroll offsets and scrolling it) work on the shown page; anything else fails with an exception.
    /// </summary>
    public sealed class CefV8Context
    {
        private static readonly Regex ScrollTo = new Regex(@"^\s*window\.scrollTo\(\s*(-?\d+)\s*,\s*(-?\d+)\s*\)\s*;?\s*$");
        private readonly CefWebBrowser _control;

        internal CefV8Context(CefWebBrowser control)
        {
            _control = control;
        }

        public bool TryEval(string code, out CefV8Value returnValue, out CefV8Exception exception)
        {
            returnValue = null;
            exception = null;
            var scrollTo = ScrollTo.Match(code);
            if (code.Trim() == "window.pageXOffset")
                returnValue = new CefV8Value(_control.ScrollLeft);
            else if (code.Trim() == "window.pageYOffset")
                returnValue = new CefV8Value(_control.ScrollTop);
            else if (scrollTo.Success)
            {
                _control.ScrollTop = int.Parse(scrollTo.Groups[2].Value);
                returnValue = new CefV8Value(0);
            }
            else
                exception = new CefV8Exception("Not supported without a script engine: " + code);

            return exception == null;
        }
    }

    public sealed class CefV8Value
    {
        private readonly int _value;

        internal CefV8Value(int value)
        {
            _value = value;
        }

        public int GetIntValue()
        {
            return _value;
        }
    }

    public sealed class CefV8Exception
    {
        internal CefV8Exception(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
