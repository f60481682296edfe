/*
 * Describes edits to a slave's init commands and queues them in the slave configuration's patch
 * list. Each patch exposes a transition string, comment and custom data, and a finder can use
 * these to locate a matching patch. Add patches report their Prev fields in place of their own
 * transition and comment. The CoE and SoE variants derive custom data from index and sub-index, or
 * IDN and channel, pairs. Add appends an Entry and, unless told to skip, asks the slave's device
 * to update its dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    public class EcEniSlavePatch
    {
        public class Entry
        {
            public IPatch Patch { get; set; }
            public Finder Finder { get; set; }
        }

        public interface IPatch
        {
            string GetTransition();
            string GetComment();
            string GetCustomData();
            object GetObjectData();
        }

        public class BasePatch : IPatch
        {
            public List<EcEniSlaveInitCmd.ETransition> Transition { get; set; }
            public string Comment { get; set; }
            public string CustomData { get; set; }
            public object ObjectData { get; set; }

            public virtual string GetTransition()
            {
                return EcEniSlaveInitCmd.TransitionToStr(Transition);
            }

            public virtual string GetComment()
            {
                return Comment;
            }

            public virtual string GetCustomData()
            {
                return CustomData;
            }  
            
            public virtual object GetObjectData()
            {
                return ObjectData;
            }
        }

        /// <summary>
        /// Overrides matching so that the transition and comment used by finders come from
        /// PrevTransition and PrevComment, not from the inherited Transition and Comment.
        /// </summary>
        public class BaseAddPatch: BasePatch
        {
            public List<EcEniSlaveInitCmd.ETransition> PrevTransition { get; set; }
            public string PrevComment { get; set; }

            public override string GetTransition()
            {
                return EcEniSlaveInitCmd.TransitionToStr(PrevTransition);
            }

            public override string GetComment()
            {
                return PrevComment;
            }
        }

        public class AddSlaveInitCmd : BaseAddPatch
        {
            public byte[] Data { get; set; }
            public EcEniSlave.ERequiresType RequiresType { get; set; }
            public EcEniSlave.ECommandType Cmd { get; set; }
            public uint? Adp { get;set; }
            public uint? Ado { get; set; }
            public uint? Retries { get; set; }
            public EcEniSlave.EcValidate Validate { get; set; }
            public uint? Cnt { get; set; }
            public bool? BeforeSlave { get; set; }
            public uint Addr { get; set; }
            public uint DataLength { get; set; }
            public uint? Timeout { get; set; }
        }

        public class RemoveSlaveInitCmd : BasePatch
        {
        }

        public class AddAoeSlaveInitCmd : BaseAddPatch
        {
            public bool Fixed { get; set; }
            public byte[] Data { get; set; }
        }

        public class RemoveAoeInitCmd : BasePatch
        {
        }
        
        public class AddCoeSlaveInitCmd : BaseAddPatch
        {
            public uint? PrevIndex { get; set; }
            public uint? PrevSubIndex { get; set; }

            public bool Fixed { get; set; }
            public bool CompleteAccess { get; set; }
            /** Client command specifier (ccs) -> EcEniSlaveInitCmdCoe::EEcCoeCommand */
            public uint Ccs { get; set; }
            /** Object index (value greater 0xffff allowed) */
            public uint Index { get; set; }
            /** Object sub-index (value greater 0xff allowed) */
            public uint SubIndex { get; set; }

            public byte[] Data { get; set; }
            
            /// <summary>
            /// With both Prev values set, custom data becomes index and sub-index, for example
            /// 0x1C12 and 1 give "0x1C12:001". Indexes above 0xFFFF print more than four hex
            /// digits. Otherwise it falls back to CustomData.
            /// </summary>
            public override string GetCustomData()
            {
                if (PrevIndex.HasValue && PrevSubIndex.HasValue)
                {
                    return String.Format("0x{0:X4}:{1:D3}", PrevIndex, PrevSubIndex);
                }
                return base.GetCustomData();
            }
        }

        public class RemoveCoeInitCmd : BasePatch
        {
            public uint? Index { get; set; }
            public uint? SubIndex { get; set; }

            /// <summary>
            /// Same format as the CoE add patch, built from Index and SubIndex, so a remove patch
            /// and an add patch for the same object produce equal custom data.
            /// </summary>
            public override string GetCustomData()
            {
                if (Index.HasValue && SubIndex.HasValue)
                {
                    return String.Format("0x{0:X4}:{1:D3}", Index, SubIndex);
                }
                return base.GetCustomData();
            }
        }

        public class AddEoeSlaveInitCmd : BaseAddPatch
        {
            public bool Fixed { get; set; }
            public EcEniSlaveEoe.EEoeFrameType EoeFrameType { get; set; }
            public byte[] Data { get; set; }
        }

        public class RemoveEoeInitCmd : BasePatch
        {
        }

        public class AddSoeSlaveInitCmd : BaseAddPatch
        {
            public uint? PrevIdn { get; set; }
            public uint? PrevChn { get; set; }

            public bool Fixed { get; set; }
            public uint Chn { get; set; }
            public bool Disabled { get; set; }
            public uint Idn { get; set; }

            public byte[] Data { get; set; }
            public EcEniSlaveSoe.EcSoeOpCode OpCode { get; set; }
            public EcEniSlaveSoe.EcSoeElementFlags Elements { get; set; }
            public uint Attribute { get; set; }
            
            /// <summary>
            /// With both Prev values set, yields eight hex digits and a two-digit channel, for
            /// example IDN 0x20 and channel 1 give "0x00000020:01"; otherwise uses CustomData.
            /// </summary>
            public override string GetCustomData()
            {
                if (PrevIdn.HasValue && PrevChn.HasValue)
                {
                    return String.Format("0x{0:X8}:{1:D2}", PrevIdn, PrevChn);
                }
                return base.GetCustomData();
            }
        }

        public class RemoveSoeInitCmd : BasePatch
        {
            public uint? Idn { get; set; }
            public uint? Chn { get; set; }

            /// <summary>
            /// Same IDN and channel format as AddSoeSlaveInitCmd.GetCustomData, built from Idn and
            /// Chn.
            /// </summary>
            public override string GetCustomData()
            {
                if (Idn.HasValue && Chn.HasValue)
                {
                    return String.Format("0x{0:X8}:{1:D2}", Idn, Chn);
                }
                return base.GetCustomData();
            }
        }

        /// <summary>
        /// Chooses, from the candidate patches, the one matching the search patch, or returns null;
        /// DefaultFinder has this signature.
        /// </summary>
        public delegate IPatch Finder(IEnumerable<IPatch> entries, IPatch search);

        private readonly EcEniSlave _slave;
        public EcEniSlavePatch(EcEniSlave slave)
        {
            _slave = slave;
        }

        /// <summary>
        /// True when a patch has neither transition nor comment; custom data is ignored here.
        /// </summary>
        private static bool IsFirst(IPatch p)
        {
            return p.GetTransition() == null && p.GetComment() == null;
        }

        /// <summary>
        /// Null acts as a wildcard: a field rules out a match only when both sides are non-null and
        /// differ. For example, comment "A" with no transition is similar to comment "A" with any
        /// transition, and two patches with all fields null are similar.
        /// </summary>
        private static bool IsSimilar(IPatch p1, IPatch p2)
        {
            if (p1 == null || p2 == null) { return false; }
            if (p1.GetComment() != null && p2.GetComment() != null && !p1.GetComment().Equals(p2.GetComment())) { return false; }
            if (p1.GetTransition() != null && p2.GetTransition() != null && !p1.GetTransition().Equals(p2.GetTransition())) { return false; }
            if (p1.GetCustomData() != null && p2.GetCustomData() != null && !p1.GetCustomData().Equals(p2.GetCustomData())) { return false; }
            return true;
        }

        /// <summary>
        /// Returns null for a search patch that IsFirst accepts, even when entries hold similar
        /// patches; otherwise returns the first similar entry in enumeration order. Null inputs are
        /// reported and yield null.
        /// </summary>
        public static IPatch DefaultFinder(IEnumerable<IPatch> entries, IPatch search)
        {
            if (EcResources.Logger.InternalError.AssertListArgument(entries,
                "EcEniSlavePatch.DefaultFinder(): entries is null!")) return null; 
            if (EcResources.Logger.InternalError.AssertArgument(search != null,
                "EcEniSlavePatch.DefaultFinder(): search is null!")) return null; 

            return !IsFirst(search) ? entries.FirstOrDefault(e => IsSimilar(e, search)) : null;
        }

        public void Add(IPatch patch, bool skipUpdateDependencies = false)
        {
            Add(patch, null, skipUpdateDependencies);
        }

        /// <summary>
        /// Appends a new entry without checking for an equal or similar patch already in the list,
        /// so adding the same patch twice stores it twice. A null finder is stored as given.
        /// </summary>
        public void Add(IPatch patch, Finder finder, bool skipUpdateDependencies = false)
        {
            if (EcResources.Logger.InternalError.AssertArgument(patch != null,
                "EcEniSlavePatch.Add(): patch is null!")) { return; }
            
            _slave.SlaveConfig.Settings.Patches.Add(
                new Entry()
                {
                    Patch = patch, 
                    Finder = finder
                }
            );

            // Passing skipUpdateDependencies lets several patches be added before a single
            // dependency update.
            if (!skipUpdateDependencies)
            {
                _slave.Device.UpdateDependencies();
            }
        }
    }
}
