using System.Xml.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7ReferenceList
    /// </summary>
    public interface IVPS7ReferenceList : IVPReferenceModel, IVPExchangeable
    {
        /// <summary>
        /// Gets or sets the s7 s7 reference list filter.
        /// </summary>
        /// <value>
        /// The <see cref="IVPS7ReferenceListFilter"/> s7 s7 reference list filter.
        /// </value>
        IVPS7ReferenceListFilter S7S7ReferenceListFilter { get; set; }

        /// <summary>
        /// Gets or sets the command router <see cref="IVPCommandRouter"/>.
        /// </summary>
        /// <value>
        /// The command router.
        /// </value>
        IVPCommandRouter CommandRouter { get; set; }

		/// <summary>
		/// Gets a value indicating whether [data has come from XML].
		/// </summary>
		/// <value>
		///   <c>true</c> if [data has come from XML]; otherwise, <c>false</c>.
		/// </value>
        bool DataHasComeFromXml { get; }

        /// <summary>
        /// Gets a value indicating whether [expand states have changed].
        /// True if any expand/collapse operations are performed, otherwise false.
        /// </summary>
        /// <value>
        /// The <see cref="XElement"/> expand states xml.
        /// </value>
        bool ExpandStatesHaveChanged { get; }

        /// <summary>
        /// XML Element with current expand states of Blocks and Networks.
        /// Used for statistics about reference list usability.
        /// </summary>
        XElement CurrentExpandStates { get; set; }

        /// <summary>
        /// Updates the reference list.
        /// </summary>
        Task UpdateReferenceListAsync();

        /// <summary>
        /// Updates the reference list filter.
        /// </summary>
        Task UpdateReferenceListFilterAsync();

        /// <summary>
        /// Checks the isChanged flags of the reference items before a reference list update. If all isChanged flags false no update is necessary.
        /// </summary>
        /// <param name="isChanged">if set to <c>true</c> [is changed].</param>
        /// <param name="timeStamp">The time stamp.</param>
        /// <param name="blockType">Type of the block.</param>
        /// <returns></returns>
        bool CheckIfUpdateNecessary(bool isChanged, S7TimeStamp timeStamp, IVPS7ReferenceItem blockType = null);

        /// <summary>
        /// Creates a list of items <see cref="IVPS7ReferenceItem"/> from a Xml <see cref="XElement"/> element.
        /// </summary>
        /// <param name="timeStamp">The time stamp.</param>
        /// <param name="blockType">Type of the block.</param>
        /// <param name="block">The block.</param>
        /// <returns></returns>
        IVPS7ReferenceItem CreateItem(S7TimeStamp timeStamp,
          Pelnolia.S7System.S7Block.VPS7BlockType blockType,
          IVPS7ReferenceItem block = null);

        /// <summary>
        /// Gets all data items from the list
        /// </summary>
        /// <returns></returns>
        IEnumerable<IVPS7RefListDataItem> GetAllDataItems();

        /// <summary>
        /// True when the reference list has to be rebuilt.
        /// </summary>
        bool IsUpdateNeeded();

        /// <summary>
        /// Resets the update flags.
        /// </summary>
        void ResetUpdateFlags();

        /// <summary>
        /// Sets up the list before it is first used.
        /// </summary>
        void InitList();

        /// <summary>
        /// Checks the items and sets the change flags that IsUpdateNeeded reports.
        /// </summary>
        void CheckIfListHasChanged();

        /// <summary>
        /// Saves the expand states to a member variable. Needed for statistical study of reference list usability.
        /// </summary>
        /// <param name="xElement">An <see cref="XElement"/>.</param>
        /// <param name="indicateChange">if set to <c>true</c> [indicate change].</param>
        void SaveExpandStates(XElement xElement, bool indicateChange);

        /// <summary>
        /// Gets the state of the expand.
        /// </summary>
        /// <returns><see cref="XElement"/></returns>
        XElement GetExpandStates();

        /// <summary>
        /// Evaluate if block symbols in open reference list have changed.
        /// </summary>
        /// <returns><c>true</c> if block symbols have changed; otherwise, <c>false</c>.</returns>
        bool CheckMnemonicChange();
    }
}
