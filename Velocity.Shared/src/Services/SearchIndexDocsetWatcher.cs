/*
 * Keeps the search engine in step with the docset manager. Start waits for docsets to load, then
 * subscribes to index completions and to changes in all and visible docsets, and finally sends
 * every docset with its index version to the engine. Each change to the full list is diffed
 * against the last known key set to add or remove docsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
	public class SearchIndexDocsetWatcher : IStartable
	{
		private readonly IDocsetsManager _docsetsManager;
		private readonly ISearchEngine _searchEngine;
		private HashSet<int> _docsetKeys;

		public SearchIndexDocsetWatcher(IDocsetsManager docsetsManager, ISearchEngine searchEngine)
		{
			_docsetsManager = docsetsManager;
			_searchEngine = searchEngine;
		}

		public async void Start()
		{
			await _docsetsManager.WaitForLoad();
			_searchEngine.WhenDocsetIndexed.Subscribe(OnDocsetIndexed);
			// The key snapshot is taken before AllDocsets is watched, since OnAllDocsetsChanged
			// diffs against it.
			_docsetKeys = new HashSet<int>(_docsetsManager.AllDocsets.Select(a => a.Key));
			_docsetsManager.WatchProperty(a => a.AllDocsets).Subscribe(OnAllDocsetsChanged);
			_docsetsManager.WatchProperty(a => a.VisibleDocsets).Subscribe(OnVisibleDocsetsChanged);
			await _searchEngine.UpdateDocsetsAsync(_docsetsManager.AllDocsets.Select(a => Tuple.Create(a, _docsetsManager.GetIndexVersion(a))));
		}

		private void OnAllDocsetsChanged(IEnumerable<Docset> docsets)
		{
			IList<Docset> docsetArray = docsets as IList<Docset> ?? docsets.ToList();
			HashSet<int> oldDocsetKeys = _docsetKeys;
			_docsetKeys = new HashSet<int>(docsetArray.Select(a => a.Key));
			// Example: old keys {1,2} and new {2,3} index docset 3 and remove docset 1; ExceptWith
			// then leaves only the removed keys in the old set.
			List<int> docsetsToIndex = _docsetKeys.Where(a => !oldDocsetKeys.Contains(a)).ToList();
			oldDocsetKeys.ExceptWith(_docsetKeys);

			foreach (int key in oldDocsetKeys)
			{
				_searchEngine.RemoveDocsetAsync(key);
			}

			Dictionary<int, Docset> docsetsByKey = docsetArray.ToDictionary(a => a.Key);

			foreach (var docset in docsetsToIndex.Select(a => docsetsByKey[a]))
			{
				_searchEngine.AddDocsetAsync(docset);
			}
		}

		private void OnVisibleDocsetsChanged(IEnumerable<Docset> docsets)
		{
			_searchEngine.SetEnabledDocsets(docsets.Select(a => a.Key).ToArray());
		}

		private void OnDocsetIndexed(Tuple<int, int> docsetWithVersion)
		{
			_docsetsManager.NotifyIndexComplete(docsetWithVersion.Item1, docsetWithVersion.Item2);
		}
	}
}
