/*
 * Maintains searchable docsets keyed by integer. It can update them with index versions, add,
 * remove and enable them, and run a search request over given docsets. WhenDocsetIndexed publishes
 * integer pairs for indexed docsets.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Velocity.Shared.Models;
using Velocity.Shared.Support;

namespace Velocity.Shared.Services
{
    public interface ISearchEngine
    {
        Task UpdateDocsetsAsync(IEnumerable<Tuple<Docset, int>> docsetsWithVersion);
        Task AddDocsetAsync(Docset docset);
        Task RemoveDocsetAsync(int key);
        void SetEnabledDocsets(int[] keys);
        List<SearchResult> GetResults(IEnumerable<Docset> docsets, SearchRequest searchRequest);
        IObservable<Tuple<int, int>> WhenDocsetIndexed { get; }
    }
}
