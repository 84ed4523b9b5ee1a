using System.Collections.Generic;
using System.Threading.Tasks;
using Velocity.Shared.ViewModels;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace Velocity.Cef
{
    /// <summary>
    /// Joins the browser to the view model's navigation members. The history is kept here, one PageInfo
    /// per page: when a page is left, the scroll offsets of its frames are asked from the renderer and kept
    /// with it; when Back or Forward shows the page again, they are sent back once it has loaded.
    /// </summary>
    public class CefWebBrowserVmBridge
    {
        private readonly List<MainViewModel.PageInfo> _history = new List<MainViewModel.PageInfo>();
        private int _current = -1;
        private bool _ownNavigation;
        private FrameScrollPosition[] _scrollStateToRestore;
        private CefWebBrowser _webBrowser;
        private MainViewModel _vm;

        public void Attach(CefWebBrowser webBrowser, MainViewModel vm)
        {
            _webBrowser = webBrowser;
            _vm = vm;

            _vm.OnLoadUrl = url => LoadUrl(Program.MainForm.CleanUrl(url));
            _vm.OnBack = () => GoTo(_current - 1);
            _vm.OnForward = () => GoTo(_current + 1);

            _webBrowser.AddressChanged += WebBrowserAddressChanged;
            _webBrowser.TitleChanged += (s, e) => _vm.Title = e.Title;
            _webBrowser.LoadingStateChange += WebBrowserLoadingStateChange;
        }

        private async void LoadUrl(string url)
        {
            await SaveScrollState();
            AddPage(url);
            Load(url, null);
        }

        private async void GoTo(int index)
        {
            if (index < 0 || index >= _history.Count)
                return;

            await SaveScrollState();
            _current = index;
            UpdateCanNavigate();
            Load(_history[index].Url, (FrameScrollPosition[]) _history[index].ScrollState);
        }

        private void Load(string url, FrameScrollPosition[] scrollState)
        {
            _ownNavigation = true;
            _scrollStateToRestore = scrollState;
            _webBrowser.Browser.GetMainFrame().LoadUrl(url);
        }

        private void AddPage(string url)
        {
            _history.RemoveRange(_current + 1, _history.Count - _current - 1);
            _history.Add(new MainViewModel.PageInfo(url));
            _current = _history.Count - 1;
            UpdateCanNavigate();
        }

        private void UpdateCanNavigate()
        {
            _vm.CanBackward = _current > 0;
            _vm.CanForward = _current < _history.Count - 1;
        }

        private async Task SaveScrollState()
        {
            if (_current < 0)
                return;

            var index = _current;
            var page = _history[index];
            var response = await _webBrowser.Browser.SendRequest(CefProcessMessage.Create("GetScrollState"));
            if (response == null || index >= _history.Count || _history[index] != page)
                return;

            // The renderer answers with [frameName, left, top] for each frame.
            var list = response.Arguments.GetList(1);
            var scrollState = new FrameScrollPosition[list.Count / 3];
            for (var i = 0; i < scrollState.Length; i++)
                scrollState[i] = new FrameScrollPosition(list.GetString(3 * i), list.GetInt(3 * i + 1), list.GetInt(3 * i + 2));
            _history[index] = new MainViewModel.PageInfo(page.Url, scrollState);
        }

        private void WebBrowserAddressChanged(object sender, AddressChangedEventArgs e)
        {
            // Pages not loaded from here (the start page, links followed in a page) join the history too.
            if (!_ownNavigation)
                AddPage(e.Address);
            _ownNavigation = false;

            _vm.NotifyUrlChange(e.Address);
            _vm.Status = Program.MainForm.GetDocsetFolderOrDefault(e.Address);
        }

        private void WebBrowserLoadingStateChange(object sender, LoadingStateChangeEventArgs e)
        {
            if (e.IsLoading || _scrollStateToRestore == null)
                return;

            var setList = CefListValue.Create();
            var i = 0;
            foreach (var position in _scrollStateToRestore)
            {
                setList.SetString(i++, position.FrameName);
                setList.SetInt(i++, position.X);
                setList.SetInt(i++, position.Y);
            }
            _scrollStateToRestore = null;

            var request = CefProcessMessage.Create("SetScrollState");
            request.Arguments.SetList(1, setList);
            _webBrowser.Browser.SendRequest(request);
        }
    }
}
