/*
 * Tests for the online management layer: how block file names split into type and number, how the
 * online file cache stores and updates entries, and how the reactive controller handles a cyclic
 * read while it has no connection. The controller test seeds the base class's protected invocation
 * list through a subclass built without its constructor.
 */
namespace EtherCATManager.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Subjects;
    using System.Reflection;
    using System.Runtime.Serialization;

    using Pelnolia.Communication.Core.Interfaces;
    using Pelnolia.VPSystem.VPManagement.Caching;
    using Pelnolia.VPSystem.VPOnlineManagement.Cache;
    using Pelnolia.VPSystem.VPOnlineManagement.Controller;
    using Pelnolia.VPSystem.VPOnlineManagement.Exception;
    using Pelnolia.VPSystem.VPOnlineManagement.Extension;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Extension;

    using Xunit;

    public class PelnoliaVPSystemVPOnlineManagementTests
    {
        /// <summary>
        /// Blanks around the name and lower case are accepted. A name without digits or without
        /// letters fails, as does a number above the ushort limit of 65535, such as 70000. Each
        /// failure returns an empty type and 0.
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
            cache.Add(EVPBlockTypes.DB.ToIVPBlockType(true), 6, new byte[] { 1 });

            // Adding without data gives an entry that is listed but not updated, with empty data.
            IVPS7OnlineFileCacheEntryContent listed = cache.Fetch(EVPBlockTypes.DB.ToIVPBlockType(), 5);
            Assert.False(listed.IsUpdated);
            Assert.Empty(listed.Data);
            // The DB added through ToIVPBlockType(true) is kept under its own type: plain DB 6 is
            // not found, but the listing for the flagged type holds number 6. A type with no
            // entries lists as empty rather than null.
            Assert.Null(cache.Fetch(EVPBlockTypes.DB.ToIVPBlockType(), 6));
            Assert.Equal(6, cache.Fetch(EVPBlockTypes.DB.ToIVPBlockType(true)).Single().FileNumber);
            Assert.Empty(cache.Fetch(EVPBlockTypes.FB.ToIVPBlockType()));

            // Adding an existing number again fills the same entry object, so the reference
            // fetched earlier sees the new data and IsUpdated.
            cache.Add(EVPBlockTypes.DB.ToIVPBlockType(), 5, new byte[] { 9, 8 });
            Assert.Same(listed, cache.Fetch(EVPBlockTypes.DB.ToIVPBlockType(), 5));
            Assert.True(listed.IsUpdated);
            Assert.Equal(new byte[] { 9, 8 }, listed.Data);
        }

        [Fact]
        public void CacheContentNamesItsFileForTheDevice()
        {
            // A DI block is named with the DB prefix; an FB keeps its own prefix.
            Assert.Equal("DB3", new VPS7OnlineFileCacheEntryContent(EVPBlockTypes.DI.ToIVPBlockType(), 3).ComFileType);
            Assert.Equal("FB12", new VPS7OnlineFileCacheEntryContent(EVPBlockTypes.FB.ToIVPBlockType(), 12).ComFileType);
        }

        private sealed class CyclicReadController : VPS7OnlineReactiveController
        {
            private CyclicReadController() : base(null)
            {
            }

            /// <summary>
            /// Counts the entries in the base class's invocation list.
            /// </summary>
            public int Pending => _readValuesInvokationData.Count;

            // The constructor loads the language texts, which need WPF, so the list is set by hand.
            public static CyclicReadController WithCyclicRead()
            {
                // No constructor runs here, so every field keeps its default until it is set
                // below.
                var controller = (CyclicReadController)FormatterServices.GetUninitializedObject(typeof(CyclicReadController));
                // A single observable entry stands for a cyclic read that is already registered.
                typeof(VPS7OnlineReactiveController).GetField(nameof(_readValuesInvokationData), BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(controller, new List<VPInvokationData<IEnumerable<IVPValue>, IEnumerable<IVPValue>>>
                        { new VPInvokationDataObservable<IEnumerable<IVPValue>, IEnumerable<IVPValue>> { Subject = new Subject<IEnumerable<IVPValue>>() } });
                return controller;
            }
        }

        [Fact]
        public void ReadValuesCyclic_AgainWhileDisconnected_FailsAndDropsTheCyclicRead()
        {
            var controller = CyclicReadController.WithCyclicRead();
            Exception error = null;
            // The controller built this way has no connection. The error must reach the error
            // callback instead of being thrown from the call, and the seeded entry must be removed
            // from the list.
            controller.ReadValuesCyclicAsync(new IVPValue[0]).Subscribe(_ => { }, e => error = e);
            Assert.IsType<VPOnlineDisconnectedException>(error);
            Assert.Equal(0, controller.Pending);
        }
    }
}
