using System.Linq;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface for managing filtering options in an assignment list.
    /// </summary>
    public interface IVPAssignmentListFilter : IVPExchangeable
    {
        /// <summary>
        /// Indicates whether the section is in the process of initializing.
        /// While initializing is set to true, no property change notification is raised.
        /// Only after initialization is complete can the notification-related methods be called.
        /// </summary>
        bool IsInitializing
        {
            // The getter lets an implementation check this flag before raising a notification.
            // While it is true, no property change notification is raised.
            get;
            // Set this to true before assigning many filter values in a row, and set it back to
            // false when done. The notification-related methods may only be called once it is
            // false again. If it is left true, every later change goes unreported.
            set;           
        }

        /// <summary>Indicates whether element has changed.</summary>
        /// <remarks>
        /// <b>IsChanged</b> Gets or sets whether element has changed. 
        /// This property is only implemented to support persisting offline default filtering using the assignment object.
        /// Changes to read-only properties cannot be persisted since we cannot detect that the change came from outside of the assignment object.
        /// <br/>
        /// Internally IsChanged is set in properties that have a setter. 
        /// When the getter of the default setting changes (<see cref="AssignmentListIsExpanded"/>, <see cref="AssignmentListOnlyOverlappings"/>, <see cref="AssignmentListShowReferences"/>,
        /// <see cref="AssignmentListInputsEnabled"/>, <see cref="AssignmentListOutputsEnabled"/>, <see cref="AssignmentListMarkersEnabled"/>, 
        /// <see cref="AssignmentListTimesEnabled"/>, <see cref="AssignmentListCountersEnabled"/>, <see cref="AssignmentListPInputsEnabled"/>, <see cref="AssignmentListPOutputsEnabled"/> 
        /// or the corresponding min/max properties) the internal value is updated.
        /// <br/>
        /// When the getter of a property with a setter is invoked, the internal value is compared to the value from the properties itself.
        /// If the values do not match, the internal value is updated and <b>IsChanged</b> is set to <b>true</b>.
        /// </remarks>
        bool IsChanged { get; }

        /// <summary>
        /// Gets or sets a value that indicates whether the assignment lists has extended/expanded detail information for areas or references.
        /// </summary>
        /// <value>
        /// True if the assignment list is expanded, false will collapse it to a less details view.
        /// </value>
        bool AssignmentListIsExpanded { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether the assignment list automatially updates the assignments.
        /// </summary>
        /// <value>
        /// True if auto updates are enabled
        /// </value>
        bool AssignmentListAutoUpdate { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether the assingment list show only overlapping assignments.
        /// </summary>
        /// <value>
        /// True to show only overlapping symbols, otherwise false
        /// </value>
        bool AssignmentListOnlyOverlappings { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether the assingment list show references.
        /// </summary>
        /// <value>
        ///  True to show references, otherwise false.
        /// </value>
        bool AssignmentListShowReferences { get; set; }

        /// <summary>Gets or sets whether the inputs area in the assignment list should be enabled for display.</summary>
        /// <value><b>True</b> to show the inputs area, otherwise <b>false</b> if this area should be hindden.</value>
        bool AssignmentListInputsEnabled { get; set; }

        /// <summary>Gets or sets whether the outputs area in the assignment list should be enabled for display.</summary>
        /// <value><b>True</b> to show the outputs area, otherwise <b>false</b> if this area should be hindden.</value>
        bool AssignmentListOutputsEnabled { get; set; }

        /// <summary>Gets or sets whether the markers areas in the assignment list should be enabled for display.</summary>
        /// <value><b>True</b> to show the markers area, otherwise <b>false</b> if this area should be hindden.</value>
        bool AssignmentListMarkersEnabled { get; set; }

        /// <summary>Gets or sets whether the times area in the assignment list should be enabled for display.</summary>
        /// <value><b>True</b> to show the times area, otherwise <b>false</b> if this area should be hindden.</value>
        bool AssignmentListTimesEnabled { get; set; }

        /// <summary>Gets or sets whether the counters area in the assignment list should be enabled for display.</summary>
        /// <value><b>True</b> to show the counters area, otherwise <b>false</b> if this area should be hindden.</value>
        bool AssignmentListCountersEnabled { get; set; }

        /// <summary>Gets or sets whether the peripheral inputs area in the assignment list should be enabled for display.</summary>
        /// <value><b>True</b> to show the peripheral inputs area, otherwise <b>false</b> if this area should be hindden.</value>
        bool AssignmentListPInputsEnabled { get; set; }

        /// <summary>Gets or sets whether the peripheral input area in the assignment list should be enabled for display.</summary>
        /// <value><b>True</b> to show the peripheral outputs area, otherwise <b>false</b> if this area should be hindden.</value>
        bool AssignmentListPOutputsEnabled { get; set; }

        /// <summary>Gets or sets value if the addresses in the inputs area should be start at least with this address number.</summary>
        /// <value>The value of the minimum input address that should be displayed.</value>
        ushort AssignmentListInputsMin { get; set; }

        /// <summary>Gets or sets value if the addresses in the outputs area should be start at least with this address number.</summary>
        /// <value>The value of the minimum output address that should be displayed.</value>
        ushort AssignmentListOutputsMin { get; set; }

        /// <summary>Gets or sets value if the addresses in the marker area should be start at least with this address number.</summary>
        /// <value>The value of the minimum marker address that should be displayed.</value>
        ushort AssignmentListMarkersMin { get; set; }

        /// <summary>Gets or sets value if the addresses in the times area should be start at least with this address number.</summary>
        /// <value>The value of the minimum time address that should be displayed.</value>
        ushort AssignmentListTimesMin { get; set; }

        /// <summary>Gets or sets value if the addresses in the counters area should be start at least with this address number.</summary>
        /// <value>The value of the minimum counter address that should be displayed.</value>
        ushort AssignmentListCountersMin { get; set; }

        /// <summary>Gets or sets value if the addresses in the peripheral input area should be start at least with this address number.</summary>
        /// <value>The value of the minimum peripheral input address that should be displayed.</value>
        ushort AssignmentListPInputsMin { get; set; }

        /// <summary>Gets or sets value if the addresses in the peripheral output area should be start at least with this address number.</summary>
        /// <value>The value of the minimum peripheral output address that should be displayed.</value>
        ushort AssignmentListPOutputsMin { get; set; }

        /// <summary>Gets or sets value if the addresses in the inputs area should be end with at most this address number.</summary>
        /// <value>The value of the maximum input address that should be displayed.</value>
        ushort AssignmentListInputsMax { get; set; }

        /// <summary>Gets or sets value if the addresses in the outputs area should be end with at most this address number.</summary>
        /// <value>The value of the maximum output address that should be displayed.</value>
        ushort AssignmentListOutputsMax { get; set; }

        /// <summary>Gets or sets value if the addresses in the marker area should be end with at most this address number.</summary>
        /// <value>The value of the maximum marker address that should be displayed.</value>
        ushort AssignmentListMarkersMax { get; set; }

        /// <summary>Gets or sets value if the addresses in the times area should be end with at most this address number.</summary>
        /// <value>The value of the maximum time address that should be displayed.</value>
        ushort AssignmentListTimesMax { get; set; }

        /// <summary>Gets or sets value if the addresses in the counters area should be end with at most this address number.</summary>
        /// <value>The value of the maximum counter address that should be displayed.</value>
        ushort AssignmentListCountersMax { get; set; }

        /// <summary>Gets or sets value if the addresses in the peripheral input area should be end with at most this address number.</summary>
        /// <value>The value of the maximum peripheral input address that should be displayed.</value>
        ushort AssignmentListPInputsMax { get; set; }

        /// <summary>Gets or sets value if the addresses in the peripheral output area should be end with at most this address number.</summary>
        /// <value>The value of the maximum peripheral output address that should be displayed.</value>
        ushort AssignmentListPOutputsMax { get; set; }
    }
}
