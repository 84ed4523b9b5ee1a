// Stand-in for Xilium.CefGlue.WindowsForms (the CEF browser control for WinForms): only the members the
// program calls. A URL is loaded through the scheme handler factory registered with CefRuntime for its
// scheme and host (its CefResourceHandler: ProcessRequest, GetResponseHeaders, ReadResponse, on a worker
// thread as CEF's IO thread would), and the document is shown as text (HTML tags stripped; images, styles
// and scripts are not loaded). Events and handler calls come on the UI thread.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebClient : CefClient
    {
        public CefWebClient(CefWebBrowser core)
        {
            Core = core;
        }

        internal CefWebBrowser Core { get; }
    }

    public class LoadingStateChangeEventArgs : EventArgs
    {
        public LoadingStateChangeEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; }
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(CefFrame frame, string address)
        {
            Frame = frame;
            Address = address;
        }

        public CefFrame Frame { get; }
        public string Address { get; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(string title)
        {
            Title = title;
        }

        public string Title { get; }
    }

    public class LoadStartEventArgs : EventArgs
    {
        public LoadStartEventArgs(CefFrame frame)
        {
            Frame = frame;
        }

        public CefFrame Frame { get; }
    }

    public class LoadEndEventArgs : EventArgs
    {
        public LoadEndEventArgs(CefFrame frame, int httpStatusCode)
        {
            Frame = frame;
            HttpStatusCode = httpStatusCode;
        }

        public CefFrame Frame { get; }
        public int HttpStatusCode { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(CefFrame frame, string errorText, string failedUrl)
        {
            Frame = frame;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public CefFrame Frame { get; }
        public string ErrorText { get; }
        public string FailedUrl { get; }
    }

    public class CefWebBrowser : Control, IContainerControl
    {
        private readonly DocumentView _view = new DocumentView();
        private CefWebClient _client;
        private volatile int _loadId;
        private string _findText;
        private bool _findMatchCase;
        private List<int> _matches = new List<int>();
        private int _activeMatch;

        public CefWebBrowser()
        {
            SetStyle(ControlStyles.ContainerControl, true);
            _view.Dock = DockStyle.Fill;
            _view.PreviewKey = OnViewKey;
            _view.ContextMenuRequested = OnViewContextMenu;
            Controls.Add(_view);
        }

        public string StartUrl { get; set; }

        // The page keeps its focus to itself, as CEF's own window does: focusing it leaves the form's
        // ActiveControl on the control that had the focus before.
        Control IContainerControl.ActiveControl { get; set; }

        bool IContainerControl.ActivateControl(Control active)
        {
            return true;
        }

        public CefBrowser Browser { get; private set; }

        internal string Address { get; private set; }

        internal int ScrollLeft => 0;

        internal int ScrollTop
        {
            get { return _view.ScrollTop; }
            set { _view.ScrollTop = value; }
        }

        public event EventHandler<LoadingStateChangeEventArgs> LoadingStateChange;
        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;

        protected virtual CefWebClient CreateWebClient()
        {
            return new CefWebClient(this);
        }

        protected virtual void OnLoadingStateChange(LoadingStateChangeEventArgs e)
        {
            LoadingStateChange?.Invoke(this, e);
        }

        protected virtual void OnAddressChanged(AddressChangedEventArgs e)
        {
            AddressChanged?.Invoke(this, e);
        }

        protected virtual void OnTitleChanged(TitleChangedEventArgs e)
        {
            TitleChanged?.Invoke(this, e);
        }

        protected virtual void OnLoadStart(LoadStartEventArgs e)
        {
        }

        protected virtual void OnLoadEnd(LoadEndEventArgs e)
        {
        }

        protected virtual void OnLoadError(LoadErrorEventArgs e)
        {
        }

        /// <summary>The browser is created with the window, as CEF's is, and then loads StartUrl.</summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (Browser != null)
                return;

            _client = CreateWebClient();
            Browser = new CefBrowser(this, _client);
            if (StartUrl != null)
                Post(() => Navigate(StartUrl));
        }

        internal bool Post(Action action)
        {
            if (IsDisposed || !IsHandleCreated)
                return false;
            BeginInvoke(action);
            return true;
        }

        internal void Navigate(string url)
        {
            var frame = Browser.GetMainFrame();
            var request = new CefRequest(url, CefResourceType.MainFrame);
            var requestHandler = _client.GetRequestHandler();
            if (requestHandler != null && requestHandler.OnBeforeBrowse(Browser, frame, request, false))
                return;

            var loadId = ++_loadId;
            Address = url;
            OnLoadingStateChange(new LoadingStateChangeEventArgs(true));
            OnAddressChanged(new AddressChangedEventArgs(frame, url));
            OnLoadStart(new LoadStartEventArgs(frame));
            Task.Run(() => Fetch(loadId, frame, request, requestHandler))
                .ContinueWith(t => Post(() => Show(loadId, frame, t.Result)));
        }

        /// <summary>Runs the resource handler of the factory registered for the URL's scheme and host.</summary>
        private Page Fetch(int loadId, CefFrame frame, CefRequest request, CefRequestHandler requestHandler)
        {
            try
            {
                if (requestHandler != null &&
                    requestHandler.OnBeforeResourceLoad(Browser, frame, request, new CefRequestCallback()) == CefReturnValue.Cancel)
                    return Page.Error(request.Url, "The request was cancelled.");

                var uri = new Uri(request.Url);
                var handler = CefRuntime.FindFactory(uri.Scheme, uri.Host)?.Create(Browser, frame, uri.Scheme, request);
                if (handler == null)
                    return Page.Error(request.Url, "This page is not available: only pages served by the program itself are shown.");

                var callback = new CefCallback();
                if (!handler.ProcessRequest(request, callback))
                    return Page.Error(request.Url, "The page was not found.");
                callback.Wait();

                var response = new CefResponse();
                long length;
                string redirectUrl;
                handler.GetResponseHeaders(response, out length, out redirectUrl);

                using (var body = new MemoryStream())
                {
                    while (length < 0 || body.Length < length)
                    {
                        if (loadId != _loadId)
                        {
                            handler.Cancel();
                            return null;
                        }

                        var readCallback = new CefCallback();
                        int read;
                        if (!handler.ReadResponse(body, 65536, out read, readCallback))
                            break;
                        if (read == 0)
                            readCallback.Wait();
                    }

                    return Page.FromContent(request.Url, response.MimeType, body.ToArray());
                }
            }
            catch (Exception ex)
            {
                return Page.Error(request.Url, ex.GetBaseException().Message);
            }
        }

        private void Show(int loadId, CefFrame frame, Page page)
        {
            if (loadId != _loadId || page == null)
                return;

            StopFinding(true);
            _view.DocumentText = page.Title + "\n\n" + page.Text;
            OnTitleChanged(new TitleChangedEventArgs(page.Title));
            if (page.ErrorText != null)
                OnLoadError(new LoadErrorEventArgs(frame, page.ErrorText, page.Url));
            else
                OnLoadEnd(new LoadEndEventArgs(frame, 200));
            OnLoadingStateChange(new LoadingStateChangeEventArgs(false));

            var focusHandler = _client.GetFocusHandler();
            if (focusHandler == null || !focusHandler.OnSetFocus(Browser, CefFocusSource.Navigation))
                _view.Focus();
        }

        internal void SetViewFocus(bool focus)
        {
            if (focus)
                _view.Focus();
        }

        /// <summary>Searches the shown text; the active match is selected and scrolled into view.</summary>
        internal void Find(int identifier, string text, bool forward, bool matchCase, bool findNext)
        {
            if (string.IsNullOrEmpty(text))
                return;

            if (!findNext || text != _findText || matchCase != _findMatchCase)
            {
                _findText = text;
                _findMatchCase = matchCase;
                _matches = new List<int>();
                var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                for (var i = _view.DocumentText.IndexOf(text, comparison); i >= 0; i = _view.DocumentText.IndexOf(text, i + text.Length, comparison))
                    _matches.Add(i);
                _activeMatch = forward ? 0 : _matches.Count - 1;
            }
            else if (_matches.Count > 0)
            {
                _activeMatch = (_activeMatch + (forward ? 1 : -1) + _matches.Count) % _matches.Count;
            }

            var rect = new CefRectangle();
            if (_matches.Count > 0)
            {
                var bounds = _view.Select(_matches[_activeMatch], text.Length);
                rect = new CefRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }

            _client.GetFindHandler()?.OnFindResult(Browser, identifier, _matches.Count, rect,
                _matches.Count > 0 ? _activeMatch + 1 : 0, true);
        }

        internal void StopFinding(bool clearSelection)
        {
            _findText = null;
            _matches = new List<int>();
            if (clearSelection)
                _view.Select(0, 0);
        }

        /// <summary>Keys pressed in the page go to the keyboard handler first, as CEF's pre-key event.</summary>
        private bool OnViewKey(Keys keyData)
        {
            var keyboardHandler = _client?.GetKeyboardHandler();
            if (keyboardHandler == null)
                return false;

            var keyEvent = new CefKeyEvent
            {
                Modifiers = ((keyData & Keys.Shift) != 0 ? CefEventFlags.ShiftDown : 0) |
                            ((keyData & Keys.Control) != 0 ? CefEventFlags.ControlDown : 0) |
                            ((keyData & Keys.Alt) != 0 ? CefEventFlags.AltDown : 0),
                UnmodifiedCharacter = (char) (keyData & Keys.KeyCode)
            };
            bool isKeyboardShortcut;
            return keyboardHandler.OnPreKeyEvent(Browser, keyEvent, IntPtr.Zero, out isKeyboardShortcut);
        }

        private IEnumerable<KeyValuePair<string, Action>> OnViewContextMenu()
        {
            var model = new CefMenuModel();
            model.Items.Add(new KeyValuePair<string, Action>("Copy page text", () => Clipboard.SetText(_view.DocumentText)));
            _client?.GetContextMenuHandler()?.OnBeforeContextMenu(Browser, Browser.GetMainFrame(), new CefContextMenuParams(), model);
            return model.Items;
        }

        private sealed class Page
        {
            private static readonly Regex TitleTag = new Regex(@"<title[^>]*>(.*?)</title\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            private static readonly Regex Hidden = new Regex(@"<!--.*?-->|<(head|script|style|noscript)\b.*?</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            private static readonly Regex Block = new Regex(@"</?(br|p|div|h[1-6]|li|dt|dd|tr|table|ul|ol|dl|pre|blockquote|hr|section|article|header|footer|nav)\b[^>]*>", RegexOptions.IgnoreCase);
            private static readonly Regex Pre = new Regex(@"<pre\b.*?</pre\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            private static readonly Regex Cell = new Regex(@"</t[dh]\s*>", RegexOptions.IgnoreCase);
            private static readonly Regex Tag = new Regex(@"<[^>]*>");
            private static readonly Regex Spaces = new Regex(@" +");
            private static readonly Regex BlankLines = new Regex(@"\n{3,}");

            public string Url { get; private set; }
            public string Title { get; private set; }
            public string Text { get; private set; }
            public string ErrorText { get; private set; }

            public static Page Error(string url, string errorText)
            {
                return new Page { Url = url, Title = url, Text = errorText, ErrorText = errorText };
            }

            public static Page FromContent(string url, string mimeType, byte[] content)
            {
                var text = new StreamReader(new MemoryStream(content), Encoding.UTF8, true).ReadToEnd();
                var isHtml = mimeType == "text/html" || (mimeType == null && text.IndexOf("<html", StringComparison.OrdinalIgnoreCase) >= 0);
                if (isHtml)
                {
                    var title = TitleTag.Match(text);
                    return new Page
                    {
                        Url = url,
                        Title = title.Success ? Clean(title.Groups[1].Value) : url,
                        Text = Clean(text)
                    };
                }

                var isText = mimeType == null || mimeType.StartsWith("text/") || mimeType.Contains("javascript") || mimeType.Contains("json") || mimeType.Contains("xml");
                return new Page
                {
                    Url = url,
                    Title = url,
                    Text = isText ? text.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\t", "    ") : "[" + mimeType + ", " + content.Length + " bytes]"
                };
            }

            /// <summary>
            /// The text content of HTML: one line per block element, spaces collapsed except in pre blocks
            /// and non-breaking spaces, entities decoded.
            /// </summary>
            private static string Clean(string html)
            {
                var text = Pre.Replace(Hidden.Replace(html, ""),
                    m => m.Value.Replace("\r\n", "\n").Replace("\t", "    ").Replace(' ', '\u00a0').Replace("\n", "<br>"));
                text = text.Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
                text = WebUtility.HtmlDecode(Tag.Replace(Cell.Replace(Block.Replace(text, "\n"), " "), ""));
                var lines = text.Split('\n');
                for (var i = 0; i < lines.Length; i++)
                    lines[i] = Spaces.Replace(lines[i], " ").Trim(' ').Replace('\u00a0', ' ');
                return BlankLines.Replace(string.Join("\n", lines), "\n\n").Trim('\n');
            }
        }
    }

    /// <summary>
    /// The page surface: the document's text in a fixed-width font, wrapped at spaces to the width, scrolled
    /// by pixels (so scroll offsets can be read and set exactly), with one selected range.
    /// </summary>
    internal sealed class DocumentView : Control
    {
        private const int Gap = 8;
        private readonly VScrollBar _scrollBar = new VScrollBar { Dock = DockStyle.Right, Minimum = 0 };
        private readonly List<KeyValuePair<int, int>> _lines = new List<KeyValuePair<int, int>>();
        private string _text = "";
        private float _charWidth;
        private int _selStart;
        private int _selLength;

        public DocumentView()
        {
            SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            ForeColor = Color.Black;
            Font = new Font(FontFamily.GenericMonospace, 10f);
            TabStop = true;
            _scrollBar.ValueChanged += (s, e) => Invalidate();
            Controls.Add(_scrollBar);
        }

        public Func<Keys, bool> PreviewKey { get; set; }

        public Func<IEnumerable<KeyValuePair<string, Action>>> ContextMenuRequested { get; set; }

        public string DocumentText
        {
            get { return _text; }
            set
            {
                _text = value ?? "";
                _selStart = _selLength = 0;
                WrapLines();
                ScrollTop = 0;
                Invalidate();
            }
        }

        private int LineHeight => Font.Height;

        private int MaxScrollTop => Math.Max(0, _lines.Count * LineHeight + 2 * Gap - ClientSize.Height);

        public int ScrollTop
        {
            get { return _scrollBar.Value; }
            set { _scrollBar.Value = Math.Max(0, Math.Min(value, MaxScrollTop)); }
        }

        /// <summary>Selects the range, scrolls it into view and returns its bounds in the view.</summary>
        public Rectangle Select(int start, int length)
        {
            _selStart = start;
            _selLength = length;
            var line = _lines.FindLastIndex(l => l.Key <= start);
            var bounds = Rectangle.Empty;
            if (length > 0 && line >= 0)
            {
                var y = Gap + line * LineHeight;
                if (y < ScrollTop || y + LineHeight > ScrollTop + ClientSize.Height)
                    ScrollTop = y - ClientSize.Height / 3;
                bounds = new Rectangle((int) (Gap + (start - _lines[line].Key) * _charWidth), y - ScrollTop,
                    (int) (length * _charWidth), LineHeight);
            }

            Invalidate();
            return bounds;
        }

        private void WrapLines()
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bitmap))
                _charWidth = g.MeasureString(new string('x', 100), Font, PointF.Empty, StringFormat.GenericTypographic).Width / 100;

            var columns = Math.Max(1, (int) ((ClientSize.Width - _scrollBar.Width - 2 * Gap) / _charWidth));
            _lines.Clear();
            for (var pos = 0; pos <= _text.Length;)
            {
                var end = _text.IndexOf('\n', pos);
                if (end < 0) end = _text.Length;
                var start = pos;
                while (end - start > columns)
                {
                    var space = _text.LastIndexOf(' ', start + columns, columns);
                    var length = space > start ? space - start : columns;
                    _lines.Add(new KeyValuePair<int, int>(start, length));
                    start += length;
                    if (_text[start] == ' ') start++;
                }

                _lines.Add(new KeyValuePair<int, int>(start, end - start));
                pos = end + 1;
            }

            _scrollBar.LargeChange = Math.Max(1, ClientSize.Height);
            _scrollBar.SmallChange = LineHeight;
            _scrollBar.Maximum = MaxScrollTop + _scrollBar.LargeChange - 1;
            _scrollBar.Enabled = MaxScrollTop > 0;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            var top = ScrollTop;
            WrapLines();
            ScrollTop = top;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var textBrush = new SolidBrush(ForeColor))
            {
                for (var i = Math.Max(0, (ScrollTop - Gap) / LineHeight); i < _lines.Count; i++)
                {
                    var y = Gap + i * LineHeight - ScrollTop;
                    if (y > ClientSize.Height)
                        break;

                    var line = _lines[i];
                    var selFrom = Math.Max(line.Key, _selStart);
                    var selTo = Math.Min(line.Key + line.Value, _selStart + _selLength);
                    if (selFrom < selTo)
                        e.Graphics.FillRectangle(Brushes.Orange, Gap + (selFrom - line.Key) * _charWidth, y, (selTo - selFrom) * _charWidth, LineHeight);
                    e.Graphics.DrawString(_text.Substring(line.Key, line.Value), Font, textBrush, Gap, y, StringFormat.GenericTypographic);
                }
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The page is a window of its own for the keyboard: keys not taken by the handler stay here.
            return PreviewKey != null && PreviewKey(keyData);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Home:
                case Keys.End:
                    return true;
            }

            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                case Keys.Up: ScrollTop -= LineHeight; break;
                case Keys.Down: ScrollTop += LineHeight; break;
                case Keys.PageUp: ScrollTop -= ClientSize.Height - LineHeight; break;
                case Keys.PageDown: ScrollTop += ClientSize.Height - LineHeight; break;
                case Keys.Home: ScrollTop = 0; break;
                case Keys.End: ScrollTop = MaxScrollTop; break;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ScrollTop -= e.Delta / 120 * 3 * LineHeight;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Right || ContextMenuRequested == null)
                return;

            var menu = new ContextMenuStrip();
            foreach (var item in ContextMenuRequested())
            {
                var action = item.Value;
                menu.Items.Add(item.Key, null, (s, a) => action());
            }

            if (menu.Items.Count > 0)
                menu.Show(this, e.Location);
        }
    }
}
