/*
 * Lets a plugin read and change the custom properties, variable names and comments of one
 * configuration item. The IsCustomPropertyOf methods tell which kind of item an instance
 * describes.
 */
namespace EcViewPlugin
{
    public interface IEcViewEditCustomProperties
    {
        bool IsCustomPropertyOfDevice();
        bool IsCustomPropertyOfSlave();
        bool IsCustomPropertyOfMdpSlot();
        bool IsCustomPropertyOfVariable();
        bool IsAlignmentEntry();

        string GetSlaveName();
        string GetSlotName();

        string GetVariablePath();
        string GetVariableName();
        string GetVariableCustomName();
        string GetVariableDefaultName();
        /// <summary>
        /// If skipUpdateDependencies is omitted, it is false.
        /// </summary>
        void SetVariableCustomName(string variableName, bool skipUpdateDependencies = false);
        string GetVariableComment();
        void SetVariableComment(string variableComment);

        bool ContainsCustomPropertyKey(string id);
        string[] GetCustomPropertiesKeys();
        string GetCustomProperty(string key);
        void SetCustomProperty(string key, string val);
        void OnPropertyChanged(string propertyName);
    }
}
