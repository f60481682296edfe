namespace EtherCATManager.Tests
{
    using System.Linq;

    using Pelnolia.VPSystem.VPManagement.Caching;
    using Pelnolia.VPSystem.VPOnlineManagement.Cache;
    using Pelnolia.VPSystem.VPOnlineManagement.Extension;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Extension;

    using Xunit;

    public class PelnoliaVPSystemVPOnlineManagementTests
    {
        /// <summary>
        /// The name is trimmed and upper-cased before it is split. Without a letter part or a
        /// number part it fails with "" and 0. 70000 exceeds ushort's 65535, so it fails too.
        /// </summary>
        [Theory]
        [InlineData(" db12 ", true, "DB", 12)]
        [InlineData("VSFB7", true, "VSFB", 7)]
        [InlineData("12", false, "", 0)]
        [InlineData("DB", false, "", 0)]
        [InlineData("DB70000", false, "", 0)]
        public void FileNameSplitsIntoTypeAndNumber(string name, bool ok, string type, int number)
        {
            Assert.Equal(ok, name.GetFileNameInfo(out string fileType, out ushort fileNumber));
            Assert.Equal(type, fileType);
            Assert.Equal(number, fileNumber);
        }

        [Fact]
        public void FileCacheKeepsVBlocksApartAndUpdatesDataInPlace()
        {
            IVPS7OnlineFileCache cache = new VPS7OnlineFileCache();
            cache.Add(EVPBlockTypes.DB.ToIVPBlockType(), 5);
            // ToIVPBlockType(true) gives its own block type. Entries filed under it are not found
            // under the plain DB type.
            cache.Add(EVPBlockTypes.DB.ToIVPBlockType(true), 6, new byte[] { 1 });

            IVPS7OnlineFileCacheEntryContent listed = cache.Fetch(EVPBlockTypes.DB.ToIVPBlockType(), 5);
            // An entry added without data starts not updated, with empty data.
            Assert.False(listed.IsUpdated);
            Assert.Empty(listed.Data);
            Assert.Null(cache.Fetch(EVPBlockTypes.DB.ToIVPBlockType(), 6));
            Assert.Equal(6, cache.Fetch(EVPBlockTypes.DB.ToIVPBlockType(true)).Single().FileNumber);
            Assert.Empty(cache.Fetch(EVPBlockTypes.FB.ToIVPBlockType()));

            // Adding an existing number again fills the same entry instance and sets IsUpdated. It
            // adds no second entry.
            cache.Add(EVPBlockTypes.DB.ToIVPBlockType(), 5, new byte[] { 9, 8 });
            Assert.Same(listed, cache.Fetch(EVPBlockTypes.DB.ToIVPBlockType(), 5));
            Assert.True(listed.IsUpdated);
            Assert.Equal(new byte[] { 9, 8 }, listed.Data);
        }

        [Fact]
        public void CacheContentNamesItsFileForTheDevice()
        {
            // A DI is named as a DB in the device file name.
            Assert.Equal("DB3", new VPS7OnlineFileCacheEntryContent(EVPBlockTypes.DI.ToIVPBlockType(), 3).ComFileType);
            Assert.Equal("FB12", new VPS7OnlineFileCacheEntryContent(EVPBlockTypes.FB.ToIVPBlockType(), 12).ComFileType);
        }
    }
}
