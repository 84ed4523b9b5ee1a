using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Miscellaneous;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Velocity.Shared.Support;
using Directory =Lucene.Net.Store.Directory;
using Nito.AsyncEx;
using Velocity.Shared.Framework;
using DirectoryInfo=System.IO.DirectoryInfo;
using File=System.IO.File;
using FileStream=System.IO.FileStream;
using Path=System.IO.Path;
using StringReader=System.IO.StringReader;

namespace Velocity.Shared.WinDesktop.Services
{
	/// <summary>
	/// Full-text index of docset entries; all writes go through one shared, reference-counted
	/// IndexWriter.
	/// </summary>
	public class LuceneSearchEngine : ISearchEngine
	{
		/// <summary>
		/// Docsets indexed with a lower version are rebuilt by UpdateDocsetsAsync; raising this
		/// forces a full reindex.
		/// </summary>
		const int IndexVersion = 5;
		readonly PerFieldAnalyzerWrapper _analyzer;
		readonly Directory _directory;
        readonly ISubject<Tuple<int,int>> _whenDocsetIndexed = Subject.Synchronize(new Subject<Tuple<int,int>>());
		readonly object _writerLock = new object();
		RefCountDisposable _writerDisposable;
		IndexWriter _indexWriter;
		Filter _filter;
		readonly Queue<Action> _pendingOperations = new Queue<Action>();
		Task _queueProcessor;

		public LuceneSearchEngine(IFolderService folderService)
		{
			// Each query term becomes its own clause, so long searches must not hit Lucene's
			// default clause limit.
			BooleanQuery.MaxClauseCount = int.MaxValue;

			_analyzer = new PerFieldAnalyzerWrapper(new StandardAnalyzer(LuceneVersion.LUCENE_48),
			// Entry names use their own analyzer; ParseQuery tokenizes searches with the same
			// field so query terms match indexed terms.
				new Dictionary<string, Analyzer> { { "Name", new IdentifierAnalyzer() } });

			var indexFolder = folderService.GetFolder(FolderId.Home);
			var indexPath = Path.Combine(indexFolder.Path, "Index");

			_directory = FSDirectory.Open(new DirectoryInfo(indexPath));
            ActivityTracker = new NullBackgroundActivityTracker();
		}

	    public IBackgroundActivityTracker ActivityTracker { get; set; }

	    public Task UpdateDocsetsAsync(IEnumerable<Tuple<Docset, int>> docsetsWithVersion)
		{
			return Task.Run(() =>
			{
				using (ActivityTracker.BeginActivity("Upgrading search index"))
				{
					using (CreateIndexWriter())
					{
						var docsetsToReindex = from t in docsetsWithVersion
											   where t.Item2 < IndexVersion
											   select t;
						// Safe to run in parallel because IndexWriter accepts concurrent adds and
						// deletes.
						Parallel.ForEach(docsetsToReindex, t =>
						{
							using (AppLog.ActionScope("LuceneSearchEngine", "UpdateDocset", t.Item1.Key.ToString(CultureInfo.InvariantCulture)))
							{
								// Delete before add so a reindexed docset never ends up with
								// duplicate entries.
								RemoveDocset(_indexWriter, t.Item1.Key);
								AddDocset(_indexWriter, t.Item1);
							}
						});
					}
				}
			});
		}

		/// <summary>
		/// Returns at once; the work runs later, in queue order, on the background processor.
		/// </summary>
		public Task AddDocsetAsync(Docset docset)
		{
			lock (_pendingOperations)
			{
				_pendingOperations.Enqueue(() =>
				{
					using (ActivityTracker.BeginActivity($"Indexing {docset.Name}"))
					using (AppLog.ActionScope("LuceneSearchEngine", "AddDocset", docset.Key.ToString(CultureInfo.InvariantCulture)))
						AddDocset(_indexWriter, docset);
				});

				// Checked under the same lock the processor uses to clear itself, so exactly one
				// processor runs at a time.
				if (_queueProcessor == null)
					StartQueueProcessor();
			}

			return TaskConstants.Completed;
		}

		public Task RemoveDocsetAsync(int key)
		{
			lock (_pendingOperations)
			{
				_pendingOperations.Enqueue(() =>
				{
					using (ActivityTracker.BeginActivity("Cleaning Index"))
					using (AppLog.ActionScope("LuceneSearchEngine", "RemoveDocset", key.ToString(CultureInfo.InvariantCulture)))
						RemoveDocset(_indexWriter, key);
				});

				if (_queueProcessor == null)
					StartQueueProcessor();
			}

			return TaskConstants.Completed;
		}

		void StartQueueProcessor()
		{
			_queueProcessor = Task.Run(() =>
			{
				using (CreateIndexWriter())
				{
					// The writer stays open until the queue drains, so a burst of operations
					// shares one commit.
					for (;;)
					{
						Action nextOperation;

						lock (_pendingOperations)
						{
							if (_pendingOperations.Count == 0)
							{
								// Cleared inside the lock so an enqueue after this point starts a
								// fresh processor.
								_queueProcessor = null;
								break;
							}

							nextOperation = _pendingOperations.Dequeue();
						}

						// A failed operation is dropped; the ones queued after it still run.
						try { nextOperation(); }
						catch (Exception) { }
					}
				}
			});
		}

