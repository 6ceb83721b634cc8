/*
 * Tests Result and Failure. Unwrap gives the Ok value or throws ResultException carrying the
 * error, UnwrapOr falls back, and Map transforms only Ok. FromHttpRequest turns a task's value or
 * exception into Ok or Err, and Failure's ToString is checked with and without an exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace BraroNia.Services.Core.Tests
{
    public class ResultTests
    {
        [Fact]
        public void OkAndErrUnwrapAndMap()
        {
            var ok = Result<int, string>.Ok(2);
            Assert.True(ok.IsOk());
            Assert.Equal(2, ok.UnwrapOr(9));
            Assert.Equal(4, ok.Map(x => x * 2).Unwrap());

            var err = Result<int, string>.Err("bad");
            Assert.False(err.IsOk());
            Assert.Equal(9, err.UnwrapOr(9));
            Assert.Equal("bad", Assert.Throws<Result<int, string>.ResultException>(() => err.Unwrap()).Error);
            // The mapping function throws if it is called, so this passes only if Map leaves an
            // Err alone and keeps its error.
            var mapped = err.Map<int>(_ => throw new InvalidOperationException("func called"));
            Assert.False(mapped.IsOk());
            Assert.Equal("bad", mapped.Error);
        }

        [Fact]
        public async Task FromHttpRequestGivesOkOrErr()
        {
            var ok = await Result.FromHttpRequest<List<int>, HttpRequestException>(Task.FromResult(new List<int> { 1 }));
            Assert.Equal(new List<int> { 1 }, ok.Unwrap());

            var error = new HttpRequestException("down");
            // Assert.Same requires the Err to hold the exact exception the task faulted with, not
            // a wrapper.
            var err = await Result.FromHttpRequest<List<int>, HttpRequestException>(Task.FromException<List<int>>(error));
            Assert.False(err.IsOk());
            Assert.Same(error, err.Error);
        }

        [Fact]
        public void FailureToStringAddsTheExceptionWhenThereIsOne()
        {
            // Failure`1 is .NET's name for a generic type with one parameter; with no Error the
            // text is expected to read unknown error and then add the exception's message on its
            // own line.
            Assert.Equal("Failure`1: bad\r\n", new Failure<string> { Error = "bad" }.ToString());
            Assert.Equal("Failure`1: unknown error\r\nboom\r\n",
                new Failure<string> { Exception = new Exception("boom") }.ToString());
        }
    }
}
