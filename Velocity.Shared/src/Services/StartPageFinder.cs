/*
 * Finds a docset's start page. The Info.plist under Contents is read first, and its
 * dashIndexFilePath wins when it is set. Otherwise a list of known candidate paths, with
 * index.html put first, is handed to the docset's resource reader, which picks the first one
 * present.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Velocity.Shared.Services
{
	public class StartPageFinder : IStartPageFinder
	{
		private readonly IPlistProvider _plistProvider;
		private readonly IResourceFileStrategy _rfs;

		private const string KeyDashIndexFilePath = "dashIndexFilePath";
		private const string KeyDashDocSetFamily = "DashDocSetFamily";

		/// <summary>
		/// Candidate start pages in priority order; each call copies the list before adjusting it,
		/// so this shared static list stays unchanged.
		/// </summary>
		private static readonly List<string> PathsToTry;
		private static readonly HashSet<string> FirstIndexPlatforms;

		public StartPageFinder(IResourceFileStrategy rfs)
		{
			_rfs = rfs;
			_plistProvider = Platform.PListProvider;
		}

		public async Task<string> GetStartPageUrl(string folder)
		{
			// Keys are read with GetStringOrNull, so a missing dashIndexFilePath yields null and
			// falls through to the candidate search.
			IDictionary<string, object> plist = _plistProvider.GetPlist(Path.Combine(folder, @"Contents\Info.plist"));
			string start = plist.GetStringOrNull(KeyDashIndexFilePath);

			// One stored start path with a doubled slash is rewritten to its single-slash form
			// before it is returned.
			if (start == "www.tornadoweb.org/en/stable//index.html")
			{
				start = "www.tornadoweb.org/en/stable/index.html";
			}

			if (start != null)
			{
				return start;
			}

			string platformFamily = plist.GetStringOrNull("DocSetPlatformFamily");
			plist.GetStringOrNull(KeyDashDocSetFamily);

			List<string> pathsToTry = new List<string>(PathsToTry);

			// For the c platform family the two cpp.html candidates are dropped and their c.html
			// counterparts are appended at the end, so they are tried last.
			if (platformFamily == "c")
			{
				pathsToTry.Remove("output/en/cpp.html");
				pathsToTry.Remove("output/en.cppreference.com/w/cpp.html");
				pathsToTry.Add("output/en/c.html");
				pathsToTry.Add("output/en.cppreference.com/w/c.html");
			}

			// index.html is inserted after the family changes, so it is always tried first.
			pathsToTry.Insert(0, "index.html");

			// The reader is disposed as soon as the lookup returns.
			using (IResourceFileReader reader = await _rfs.OpenAsync(folder))
			{
				return reader.FindFirstMatch(pathsToTry);
			}
		}

		/// <summary>
		/// The static constructor fills both lookup tables once, before the first instance is used.
		/// </summary>
		static StartPageFinder()
		{
			PathsToTry = new List<string>
			{
				"dash-browse-index.html",
				"prototypejs/index.html",
				"sqlite/index.html",
				"documentation/Cocoa/Reference/Foundation/ObjC_classic/_index.html",
				"documentation/ToolsLanguages/Conceptual/Xcode_User_Guide/000-About_Xcode/about.html",
				"documentation/IDEs/Conceptual/xcode_quick_start/index.html",
				"package-detail.html",
				"docs/reference/packages.html",
				"Arduino/index.html",
				"output/en.cppreference.com/w/cpp.html",
				"output/en/cpp.html",
				"clojure/api-index.html",
				"developer.anscamobile.com/reference/index.html",
				"docs.coronalabs.com/api/index.html",
				"developer.mozilla.org/en/CSS/CSS_Reference.html",
				"developer.mozilla.org/en-US/docs/CSS/CSS_Reference.html",
				"api/overview-summary.html",
				"haskell/index.html",
				"developer.mozilla.org/en/HTML/HTML5.html",
				"developer.mozilla.org/en/JavaScript/Reference.html",
				"developer.mozilla.org/en/JavaScript/Reference.html",
				"www.lua.org/manual/5.2/index.html",
				"www.lua.org/manual/5.1/index.html",
				"www.lua.org/manual/5.3/index.html",
				"nodejs/api/documentation.html",
				"nodejs/api/api/documentation.html",
				"perldoc-html/index-functions-by-cat.html",
				"res/index.html",
				"genindex-all.html",
				"topics/introduction.html",
				"introduction.html",
				"api.rubyonrails.org/files/RDOC_MAIN_rdoc.html",
				"scala/package.html",
				"akka/package.html",
				"docs/welcome.html",
				"developer.mozilla.org/en/XSLT/Elements.html",
				"developer.mozilla.org/en/XUL_Reference.html",
				"genindex.html",
				"html/classes.html",
				"html/qtdoc/classes.html",
				"api.jquery.com/index.html",
				"helphelp.html",
				"partials/guide/index.html",
				"elisp/index.html",
				"docs/right-pane.html",
				"doc/man_index.html",
				"docs.go-mono.com/monoroot.html",
				"api/index.html",
				"mongo/genindex.html",
				"HyperSpec/HyperSpec/Front/index.htm",
				"api.jqueryui.com/category/all/index.html",
				"golang.org/ref/index.html",
				"documentation/ToolsLanguages/Conceptual/Xcode_Overview/About_Xcode/about.html"
			};

			FirstIndexPlatforms = new HashSet<string>
			{
				"cappuccino",
				"cocos2dx",
				"underscore",
				"backbone",
				"coffee",
				"appledoc",
				"doxy",
				"gl2",
				"gl3",
				"gl4",
				"sparrow",
				"cocos2d",
				"codeigniter",
				"django",
				"joomla",
				"symfony",
				"kobold2d",
				"mysql",
				"psql",
				"typo3",
				"twisted",
				"zend",
				"glib"
			};
		}
	}
}
