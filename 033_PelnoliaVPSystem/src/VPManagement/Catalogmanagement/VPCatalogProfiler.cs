using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    /// <summary>
    /// Catalog profiler for measure loading of items
    /// </summary>
    public class VPCatalogProfiler
    {
        #region Nested Types

        /// <summary>
        /// Internal profiler class
        /// </summary>
        internal class VPObjectProfiler
        {
            #region Properties

            /// <summary>
            /// Gets or sets the start time
            /// </summary>
            public DateTime StartTime { get; set; }

            /// <summary>
            /// Gets or sets the item
            /// </summary>
            public object ModelObject { get; set; }

            /// <summary>
            /// Gets or sets the info text.
            /// </summary>
            public string InfoText { get; set; }

            #endregion
        }

        #endregion

        #region Member

        /// <summary>
        /// Process-wide shared instance. The private constructor prevents any other instance.
        /// </summary>
        public static VPCatalogProfiler Instance = new VPCatalogProfiler();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating, if catalog optimizing is enable
        /// </summary>
        public bool IsOptimizingEnable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating
        /// </summary>
        public bool IsDebugMessagesEnable { get; set; }

        /// <summary>
        /// Gets or sets the object profilers.
        /// </summary>
        /// <value>
        /// The object profilers.
        /// </value>
        private Collection<VPObjectProfiler> ObjectProfilers { get; set; }

        #endregion

        #region ctr

        private VPCatalogProfiler()
        {
            IsOptimizingEnable = true;
            // Debug messages default to on, so every load start is recorded until it is turned
            // off.
            IsDebugMessagesEnable = true;
            ObjectProfilers = new Collection<VPObjectProfiler>();
        }
        #endregion

        #region methods

        /// <summary>
        /// Only checks the flag; the message is not written anywhere.
        /// </summary>
        public void OutputMessage(string message)
        {
            if (IsDebugMessagesEnable == false)
                return;
        }

        public void LoadObjectStart(object item, string infoText = null)
        {
            if (IsDebugMessagesEnable == false)
                return;

            // Entries accumulate until a matching LoadObjectEnd removes them. Unmatched starts
            // stay in the collection.
            ObjectProfilers.Add(new VPObjectProfiler
            {
                StartTime = DateTime.Now,
                ModelObject = item,
                InfoText = infoText
            });
        }

        public void LoadObjectEnd(object item, string infoText = null)
        {
            if (IsDebugMessagesEnable == false)
                return;

            // Matches on reference equality of the item and the same info text. Only the earliest
            // matching start is removed.
            var profiler = ObjectProfilers.FirstOrDefault(o => o.ModelObject == item && o.InfoText == infoText);

            if (profiler == null)
                return;

            ObjectProfilers.Remove(profiler);
        }

        #endregion
    }
}
