/*
 * Carries one search result for a block network: the network, matched text, its editor position
 * and text range, and a cancellation flag.
 */
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.S7Block.Search
{
	public struct VPBlockNetworkSearchResult
	{
		public IVPSearchableBlockNetwork Network { get; set; }

		/// <summary>
		/// Only a non-null MatchedText counts as a match, so an empty string is still a match.
		/// </summary>
		public bool IsMatch => MatchedText != null;

		public IVPEditorPositionData MatchPositionData { get; set; }

		public string MatchedText { get; set; }

		public VPTextRange MatchTextRange { get; set; }

		public bool WasCancelled { get; set; }
	}
}
