using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;


namespace Pelnolia.S7System.Interfaces
{
    #region Implementieren eines IVPVariableTableInterfaceOwner
    //   To implemnt the in real usage IVPVariableTableInterfaceOwner you also need to implemnet every interface
    //   that is in a boolschen UND relation to the IVPVariableTableInterfaceOwner. Every IVPElement that should be added inside 
    //   of the element should have the same Owner (EvdPackage) and an element that is directly inside of the IVPVariableTableInterfaceOwner
    //   need to have the IVPVariableTableInterfaceOwner as its owner. 
    //   This is needed because the project is building the element structure from bottom to top. Every element fetches the project by
    //   asking his owner, if his owner is not the project it will ask his owner, till the owner is the project. Thereafter it creates
    //   the reverse "Ownerline" to the element that wants the project.
    #endregion



    /// <summary>
    /// Implement this interface if a propper setting source is needed.
    /// It will work for input and pre defined tag tables.
    /// </summary>
    public interface IVPVariableTableInterfaceOwner : IVPS7VariableOwner, IVPSettingSource
    {
        /// <summary>
        /// Project the table belongs to; each element asks its owner chain up to this project.
        /// </summary>
        IVPProject OwnerProject { get; set; }

        /// <summary>
        /// Checks for an existing group by group type rather than by name.
        /// </summary>
        bool IsVariableGroupExists(EVPS7VariableGroupType group);

        /// <summary>
        /// sender is the variable being named, so its own name is not counted as a clash.
        /// </summary>
        bool ExistVariable(object sender, string newName);
        /// <summary>
        /// Inserts after predecessor when one is given, otherwise appends.
        /// </summary>
        bool AppendVariable(IVPS7Variable s7Variable, IVPS7Variable predecessor = null, bool addButton = true, bool forceAppend = true);
        /// <summary>
        /// Returns the group created for the given name.
        /// </summary>
        IVPS7VariableGroup AppendVariableGroup(string group);
    }
}
