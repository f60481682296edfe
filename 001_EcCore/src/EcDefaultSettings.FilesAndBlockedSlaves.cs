/*
 * Holds file naming constants, format version numbers and the list of blocked-slave rules, all
 * shared statically.
 */
using System.Collections.Generic;

namespace EcCore
{
	public partial class EcDefaultSettings
	{
        public class BlockedSlaveRule
        {
            public enum EType
            {
                EVendorIdAndProductCode
            }

            public EType Type { get; set; }
            /// <summary>
            /// Untyped payload whose meaning depends on Type.
            /// </summary>
            public object[] Data { get; set; }
        }

		public const string CfgFileFirstName = "project";

		public static string CfgFileFullName
		{
			// Built on each read from CfgFileExtension, which the static constructor loads from
			// OEM data.
			get { return "project." + CfgFileExtension; }

		}

		public static string LinkLayerDllPath
		{
			get { return StartDirectory; }
		}

		internal static readonly int CfgFileVersionCurrent = 20;
		internal static readonly int CaptureFileVersionCurrent = 1;

        /// <summary>
        /// The private setter means callers can change only the list's contents, not replace it.
        /// </summary>
        public static List<BlockedSlaveRule> BlockedSlaveRules { get; private set; }
	}
}
