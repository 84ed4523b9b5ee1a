/*
 * Main window view model that holds the content tree, the backstage tabs, the browser navigation
 * hooks and the search state. Initialize loads the docsets and then subscribes to docset
 * visibility, focused search results and typed search text, so those reactions start only after it
 * runs. Typed text and chosen keywords pass through UpdateActiveKeywords, which narrows the
 * docsets manager's context-visible set, and then into ExecuteSearch, which merges overlapping
 * requests and fills SearchResults. OpenUrl is the one path by which this class navigates: it runs
 * a delayed nag timer, may show a modal view, and then hands the URL to the OnLoadUrl callback the
 * view supplies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Velocity.Shared.Framework;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Velocity.Shared.Support;
using Velocity.Shared.Support.Extensions;

namespace Velocity.Shared.ViewModels
{
	public class MainViewModel : NotifyPropertyChangedBase, IMainViewModel, IStatusViewModel, IBackstageViewModel, IBrowserNavViewModel
	{
		private readonly IDocsetsManager _docsetsManager;
		private readonly IApplicationLifetime _appLifetime;
		private readonly ISearchEngine _searchEngine;
		private readonly IViewManager _viewManager;
		private readonly ILicenseSource _licenseSource;
		private readonly IExternalWebsiteLauncher _websiteLauncher;
		private readonly Func<AboutViewModel> _aboutVmFactory;
		private readonly Func<NagViewModel> _nagVmFactory;
		private ITreeNodeViewModel _selectedNode;
		private IViewModel _backstageViewModel;
		/// <summary>
		/// Receives every accepted SearchText value. Initialize throttles it by 50 ms, so only the
		/// last value in a burst of typing starts a search.
		/// </summary>
		private readonly ISubject<string> _searchTextSubject = new Subject<string>();
		private readonly ObservableCollection<BackstageItemViewModel> _backstageItems;
		private bool _backstageVisible;
		private BackstageTabItemViewModel _currentBackstageTabItem;
		private readonly BackstageTabItemViewModel _addContentTabVm;
		private readonly BackstageTabItemViewModel _manageDocsetsTabVm;
		private BackstageTabItemViewModel _settingsTabVm;
		private string _statusMessage;
		private int _progress;
		private string _searchText;
		private string _findText;
		/// <summary>
		/// Non-null while an ExecuteSearch loop is running. Newer requests overwrite it, and the
		/// running loop picks them up instead of starting searches of their own.
		/// </summary>
		private SearchRequest _pendingRequest;
		private const string WelcomeUrl = "http://internal.velocity/Welcome.html";
		private const string CreditsUrl = "http://internal.velocity/Credits.html";
		private SearchResult _focusedSearchResult;
		/// <summary>
		/// Stays true until the first nag timer completes. It only changes the one-docset delay,
		/// which is 12 minutes the first time and 6 after that.
		/// </summary>
		private bool _firstNag = true;
		/// <summary>
		/// Set by Initialize so that the first OpenUrl starts the nag timer, unless Initialize has
		/// already started it because there were no docsets.
		/// </summary>
		private bool _needsNagTrigger;
		private bool _needsNag;
		private Action _onBack;
		private Action _onForward;
		private bool _canForward;
		private bool _canBackward;
		/// <summary>
		/// Called by OpenUrl without a null check, so the view must assign it before any
		/// navigation.
		/// </summary>
		private Action<string> _onLoadUrl;
		private string _title;
		private string _status;

		public MainViewModel(IDocsetsManager docsetsManager,
												 IApplicationLifetime appLifetime,
												 ISearchEngine searchEngine,
												 IViewManager viewManager,
												 ILicenseSource licenseSource,
												 IExternalWebsiteLauncher websiteLauncher,
												 Func<AboutViewModel> aboutVmFactory,
												 Func<NagViewModel> nagVmFactory,
												 Func<AddContentViewModel> addContentVmFactory,
												 Func<ManageDocsetsViewModel> manageDocsetsVmFactory,
												 Func<SettingsViewModel> settingsVmFactory)
		{
			_docsetsManager = docsetsManager;
			_appLifetime = appLifetime;
			_searchEngine = searchEngine;
			_viewManager = viewManager;
			_licenseSource = licenseSource;
			_websiteLauncher = websiteLauncher;
			_aboutVmFactory = aboutVmFactory;
			_nagVmFactory = nagVmFactory;

			ContentTree = new ContentTree();
			ActiveKeywords = new SiObservableCollection<string>();
			SearchResults = new SiObservableCollection<SearchResult>();
			// OpenUrl ignores a URL equal to Url, so Welcome does nothing until NotifyUrlChange
			// records some other page.
			Url = WelcomeUrl;

			_addContentTabVm = new BackstageTabItemViewModel { Caption = "Add / Download", ViewModelFactory = addContentVmFactory };
			_manageDocsetsTabVm = new BackstageTabItemViewModel { Caption = "Manage", ViewModelFactory = manageDocsetsVmFactory };
			_settingsTabVm = new BackstageTabItemViewModel { Caption = "Settings", ViewModelFactory = settingsVmFactory };

			_backstageItems = new ObservableCollection<BackstageItemViewModel>
			{
				_addContentTabVm,
				_manageDocsetsTabVm,
				_settingsTabVm,
				new BackstageSeparatorItemViewModel(),
				new BackstageButtonItemViewModel
				{
					Caption = "Exit",
					KeyTip = "X",
					IsEnabled = true,
					ImageId = "AppResource:close",
					Action = () => Exit()
				}
			};

			CurrentBackstageTabItem = _addContentTabVm;
		}

		public async void Initialize()
		{
			// Awaited before the subscriptions and the docset count check, so both of them see the
			// loaded docsets.
			await _docsetsManager.Load();

			// SynchronizationContext.Current is read after the await resumes, so tree updates run
			// on whatever context called Initialize.
			_docsetsManager.WatchProperty(a => a.VisibleDocsets).ObserveOn(SynchronizationContext.Current).Subscribe(a => UpdateDocsetNodes());
			// The 50 ms throttle means that when focus moves quickly through several results, only
			// the last one is opened.
			this.WatchProperty(a => a.FocusedSearchResult).Throttle(TimeSpan.FromMilliseconds(50)).ObserveOn(SynchronizationContext.Current).Subscribe(OnFocusedSearchResultChanged);
			_searchTextSubject.Throttle(TimeSpan.FromMilliseconds(50)).ObserveOnUiThread().Subscribe(OnSearchTextChanged);

			_needsNagTrigger = true;

			// With no docsets at all, the 4-hour timer starts here instead of waiting for the
			// first navigation.
			if (!_docsetsManager.AllDocsets.Any())
			{
				TriggerNag();
			}
		}

		public void Exit()
		{
			_appLifetime.Exit();
		}

		/// <summary>
		/// Picks a delay from the docset count read at the start, then only sets _needsNag; the
		/// next OpenUrl shows the modal. For example, one docset waits 12 minutes on the first run
		/// and 6 minutes afterwards, two or more wait 3 minutes, and none waits 4 hours.
		/// </summary>
		private async void TriggerNag()
		{
			_needsNagTrigger = false;

			var docsets = _docsetsManager.AllDocsets.Count();

			switch (docsets)
			{
				case 0:
					await Task.Delay(TimeSpan.FromHours(4));
					break;

				case 1:
					await Task.Delay(TimeSpan.FromMinutes(_firstNag ? 12 : 6));
					break;

				default:
					await Task.Delay(TimeSpan.FromMinutes(3));
					break;
			}

			_needsNag = true;
			_firstNag = false;
		}

		public ObservableCollection<BackstageItemViewModel> BackstageItems
		{
			get { return _backstageItems; }
		}

		public bool BackstageVisible
		{
			get { return _backstageVisible; }
			set { SetProperty(ref _backstageVisible, nameof(BackstageVisible), value); }
		}

		public BackstageTabItemViewModel CurrentBackstageTabItem
		{
			get { return _currentBackstageTabItem; }
			set { SetProperty(ref _currentBackstageTabItem, nameof(CurrentBackstageTabItem), value); }
		}

		public string Url { get; private set; }

		public ContentTree ContentTree { get; private set; }

		public ITreeNodeViewModel SelectedNode
		{
			get { return _selectedNode; }
			set { SetProperty(ref _selectedNode, nameof(SelectedNode), value); }
		}

		private void UpdateDocsetNodes()
		{
			// Replaces every node with a new DocsetNode built from VisibleDocsets, so nodes added
			// earlier by DocsetInstalled are rebuilt as well.
			ContentTree.ChildNodes.ReplaceAll(_docsetsManager.VisibleDocsets.Select(a => new DocsetNode(this, a)));
		}

		public IViewModel BackstageViewModel
		{
			get { return _backstageViewModel; }
			set { SetProperty(ref _backstageViewModel, nameof(BackstageViewModel), value); }
		}

		public void DocsetInstalled(Docset docset)
		{
			// Appends a node without checking VisibleDocsets. The next VisibleDocsets change
			// rebuilds the whole list.
			var docsetNode = new DocsetNode(this, docset);
			ContentTree.ChildNodes.Add(docsetNode);
		}

		public string StatusMessage
		{
			get { return _statusMessage; }
			set { SetProperty(ref _statusMessage, nameof(StatusMessage), value); }
		}

		public int Progress
		{
			get { return _progress; }
			set { SetProperty(ref _progress, nameof(Progress), value); }
		}

		public async void OpenUrl(string url)
		{
			// Returns before any nag handling, so re-opening the current page never shows the
			// modal.
			if (Url == url)
				return;

			if (_needsNagTrigger)
				TriggerNag();

			// Because of the short-circuiting &&, the license is fetched only when a nag is due.
			// The modal appears when there is no license or when GetData returns any other value
			// than the one compared here.
			if (_needsNag && (await _licenseSource.GetLicenseAsync() == null || _licenseSource.GetData(78) != 225))
			{
				_viewManager.ShowModalView(_nagVmFactory);
				_needsNag = false;
				// Restarts the timer after the modal has been shown, now using the delays for
				// later runs because _firstNag is false.
				TriggerNag();
			}

			OnLoadUrl(url);
		}

		/// <summary>
		/// Pairs a URL with an opaque scroll state object. Both are fixed when the object is
		/// constructed.
		/// </summary>
		public class PageInfo
		{
			public PageInfo(string url)
			{
				Url = url;
			}

			public PageInfo(string url, object scrollState)
			{
				Url = url;
				ScrollState = scrollState;
			}

			public string Url { get; private set; }
			public object ScrollState { get; private set; }
		}

		public Action<string> OnLoadUrl
		{
			get { return _onLoadUrl; }
			set
			{
				_onLoadUrl = value;
			}
		}

		public Action OnBack
		{
			get { return _onBack; }
			set { _onBack = value; }
		}
		public Action OnForward
		{
			get { return _onForward; }
			set { _onForward = value; }
		}

		public bool CanForward
		{
			get { return _canForward; }
			set { SetProperty(ref _canForward, nameof(CanForward), value); }
		}

		public bool CanBackward
		{
			get { return _canBackward; }
			set { SetProperty(ref _canBackward, nameof(CanBackward), value); }
		}

		/// <summary>
		/// The view reports a completed navigation here. Url changes without a property-change
		/// notification, and it is the value OpenUrl compares against.
		/// </summary>
		public void NotifyUrlChange(string url)
		{
			if (Url == url)
				return;

			Url = url;

			Serilog.Log.Information("Url has changed to {Url}", url);
		}

		public string Title
		{
			get { return _title; }
			set { SetProperty(ref _title, nameof(Title), value); }
		}

		public string Status
		{
			get { return _status; }
			set { SetProperty(ref _status, nameof(Status), value); }
		}

		/// <summary>
		/// Does nothing until the view has set OnForward. The same holds for NavBackward and
		/// OnBack.
		/// </summary>
		public void NavForward()
		{
			_onForward?.Invoke();
		}

		public void NavBackward()
		{
			_onBack?.Invoke();
		}

		public void ShowAddDocsets()
		{
			CurrentBackstageTabItem = _addContentTabVm;
			BackstageVisible = true;
		}

		public void ShowManageDocsets()
		{
			CurrentBackstageTabItem = _manageDocsetsTabVm;
			BackstageVisible = true;
		}

		public void Buy()
		{
			_websiteLauncher.OpenPage(@"https://shop.example/buy");
		}

		public void Welcome()
		{
			OpenUrl(WelcomeUrl);
		}

		public void OpenCredits()
		{
			OpenUrl(CreditsUrl);
		}

		public void AboutVelocity()
		{
			_viewManager.ShowModalView(_aboutVmFactory);
		}

		public string SearchText
		{
			get { return _searchText; }
			set
			{
				// Compared with the raw value, before any keyword prefix is removed.
				if (_searchText == value)
					return;

				// Text before a colon is read as a docset keyword. For example, "Py:list" gives
				// the keyword "py"; if a docset matches it, ActiveKeywords becomes ["py"] and the
				// stored text becomes "list". With no match the keywords are cleared and "Py:list"
				// is kept whole. A colon at index 0 is ignored, and value must not be null.
				var colonIndex = value.IndexOf(':');

				if (colonIndex > 0)
				{
					var keyword = value.Substring(0, colonIndex).ToLowerInvariant();
					UpdateActiveKeywords(new[] { keyword });

					if (keyword.Length > 0 && ActiveKeywords.Count > 0)
					{
						value = value.Substring(colonIndex + 1);
					}
				}

				SetProperty(ref _searchText, nameof(SearchText), value);
				_searchTextSubject.OnNext(_searchText);
			}
		}

		/// <summary>
		/// Parses the _searchText field, which holds the latest stored text when the throttle
		/// fires.
		/// </summary>
		private void OnSearchTextChanged(string searchText)
		{
			ExecuteSearch(new BasicSearchTextParser(_searchText).Parse());
		}

		public string FindText
		{
			get { return _findText; }
			set { SetProperty(ref _findText, nameof(FindText), value); }
		}

		public SiObservableCollection<string> ActiveKeywords { get; set; }

		public void SetSearchRequest(SearchRequest searchRequest)
		{
			if (searchRequest == null)
				return;

			// Duplicates are dropped before the keywords become ActiveKeywords.
			UpdateActiveKeywords(searchRequest.Keywords.Distinct().ToArray());
			ExecuteSearch(searchRequest);
			// Assigning SearchText also pushes the text through the throttled subject, so another
			// search built from the parsed text follows about 50 ms later.
			SearchText = searchRequest.Search;
		}

		public void SetActiveKeywords(string[] keywords)
		{
			keywords = keywords.Distinct().ToArray();
			UpdateActiveKeywords(keywords);
			// Searches with the raw _searchText and the new keywords, without going through the
			// parser.
			ExecuteSearch(new SearchRequest(_searchText, keywords));
		}

		private void UpdateActiveKeywords(string[] keywords)
		{
			// Keywords are compared with each docset's lowercased Keyword without lowercasing them
			// here, so callers must pass lowercase keywords.
			var keywordIds = keywords
				.SelectMany(a => _docsetsManager.AllDocsets.Where(d => d.Keyword.ToLowerInvariant() == a).Select(d => d.Key))
				.ToArray();

			if (keywordIds.Length == 0)
			{
				_docsetsManager.ClearContextVisibleDocsets();
				ActiveKeywords.Clear();
			}
			else
			{
				_docsetsManager.SetContextVisibleDocsets(keywordIds);
				// Once any keyword matches, all of the given keywords are listed, including those
				// that matched nothing. For example, ["py","zz"] where only "py" matches gives
				// ActiveKeywords ["py","zz"].
				ActiveKeywords.ReplaceAll(keywords);
			}
		}

		/// <summary>
		/// Merges overlapping calls. Suppose A is being searched when B and then C arrive: each of
		/// them overwrites _pendingRequest and returns. When A finishes, _pendingRequest is C, not
		/// A, so the loop runs again with C. B is never searched, and A's results are discarded.
		/// </summary>
		private async void ExecuteSearch(SearchRequest searchRequest)
		{
			var hasPending = _pendingRequest != null;

			_pendingRequest = searchRequest;

			// If we already have a pending request, no need to run ours.
			// Once the other request has completed, it will run this stuff.
			if (hasPending)
				return;

			List<SearchResult> searchResults;

			do
			{
				// Always get the most recent request
				searchRequest = _pendingRequest;

				// An empty search skips the engine and clears the results below. Search must not
				// be null.
				if (searchRequest.Search.Length == 0)
				{
					searchResults = null;
				}
				else
				{
					// Task.Run keeps the engine off the calling thread, and the await resumes on
					// the captured context.
					searchResults = await Task.Run(() => _searchEngine.GetResults(_docsetsManager.AllDocsets, searchRequest));
				}
			}
			while (_pendingRequest != searchRequest);

			// Reset
			_pendingRequest = null;

			if (searchResults == null)
			{
				SearchResults.Clear();

				// With a keyword active but no search text, the first tree node is selected and
				// opened. It is queued to the UI thread so this happens after the tree has been
				// refreshed. The tree is empty when the keyword's docset has been removed since.
				if (ActiveKeywords.Count > 0)
				{
					UiThread.Queue(() =>
					{
						// The tree is empty when the keyword's docset has been removed since the
						// search started.
						if (ContentTree.ChildNodes.Count == 0)
							return;
						SelectedNode = ContentTree.ChildNodes[0];
						SelectedNode.Click();
					});
				}
			}
			else
			{
				SearchResults.ReplaceAll(searchResults);
			}
		}

		public SiObservableCollection<SearchResult> SearchResults { get; private set; }

		public SearchResult FocusedSearchResult
		{
			get { return _focusedSearchResult; }
			set { SetProperty(ref _focusedSearchResult, nameof(FocusedSearchResult), value); }
		}

		private void OnFocusedSearchResultChanged(SearchResult searchResult)
		{
			// A null focus, such as when the list is cleared, opens nothing.
			if (searchResult != null)
			{
				OpenUrl(searchResult.GetAbsoluteUrl());
			}
		}

		public void ClearSearchContext()
		{
			// Removes the keyword filter and then searches again on the plain text, so results
			// cover all docsets. Nothing runs when the text is empty.
			ActiveKeywords.Clear();
			_docsetsManager.ClearContextVisibleDocsets();

			if (!string.IsNullOrEmpty(_searchText))
			{
				ExecuteSearch(new BasicSearchTextParser(_searchText).Parse());
			}
		}
	}
}
