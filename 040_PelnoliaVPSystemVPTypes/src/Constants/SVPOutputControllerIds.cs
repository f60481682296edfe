using System;

namespace Pelnolia.VPSystem.VPTypes.Constants
{
    /// <summary>
    /// Ids of the output controllers. The output manager keys its controllers by these ids, so each
    /// value must stay unique.
    /// </summary>
    public struct SVPOutputControllerIds
    {
        public static readonly Guid LogOutputController = new Guid("9d0883bc-e9f5-4ecf-b4a6-f82f61774f48");
        public static readonly Guid AppEnvironmentController = new Guid("d44342d2-918d-4014-9de3-fabd93ef7ca9");
        public static readonly Guid ProjectLogbookController = new Guid("22e73c59-01ac-409a-aa1a-6a72d41b6b94");
        public static readonly Guid CommunicationController = new Guid("d9f3ee91-a326-49c4-8121-127c24c9e144");
        public static readonly Guid HardwareConfigController = new Guid("7478d5be-ecb4-4771-9365-b77454599f60");
        public static readonly Guid S7EnvironmentController = new Guid("95c8565a-7930-4129-9c26-7fad3777d303");
        public static readonly Guid S7ConsistencyController = new Guid("c833432d-93c2-416c-85ae-095f22727b33");
        public static readonly Guid EtherCATController = new Guid("a19a33c2-a217-4411-a0c8-c55c10d5c27f");
    }
}
