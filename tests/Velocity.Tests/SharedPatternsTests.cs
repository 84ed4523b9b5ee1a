using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Velocity.Shared.Framework;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;
using Xunit;

namespace Velocity.Tests
{
    public class SharedPatternsTests
    {
        [Fact]
        public async Task RetriesWhileOnErrorAgrees()
        {
            int calls = 0;
            var errors = new List<Exception>();

            int result = await Patterns.OptionalRetryAsync(async () =>
            {
                await Task.Yield();
                if (++calls < 3)
                    throw new InvalidOperationException("try " + calls);
                return 42;
            }, e => { errors.Add(e); return true; });

            Assert.Equal(42, result);
            Assert.Equal(new[] { "try 1", "try 2" }, errors.ConvertAll(e => e.Message));
        }

        [Fact]
        public async Task DeclinedRetryEndsInOperationCanceled()
        {
            var failure = new InvalidOperationException("offline");
            int calls = 0;

            var generic = await Assert.ThrowsAsync<OperationCanceledException>(() =>
                Patterns.OptionalRetryAsync<int>(() => { calls++; throw failure; }, e => false));
            Assert.Same(failure, generic.InnerException);

            await Assert.ThrowsAsync<OperationCanceledException>(() =>
                Patterns.OptionalRetryAsync(() => { calls++; return Task.FromException(failure); }, e => false));
            Assert.Equal(2, calls);
        }

        [Fact]
        public void WatchingAPropertyThroughChangingSourcesFollowsOnlyTheLatest()
        {
            var sources = new Subject<BackgroundActivityViewModel>();
            var first = new BackgroundActivityViewModel { Status = "first" };
            var second = new BackgroundActivityViewModel { Status = "second" };
            var seen = new List<string>();
            using (sources.WatchProperty(a => a.Status).Subscribe(seen.Add))
            {
                sources.OnNext(first);
                sources.OnNext(second);
                first.Status = "first changed";
                second.Status = "second changed";
            }

            Assert.Equal(new[] { "first", "second", "second changed" }, seen);
        }

        [Fact]
        public void AdapterMovesItemsToTheirNewIndexAndDestroysTheTargetsOfRemovedItems()
        {
            var source = new ObservableCollection<string> { "a", "b", "c", "d" };
            var adapter = new UpperCaseAdapter();
            adapter.Connect(source);

            source.Move(0, 2);
            Assert.Equal(new[] { "B", "C", "A", "D" }, adapter.Targets);
            source.RemoveAt(0);
            Assert.Equal(new[] { "B" }, adapter.Destroyed);
            source.Clear();
            Assert.Equal(new[] { "A", "B", "C", "D" }, adapter.Destroyed.OrderBy(a => a));
        }

        private class UpperCaseAdapter : TransformCollectionChangedAdapterBase<string, string>
        {
            public readonly List<string> Targets = new List<string>();
            public readonly List<string> Destroyed = new List<string>();

            protected override string Create(string source) => source.ToUpperInvariant();
            protected override void Destroy(string target) => Destroyed.Add(target);
            protected override void BeginUpdate() { }
            protected override void Insert(int index, string item) => Targets.Insert(index, item);
            protected override void Remove(int index, string item) => Targets.RemoveAt(index);
            protected override void Set(int index, string item) => Targets[index] = item;
            protected override void Clear() => Targets.Clear();
            protected override void EndUpdate() { }
        }
    }
}
