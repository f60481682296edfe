namespace EtherCATManager.Tests
{
    using System.Linq;

    using Pelnolia.Fieldbus.Base.ConsistencyCheck;
    using Pelnolia.Fieldbus.Base.Contracts.Elements;
    using Pelnolia.VPSystem.VPManagement.Consistency;
    using Pelnolia.VPSystem.VPManagement.OutputManagement;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    using Xunit;

    public class PelnoliaFieldbusBaseTests
    {
        /// <summary>
        /// A slave without modules whose HasEmptyBetweenSlot still reports a gap. OwnerDevice is
        /// null, so there is no device or coupler to look at.
        /// </summary>
        class Slave : IVPConsistencyMember, IVPFieldbusProperties
        {
            public string MemberName => "slave";
            public IVPConsistencyProvider ConsistencyProvider { get; set; }
            public bool HasError { get; set; }
            public bool HasWarning { get; set; }
            public bool IsFriendlyCall { get; set; }
            public IVPDevice OwnerDevice => null;
            public bool HasModules => false;
            public bool HasEmptyBetweenSlot() => true;
        }

        [Fact]
        public void Provider_GroupsTheMessagesOfOneCheckUnderTheFirstAndTagsThemWithTheOwner()
        {
            var owner = new Slave();
            var provider = new VPFieldbusConsistencyProvider(owner, null);
            var first = provider.CreateConsistencyMessage(EVPErrorTypes.Warning, "first", EVPConsistencyMessageType.Other, true);
            var second = provider.CreateConsistencyMessage(EVPErrorTypes.Warning, "second", EVPConsistencyMessageType.Other, true);

            provider.AddConsistencyMessage(first);
            // A null message is ignored and does not break the grouping.
            provider.AddConsistencyMessage(null);
            provider.AddConsistencyMessage(second);

            // The first message of a check becomes the output entry. Later messages become its sub
            // items, each tagged with the owner as identifier.
            Assert.Same(first, provider.MessageOutputEntryInternal);
            Assert.Same(second, first.SubItems.Single());
            Assert.Same(owner, second.ConsistencyMemberAsIdentifier);
            Assert.Equal("slave", provider.ConsistencySourceName);
        }

        [Fact]
        public void Provider_HandlesOnlyOpenContextAndCopyActionsOfAMessage()
        {
            var provider = new VPFieldbusConsistencyProvider(new Slave(), null);
            var entry = provider.CreateConsistencyMessage(EVPErrorTypes.Warning, "text", EVPConsistencyMessageType.Other, true);

            // Only OpenContext and CopyToClipBoard are handled. Other actions and a null entry
            // return false.
            Assert.True(provider.CallbackConsistencyAction(EVPActionTypes.OpenContext, entry));
            Assert.True(provider.CallbackConsistencyAction(EVPActionTypes.CopyToClipBoard, entry));
            Assert.False(provider.CallbackConsistencyAction(EVPActionTypes.Open, entry));
            Assert.False(provider.CallbackConsistencyAction(EVPActionTypes.OpenContext, null));
        }

        [Fact]
        public void Validators_PassSlavesWithoutACouplerOrDevice()
        {
            IVPConsistencyValidator moduleCount = new VPCouplerModuleCountConsistencyValidator();
            IVPConsistencyValidator emptySlot = new VPDeviceEmptyBetweenSlotConsistencyValidator();

            // Without an owner device both validators pass, even though HasEmptyBetweenSlot
            // returns true.
            Assert.True(moduleCount.CheckConsistency(new Slave()));
            Assert.True(emptySlot.CheckConsistency(new Slave()));
        }
    }
}
