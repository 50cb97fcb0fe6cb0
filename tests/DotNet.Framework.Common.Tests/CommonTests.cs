/*
 * Unit tests for the shared helpers: the gzip round trip of Compressor, XML loading through
 * ConfigLoader, number splitting in DataHelper, and the static CacheHelper store. Test
 * parallelization is off for the whole assembly, so tests here and in the other test files that
 * change process-wide state do not run alongside each other. That state includes the thread
 * culture, the current directory, the settings files beside the tests and the static cache.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DotNet.Framework.Common.Tests {
    public class CompressorTests {
        [Fact]
        public void CompressThenDecompressGivesTheSameBytes() {
            // A long repeated run plus two multi-byte UTF-8 characters, so the round trip must
            // keep bytes above 0x7F intact.
            byte[] data = Encoding.UTF8.GetBytes(new string('a', 500) + "压缩");
            byte[] packed = Compressor.Compress(data);
            // The first two bytes must be the gzip header's identification bytes, so the output is
            // gzip framed and not a bare deflate stream.
            Assert.Equal(0x1f, packed[0]);
            Assert.Equal(0x8b, packed[1]);
            Assert.Equal(data, Compressor.Decompress(packed));
        }

        [Fact]
        public void DecompressOfBytesThatAreNotGzipThrows() {
            // ThrowsAny accepts any SystemException subtype, so the test does not fix which
            // exception a bad header raises.
            Assert.ThrowsAny<SystemException>(() => Compressor.Decompress(Encoding.ASCII.GetBytes("not gzip at all")));
        }
    }

    public class ConfigLoaderTests : TempFolderTests {
        [Fact]
        public void LoadReadsTheFileAndFetchesNoExternalEntity() {
            // The DOCTYPE names an external DTD on a loopback port, and Load must still parse the
            // document and return it.
            File.WriteAllText(dir + "a.xml", "<!DOCTYPE a SYSTEM \"http://127.0.0.1:9/none.dtd\"><a><b>1</b></a>");
            Assert.Equal("1", ConfigLoader.Load(dir + "a.xml").SelectSingleNode("/a/b").InnerText);
        }
    }

    public class DataHelperTests {
        [Fact]
        public void ParseNumSplitsTheLeadingNumberFromTheRest() {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            decimal? num;
            string rest;
            // The culture is changed only around the first call and put back in finally, so a
            // failing call cannot leave a comma-decimal culture on this thread for later tests.
            try {
                // A culture whose decimal separator is a comma.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // "12.5kg" must give 12.5 even though the current culture expects a comma, so the
                // number is read independently of the culture.
                DataHelper.ParseNum("12.5kg", out num, out rest);
            } finally {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal(12.5m, num);
            Assert.Equal("kg", rest);

            // With no leading number, num stays null and the whole input comes back as the rest.
            DataHelper.ParseNum("kg", out num, out rest);
            Assert.Null(num);
            Assert.Equal("kg", rest);

            // The overload that takes "right" gives a null number and an empty rest for "12kg".
            DataHelper.ParseNum("right", "12kg", out num, out rest);
            Assert.Null(num);
            Assert.Equal("", rest);
        }

        [Fact]
        public void RemoveNumberAndRemoveNotNumberKeepTheOtherPart() {
            Assert.Equal("ab", DataHelper.RemoveNumber("a1b2"));
            Assert.Equal("12", DataHelper.RemoveNotNumber("a1b2"));
        }
    }

    public class CacheHelperTests {
        [Fact]
        public void AddKeepsTheItemInsertReplacesItAndTryGetConverts() {
            // Clear first, because the cache is static and shared with the other test in this
            // class.
            CacheHelper.Clear();
            CacheHelper.Add("k", "5", TimeSpan.FromMinutes(5));
            // Add on an existing key keeps the first value, so "6" is ignored; TryGet then
            // converts the stored string "5" to the int 5.
            CacheHelper.Add("k", "6", DateTime.Now.AddMinutes(5));
            Assert.True(CacheHelper.TryGet("k", out int kept));
            Assert.Equal(5, kept);

            // Insert overwrites the existing entry, unlike Add.
            CacheHelper.Insert("k", "7", TimeSpan.FromMinutes(5));
            Assert.True(CacheHelper.TryGet("k", out string replaced));
            Assert.Equal("7", replaced);
            // A missing key gives false and the default of the out type, which is null for string.
            Assert.False(CacheHelper.TryGet("missing", out string none));
            Assert.Null(none);
        }

        [Fact]
        public void RemoveClearAndCount() {
            CacheHelper.Clear();
            CacheHelper.Insert("a", 1, DateTime.Now.AddMinutes(5));
            CacheHelper.Insert("b", 2, DateTime.Now.AddMinutes(5));
            Assert.Equal(2, CacheHelper.Count);
            Assert.True(CacheHelper.Remove("a"));
            // Removing a key that is already gone returns false.
            Assert.False(CacheHelper.Remove("a"));
            Assert.Equal(1, CacheHelper.Count);
            CacheHelper.Clear();
            Assert.Equal(0, CacheHelper.Count);
        }
    }
}