		void AddDocset(IndexWriter indexWriter, Docset docset)
		{
			var items = from et in docset.EntryTypes
						from e in docset.GetEntriesForType(et)
						where e.Path != null
						select Tuple.Create(docset, et, e);

			foreach (var item in items)
			{
				var doc = new Document();
				doc.Add(new TextField("Name", item.Item3.Name, Field.Store.YES));
				doc.Add(new Int32Field("DocsetKey", item.Item1.Key, Field.Store.YES));
				doc.Add(new StoredField("EntryType", item.Item2.EntryType));
				doc.Add(new StoredField("Path", item.Item3.Path));
				indexWriter.AddDocument(doc);
			}

            // Reports the docset as indexed at the current version, e.g. (12, 4).
            _whenDocsetIndexed.OnNext(Tuple.Create(docset.Key, IndexVersion));
		}

		void RemoveDocset(IndexWriter indexWriter, int key)
		{
			// The key is matched as a numeric range of one value, like the Int32Field written in AddDocset.
			indexWriter.DeleteDocuments(NumericRangeQuery.NewInt32Range("DocsetKey", key, key, true, true));
            // Version 0 means the docset is no longer in the index.
            _whenDocsetIndexed.OnNext(Tuple.Create(key, 0));
		}

		public void SetEnabledDocsets(int[] keys)
		{
			_filter = new DocsetsFilter(keys);
		}

		/// <summary>
		/// Returns a handle to a shared writer; the writer is committed and disposed when the last
		/// handle is released.
		/// </summary>
		IDisposable CreateIndexWriter()
		{
			lock (_writerLock)
			{
				if (_indexWriter != null)
					return _writerDisposable.GetDisposable();

				_indexWriter = new IndexWriter(_directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, new LimitTokenCountAnalyzer(_analyzer, 25000)));
					var writerDisposable = _writerDisposable = new RefCountDisposable(Disposable.Create(() =>
				{
					lock (_writerLock)
					{
						_indexWriter.Commit();
						_indexWriter.Dispose();
						_writerDisposable = null;
						_indexWriter = null;
					}
				}));

				try
				{
					return _writerDisposable.GetDisposable();
				}
				finally
				{
					// Drops the creator's own reference so only the returned handle keeps the
					// writer alive.
					writerDisposable?.Dispose();
				}
			}
		}

		IEnumerable<Query> ParseQuery(string query)
		{
			using (var tokenStream = _analyzer.GetTokenStream("Name", new StringReader(query)))
			{
				tokenStream.Reset();
				while (tokenStream.IncrementToken())
				{
					var termAttribute = tokenStream.GetAttribute<Lucene.Net.Analysis.TokenAttributes.ICharTermAttribute>();

					var term = new Term("Name", termAttribute.ToString());
					yield return new TermQuery(term);
				}
				tokenStream.End();
			}
		}

		public List<SearchResult> GetResults(IEnumerable<Docset> docsets, SearchRequest searchRequest)
		{
			var docsetList = (docsets as IList<Docset>) ?? docsets.ToList();

			// If the search names keywords, only docsets with those keywords are searched;
			// otherwise the enabled-docset filter applies.
			var filter = searchRequest.Keywords.Count > 0
				? new DocsetsFilter(docsetList.Where(a => searchRequest.Keywords.Contains(a.Keyword.ToLowerInvariant())).Select(a => a.Key).ToArray())
				: _filter;

			var docsetMap = docsetList.ToDictionary(a => a.Key);

			// At the first start the index is written only after the docsets load; until then nothing is found.
			if (!DirectoryReader.IndexExists(_directory))
				return new List<SearchResult>();

			using (var reader = DirectoryReader.Open(_directory))
			{
				var searcher = new IndexSearcher(reader);
				var query = new BooleanQuery();
				foreach (var subQuery in ParseQuery(searchRequest.Search))
					query.Add(subQuery, Occur.SHOULD);
				// At most 100 hits are returned.
				var scoreDocs = searcher.Search(query, filter, 100).ScoreDocs;

				return scoreDocs
					.Select(a => SearchResultFromDoc(docsetMap, searcher.Doc(a.Doc), a.Score))
					.Where(sr => sr != null)
					.ToList();
			}
		}

		static SearchResult SearchResultFromDoc(IReadOnlyDictionary<int, Docset> docsetsByKey, Document doc, float score)
		{
			var key = int.Parse(doc.Get("DocsetKey"));

			Docset docset;
			// Hits from docsets that are not passed in are dropped.
			if (!docsetsByKey.TryGetValue(key, out docset))
				return null;	// Shouldn't happen

			var entry = new DocsetEntry(docset, doc.Get("EntryType"), doc.Get("Name"), doc.Get("Path"));
			return new SearchResult(entry, score);
		}

	    public IObservable<Tuple<int, int>> WhenDocsetIndexed => _whenDocsetIndexed;
	}
}
