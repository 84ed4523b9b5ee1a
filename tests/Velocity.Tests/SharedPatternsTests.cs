using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velocity.Shared.Services;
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
    }
}
