/*
 * Tests for VP object data, each built directly in memory. The checks cover: how content values
 * handle a wrong type, enum conversion and cloning; how item data content sets its status; whether
 * Init succeeds when no accessor is set; and whether a collected project's finalizer leaves an
 * event on its user list.
 */
namespace EtherCATManager.Tests
{
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;
    using System.Xml.Linq;

    using Pelnolia.VPSystem.VPManagement;
    using Pelnolia.VPSystem.VPManagement.UserManagement;
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPObjects.VPData.Values;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    using Xunit;

    /// <summary>
    /// Stored item data of the VP objects: typed content values and a new typed entry on a
    /// loaded item.
    /// </summary>
    public class VPObjectsFaultTests
    {
        [Fact]
        public void ContentValues_NumericRefusesAGuid_ConvertsToAnEnum_AndXmlCloneIsItsOwnCopy()
        {
            IVPContentValue numeric = new VPContentValueNumeric<int>(2, VPDataConvertFunction.EVPValueType.INT32);
            // A Guid is not numeric, so this assignment must be ignored without throwing.
            numeric.Value = Guid.NewGuid();
            Assert.Equal(2, numeric.Value);
            // The stored int 2 is expected to convert to the Loading member.
            Assert.Equal(EVPItemStatus.Loading, numeric.GetValueAsType<EVPItemStatus>());

            var xml = new VPContentValueXml(new XElement("filter"), VPDataConvertFunction.EVPValueType.XML);
            ((XElement)xml.Clone().Value).Add(new XElement("row"));
            Assert.False(xml.Value.HasElements);
        }

        [Fact]
        public void ItemDataContent_ANewTypedEntryOnALoadedItem_IsMarkedChanged()
        {
            // Unchanged stands for an item that is already loaded.
            var owner = new VPItemDataObjectElement { Status = EVPItemStatus.Unchanged };
            var content = new VPItemDataContent(owner);

            // "value" is a key the content did not have before.
            content.SetValue("value", 5, VPDataConvertFunction.EVPValueType.INT32);

            Assert.Equal(EVPItemStatus.Changed, content.Status);
        }

        [Fact]
        public void InitWithSubLevels_WithoutAnAccessor_LoadsNoChildrenAndSucceeds()
        {
            // Each Init call is made without an accessor assigned and must return true.
            Assert.True(new VPItemDataObjectItem().Init(1));
            Assert.True(new VPItemDataObjectSolution().Init(1));
            Assert.True(new VPItemDataObjectComponent().Init(1));
        }

        [Fact]
        public void ProjectFinalizer_RaisesNoChangeOnTheUserListItLeavesBehind()
        {
            // The helper returns only the list, so nothing here keeps the project reachable.
            var users = UsersOfADroppedProject();
            var changes = 0;
            users.CollectionChanged += (s, e) => changes++;
            // Several collect-and-wait rounds give the project's finalizer time to run.
            for (var i = 0; i < 3; i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            Assert.Equal(0, changes);
        }

        /// <summary>
        /// NoInlining keeps the project local inside the helper's own frame, so the GC can collect
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ObservableCollection<IVPUser> UsersOfADroppedProject()
        {
            var project = new VPItemDataObjectProject();
            // The null entry makes the list non-empty, so clearing it would raise a change event.
            project.UserAccessList.Add(null);
            return project.UserAccessList;
        }
    }
}
