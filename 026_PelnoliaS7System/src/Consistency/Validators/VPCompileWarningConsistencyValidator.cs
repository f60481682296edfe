/*
 * Reports a block whose last compile ended with warnings. It views the member as a block, a UI
 * owner and an item, and fails when any of these views is missing. Discarded items pass. When the
 * block has compile warnings, it only sets an asynchronous warning on the item UI and returns
 * false.
 */
using System.Windows;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Consistency.Validators
{
    /// <summary>
    /// The <see cref="VPCompileWarningConsistencyValidator"/> validates the compile warning state of the <see cref="IVPS7Block"/>.
    /// </summary>
    internal class VPCompileWarningConsistencyValidator : IVPConsistencyValidator
    {
        #region Implementation of IVPConsistencyValidator

        EVPConsistencyValidatorPriority IVPConsistencyValidator.Priority
        {
            get
            {
                return EVPConsistencyValidatorPriority.Dependent;
            }
        }

        bool IVPConsistencyValidator.CheckConsistency(IVPConsistencyMember consistencyMember)
        {
            var codeUnit = consistencyMember as IVPS7Block;
            var itemUi = consistencyMember as IVPItemUIOwner;
            var item = consistencyMember as IVPItem;
            // A member lacking any of these three views is reported as inconsistent.
            if ((codeUnit == null) || (itemUi == null) || (item == null))
            {
                return false;
            }

            if (item.ItemData.Status == EVPItemStatus.Discarded)
            {
                return true;
            }

            if (codeUnit.HasCompileWarning)
            {
                // The label is the parsed block type, the block number and the member name in
                // parentheses, and both texts use text id 20001035, the second prefixed with a
                // line break.
                itemUi.SetObjectConsistencyWarningAsync(new VPItemInfoStatusInfoConsistencyWarning(string.Format("{0}{1} ({2})", S7BlockTypes.Parse(codeUnit.Header.BlockType), codeUnit.Header.BlockNumber, ((IVPConsistencyMemberBlock)codeUnit).Name), VPS7SystemLanguageManager.Instance.GetText(20001035, "@Die letzte Baustein Kompilierung wurde mit Warnungen abgeschlossen."), string.Format("\n{0}", VPS7SystemLanguageManager.Instance.GetText(20001035, "@Die letzte Baustein Kompilierung wurde mit Warnungen abgeschlossen."))));
                // Unlike the compile-required check, no provider message or action is created
                // here.
                return false;
            }

            return true;
        }
        #endregion
    }
}
