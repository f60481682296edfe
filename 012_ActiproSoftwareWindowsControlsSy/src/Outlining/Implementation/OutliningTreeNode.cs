/*
 * Holds one node of an outlining tree: its definition, its child nodes, relative start and end
 * offsets, and the root and collapsed states packed into one flags value. A node whose end offset
 * still equals NoEndOffset is reported as open.
 */
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining.Implementation {
	internal class OutliningTreeNode {
		[Flags]
        private enum Flags
        {
            None = 0,
            IsRoot = 1,
            IsCollapsed = 2,
        }
		
		// Fields
        private IOutliningNodeDefinition definition;
        /// <summary>
        /// Starts at capacity zero, so a node that never gets children allocates no element
        /// storage.
        /// </summary>
        private List<OutliningTreeNode> childNodes = new List<OutliningTreeNode>(0);
		private int relativeStartOffset;
		internal const int NoEndOffset = -1;
		/// <summary>
		/// New nodes start open until RelativeEndOffset is given another value.
		/// </summary>
		private int relativeEndOffset = NoEndOffset;
		private FlagManager flags = new FlagManager();

        private class FlagManager {
            private Flags flags;
            internal bool GetFlag(Flags flag) {
				// A flag counts as set only when all of its bits are set; for None, which is zero,
				// this is always true.
				return (flags & flag) == flag;
			}
			internal void SetFlag(Flags flag, bool set) {
				if (set)
					flags |= flag;
				else
					flags &= ~flag;
			}
        }
		
		// Methods
        public OutliningTreeNode(IOutliningNodeDefinition definition) {
			this.definition = definition;
		}

		// Properties
        public IOutliningNodeDefinition Definition {
            get {
                return definition;
            }
        }

        public IList<OutliningTreeNode> ChildNodes {
            get {
                // Returns the live list, so callers add or remove children directly in it.
                return childNodes;
            }
        }

        public bool IsCollapsed {
			get {
                return flags.GetFlag(Flags.IsCollapsed);
			}
			set {
                flags.SetFlag(Flags.IsCollapsed, value);
			}
		}

		public bool IsOpen {
			get {
                return (relativeEndOffset == NoEndOffset);
			}
		}

		public bool IsRoot {
			get {
                return flags.GetFlag(Flags.IsRoot);
			}
			set {
                flags.SetFlag(Flags.IsRoot, value);
			}
		}

		public int RelativeEndOffset {
			get {
				return this.relativeEndOffset;
			}
			set {
				this.relativeEndOffset = value;
			}
		}
		
		public int RelativeStartOffset {
			get {
				return this.relativeStartOffset;
			}
			set {
				this.relativeStartOffset = value;
			}
		}

        public override string ToString() {
            // Throws a NullReferenceException if the definition passed to the constructor was
            // null.
            return "OutliningTreeNode[Key=" + definition.Key + ", IsCollapsed=" + IsCollapsed.ToString() + "]";
        }
    }
}
