/*
 * Pins the hex and Base64 outputs of the MD5 helper for fixed input, with and without an extra
 * argument of 2, and an empty result for a missing file.
 */
using Xunit;

namespace BraroNia.Services.Core.Tests
{
    public class Md5Tests
    {
        [Fact]
        public void HashesStringsAndFiles()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5.GetHashFromString("abc"));
            Assert.Equal("af5da9f45af7a300e3aded972f8ff687", MD5.GetHashFromString("abc", 2));
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg", MD5.GetBase64HashFromString("abc"));
            Assert.Equal("", MD5.GetHashFromFile("no-such-file"));
        }
    }
}
