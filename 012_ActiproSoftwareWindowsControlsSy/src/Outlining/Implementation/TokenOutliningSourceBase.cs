using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining.Implementation {
    #region TokenOutliningSourceBase

	/// <summary>
    /// A base class used to implement lexical <see cref="IOutliningSource"/> instances.
    /// </summary>
    /// <remarks>
    /// This is an abstract class.  To use it, your derived class must implement missing members and override <see cref="GetNodeActionForToken"/>.
    /// Concrete implementations are provided in the form of the simpler <see cref="TokenOutliningSource"/> and <see cref="FastTokenOutliningSource"/> classes.
    /// </remarks>
	public abstract class TokenOutliningSourceBase : IOutliningSource {
		
		// Fields
		private ITextSnapshotReader reader;
		/// <summary>
		/// Cached between calls so consecutive offsets inside the same token reuse it instead of
		/// asking the reader again.
		/// </summary>
		private IToken token;

		/// <summary>
		/// Gets the node action for a specified token.
		/// </summary>
		/// <param name="token">An <see cref="IToken"/>.</param>
		/// <param name="definition">The <see cref="IOutliningNodeDefinition"/> associated with the token and node action.</param>
		/// <returns>An <see cref="OutliningNodeAction"/> value.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "token")]
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
		protected abstract OutliningNodeAction GetNodeActionForToken(IToken token, out IOutliningNodeDefinition definition);
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TokenOutliningSourceBase"/> class.
		/// </summary>
		/// <param name="snapshot">An <see cref="ITextSnapshot"/> that this outlining source will reference.</param>
		protected TokenOutliningSourceBase(ITextSnapshot snapshot) {
			if (snapshot == null)
				throw new ArgumentNullException("snapshot");
			// The reader starts at offset 0; each call repositions it before it is used.
			reader = snapshot.GetReader(0);
		}
		
		/// <summary>
		/// Returns the node action starting at the specified offset.
		/// </summary>
		/// <param name="offset">The 0-based start offset of the action to retrieve.</param>
		/// <param name="definition">The <see cref="IOutliningNodeDefinition"/> associated with the node action.</param>
		/// <returns>A <see cref="OutliningNodeAction"/> value.</returns>
        public virtual OutliningNodeAction GetNodeAction(ref int offset, out IOutliningNodeDefinition definition) {
            // Validate whether we need to move to the next token
            reader.Offset = offset;
            if ((token == null) || (!token.Contains(offset))) {
                token = reader.Token;
            }
            if (token != null) {
                // Ensure that the token contains this offset directly preceding the offset, or exactly equals the offset
                int tokenEndOffset = token.EndOffset;
                // A token is examined only at its first character or its last one, since EndOffset
                // is exclusive. For a token spanning 10 to 14, that means offsets 10 and 13.
                if ((tokenEndOffset == offset + 1) || (token.StartOffset == offset)) {
                    switch (GetNodeActionForToken(token, out definition)) {
                        case OutliningNodeAction.Start:
                            // A Start is reported only at the token's first character. The offset
                            // then jumps past the token, from 10 to 14 in the example, so the same
                            // token is not examined again.
                            if (token.StartOffset == offset) {
							    offset = tokenEndOffset;
							    return OutliningNodeAction.Start;
						    }
						    else {
							    // Go to the end of the token so the end node isn't noticed
							    offset = tokenEndOffset;
						    }
						    break;
					    case OutliningNodeAction.End:
						    // An End is reported at the token's last character, and the offset is
						    // left unchanged. A one-character token satisfies both this check and
						    // the Start check.
						    if (tokenEndOffset == offset + 1) {
							    return OutliningNodeAction.End;
						    }
						    else {
							    // Go to the last character of the token so the end node is noticed there
							    offset = tokenEndOffset - 1;
						    }
						    break;
					    // Go to the end of the token so further actions with this token are skipped
					    default:
						    offset = tokenEndOffset;
						    break;
				    }
			    }
                else {
                    // Go to the last character of the token
                    offset = tokenEndOffset - 1;
                    // The offset falls in the middle of the token, so the caller resumes at the
                    // token's last character.
                    definition = null;
                }
		    }
		    else
			    definition = null;
		    // The caller drives progress through the updated offset, even when None is returned.
		    return OutliningNodeAction.None;
	    }
    }

    #endregion
}
