/*
 * Tests Newtonsoft.Json converters: both string converters write a long as a JSON string, and
 * NumericDictionaryConverter writes dictionary keys as numbers or enum-member names and reads them
 * back.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xunit;

namespace BraroNia.Services.Core.Tests
{
    public class ConvertersTests
    {
        [Fact]
        public void LongsAreWrittenAsStrings()
        {
            Assert.Equal("\"5\"", JsonConvert.SerializeObject(5L, new LongToStringConverter()));
            Assert.Equal("\"5\"", JsonConvert.SerializeObject(5L, new ValueToStringConverter()));
        }

        [Fact]
        public void NumericDictionaryConverterRoundTripsNumericAndEnumKeys()
        {
            var converter = new NumericDictionaryConverter();
            var ints = new Dictionary<int, string> { [1] = "a", [-2] = "b" };
            var json = JsonConvert.SerializeObject(ints, converter);
            // The expected text follows the dictionary's enumeration order, 1 then -2, and keeps
            // the minus sign on the key.
            Assert.Equal("{\"1\":\"a\",\"-2\":\"b\"}", json);
            Assert.Equal(ints, JsonConvert.DeserializeObject<Dictionary<int, string>>(json, converter));

            var enums = new Dictionary<SdkErrorCode, int> { [SdkErrorCode.NetworkIssue] = 1 };
            Assert.Equal("{\"NetworkIssue\":1}", JsonConvert.SerializeObject(enums, converter));
            // Reading enum keys is expected to ignore case: networkissue comes back as
            // NetworkIssue.
            Assert.Equal(enums, JsonConvert.DeserializeObject<Dictionary<SdkErrorCode, int>>("{\"networkissue\":1}", converter));

            // A byte-keyed dictionary shows that key types other than int are handled.
            Assert.Equal(new Dictionary<byte, int> { [1] = 2 },
                JsonConvert.DeserializeObject<Dictionary<byte, int>>("{\"1\":2}", converter));
        }

        /// <summary>
        /// The converter must reject a non-numeric key, and also "1" and "01", which both denote 1;
        /// ThrowsAny accepts any JsonException subtype.
        /// </summary>
        [Theory]
        [InlineData("{\"x\":1}")]
        [InlineData("{\"1\":1,\"01\":2}")]
        public void NumericDictionaryConverterRejectsBadKeys(string json)
        {
            Assert.ThrowsAny<JsonException>(() =>
                JsonConvert.DeserializeObject<Dictionary<int, int>>(json, new NumericDictionaryConverter()));
        }
    }
}
