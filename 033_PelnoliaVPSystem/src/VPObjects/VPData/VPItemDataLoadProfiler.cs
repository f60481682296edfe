using System;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    ///     Hier werden alle Ladeprozesse des VPItemDataObjects überwacht.
    /// </summary>
    public class VPItemDataLoadProfiler
    {
        /// <summary>
        ///     z.Zt. Statische Instanz eines VPItemDataProfiler um das Laden/Speichern von Dateiobjekten zu untersuchen
        /// </summary>
        public static VPItemDataLoadProfiler Instance = new VPItemDataLoadProfiler();


        /// <summary>
        /// Initializes a new instance of the <see cref="VPItemDataLoadProfiler"/> class.
        /// </summary>
        VPItemDataLoadProfiler()
        {
            // Defaults: change checking on and per-object tracking off. Until debug messages are
            // switched on, LoadObjectStart and LoadObjectEnd do nothing.
            IsOptimizingEnable = true;
            IsDebugMessagesEnable = false;
            ObjectProfilers = new Collection<VPObjectLoadProfiler>();
        }

        /// <summary>
        /// Error Profiler development only.
        /// </summary>
        /// <value>
        /// Error Profiler development only.
        /// </value>
        public bool IsOptimizingEnable { get; set; }

        /// <summary>
        /// Error debug only.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is debug messages enable; otherwise, <c>false</c>.
        /// </value>
        public bool IsDebugMessagesEnable { get; set; }

        /// <summary>
        /// Gets or sets the set status counter.
        /// </summary>
        /// <value>
        /// The set status counter.
        /// </value>
        public uint SetStatusCounter { get; set; }

        /// <summary>
        /// Gets or sets the start time model.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        public DateTime StartTimeModel { get; set; }

        /// <summary>
        /// Gets or sets the end time model.
        /// </summary>
        /// <value>
        /// The end time.
        /// </value>
        public DateTime EndTimeModel { get; set; }

        /// <summary>
        /// Gets or sets the start time SQL.
        /// </summary>
        /// <value>
        /// The start time SQL.
        /// </value>
        public DateTime StartTimeSql { get; set; }

        /// <summary>
        /// Gets or sets the end time SQL.
        /// </summary>
        /// <value>
        /// The end time SQL.
        /// </value>
        public DateTime EndTimeSql { get; set; }

        /// <summary>
        /// Gets or sets the object profilers.
        /// </summary>
        /// <value>
        /// The object profilers.
        /// </value>
        Collection<VPObjectLoadProfiler> ObjectProfilers { get; set; }

        /// <summary>
        ///     Die Beginnzeit wird festgehalten.
        /// </summary>
        public void LoadModelStart()
        {
            // The counter restarts at each model or SQL start; model and SQL phases share one
            // counter, so starting either resets it.
            SetStatusCounter = 0;
            StartTimeModel = DateTime.Now;
        }

        /// <summary>
        ///     Die Endzeit wird festgehalten.
        /// </summary>
        public void LoadModelEnd()
        {
            EndTimeModel = DateTime.Now;
        }

        /// <summary>
        /// Die Beginnzeit Sql wird festgehalten.
        /// </summary>
        public void LoadSqlStart()
        {
            SetStatusCounter = 0;
            StartTimeSql = DateTime.Now;
        }

        /// <summary>
        /// Die Endzeit Sql wird festgehalten.
        /// </summary>
        public void LoadSqlEnd()
        {
            EndTimeSql = DateTime.Now;
        }

        /// <summary>
        /// Records the start time for an individuall object profiler.
        /// </summary>
        /// <param name="item">individuall object.</param>
        /// <param name="infoText">The information text.</param>
        public void LoadObjectStart(IVPItem item, string infoText = null)
        {
            // Entries are recorded only while debug messages are enabled; turning this off midway
            // can leave open entries that are never removed.
            if (IsDebugMessagesEnable == false)
                return;

            // Each start adds an entry; a matching LoadObjectEnd with the same item and info text
            // removes it, so entries left over are loads that never finished.
            ObjectProfilers.Add(new VPObjectLoadProfiler
            {
                StartTime = DateTime.Now,
                ModelObject = item,
                InfoText = infoText
            });
        }

        /// <summary>
        ///     Ends the profiling of an individuall object.
        /// </summary>
        /// <param name="item">individuall object.</param>
        /// <param name="infoText">The information text.</param>
        public void LoadObjectEnd(IVPItem item, string infoText = null)
        {
            if (IsDebugMessagesEnable == false)
                return;

            // Matching uses reference equality on the item plus the info text. With duplicate
            // starts, only the first match is removed per end call.
            var loader = ObjectProfilers.FirstOrDefault(o => o.ModelObject == item && o.InfoText == infoText);
            if (loader == null)
                return;

            ObjectProfilers.Remove(loader);
        }

        /// <summary>
        /// The VP object load profiler.
        /// </summary>
        internal class VPObjectLoadProfiler
        {
            /// <summary>
            /// Gets or sets the start time.
            /// </summary>
            /// <value>
            /// The start time.
            /// </value>
            public DateTime StartTime { get; set; }

            /// <summary>
            /// Gets or sets the model object.
            /// </summary>
            /// <value>
            /// The model object.
            /// </value>
            public IVPItem ModelObject { get; set; }

            /// <summary>
            /// Gets or sets the information text.
            /// </summary>
            /// <value>
            /// The information text.
            /// </value>
            public string InfoText { get; set; }
        }
    }
}
