using ActiproSoftware.Text;
using ActiproSoftware.Text.Searching;
using System;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.S7Block.Search
{
    /// <summary>
    /// Encapsuate the result of searching within a given <see cref="ITextSnapshot"/> instance.
    /// </summary>
    /// <seealso cref="VPTextSearch"/>
    public class VPTextSnapshotSearchResult
    {
        #region properties

        /// <summary>
        /// Only the constructor that takes a snapshot sets it, so the parameterless instance means
        /// there is no match.
        /// </summary>
        public bool IsMatch => Snapshot != null;

        public ITextSnapshot Snapshot { get; }

        /// <summary>
        /// Absolute position of match.
        /// </summary>
        public VPTextRange MatchTextRange { get; }

        /// <summary>
        /// The matched text.
        /// </summary>
        public string MatchText { get; }

        #endregion

        #region construction

        public VPTextSnapshotSearchResult()
        {
        }

        public VPTextSnapshotSearchResult(ITextSnapshot snapshot, VPTextRange matchedTextRange)
        {
            if(snapshot == null)
            {
                throw new ArgumentNullException(nameof(snapshot));
            }


            Snapshot = snapshot;
            MatchTextRange = matchedTextRange;
            // MatchText is taken once here from the given snapshot, so later document edits do not
            // change it.
            MatchText = snapshot.GetSubstring(matchedTextRange.FirstOffset, matchedTextRange.AbsoluteLength);
        }
        #endregion
    }
}
