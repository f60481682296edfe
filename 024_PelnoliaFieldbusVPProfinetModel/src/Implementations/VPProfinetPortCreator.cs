using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations;

/// <summary>
/// Provides methods for creating and initializing Profinet port elements.
/// </summary>
internal static class VPProfinetPortCreator
{
    /// <summary>
    /// Initializes port elements for a Profinet component without specific system-defined submodules, using a default port count.
    /// </summary>
    /// <param name="pnComponent">The Profinet component for which port elements will be initialized.</param>
    /// <param name="defaultPortCount">The number of default port elements to create and initialize.</param>
    internal static void InitializePortElements(IVPComponent pnComponent, ushort defaultPortCount)
    {
        // Ports are built only for components in use, such as templates.
        if (pnComponent.ItemData.Data.Status != EVPItemStatus.InUse)
        {
            return;
        }

        var existingPortCount = pnComponent.Elements.OfType<IVPProfinetPortElement>().Count();
        // A matching port count means the ports already exist, so none are added twice. Any other
        // count, higher or lower, adds a full new set on top of the existing ports.
        if (existingPortCount == defaultPortCount)
        {
            return;
        }

        for (var portIndex = 0; portIndex < defaultPortCount; portIndex++)
        {
            if (CreatePortElement(pnComponent, portIndex) is VPProfinetPortElement portItem)
            {
                // Port child slots start at 3, so the port with index 0 gets slot 3.
                portItem.OnBoardValues.VBusChildSlot = portIndex + 3;
                portItem.DiagnosticAddress = (uint)VPProfinetConfiguration.BaseDiagnosticAddress;
                pnComponent.SubItems.Add(portItem);
            }
        }
    }

    /// <summary>
    /// Initializes port elements for a Profinet component based on system-defined submodule information.
    /// </summary>
    /// <param name="pnComponent">The Profinet component.</param>
    /// <param name="systemDefinedSubmoduleItems">The system-defined submodule items that define the number of port elements to create and initialize.</param>
    internal static void InitializePortElements(IVPComponent pnComponent, IEnumerable<IVPSystemDefinedSubmoduleItem> systemDefinedSubmoduleItems)
    {
        if (pnComponent.ItemData.Data.Status != EVPItemStatus.InUse)
        {
            return;
        }
         
        // The sequence is materialised once, because it is both counted and iterated.
        var systemDefinedSubmoduleItemList = systemDefinedSubmoduleItems.ToList();
        var existingPortCount = pnComponent.Elements.OfType<IVPProfinetPortElement>().Count();
        if (existingPortCount == systemDefinedSubmoduleItemList.Count)
        {
            return;
        }

        var portIndex = 0;
        foreach (var systemDefinedSubmoduleItem in systemDefinedSubmoduleItemList)
        {
            // A slot that cannot be created is skipped without advancing portIndex, so later ports
            // move down and take its index and child slot.
            if (CreatePortElement(pnComponent, portIndex) is not VPProfinetPortElement portItem)
            {
                continue;
            }

            portItem.OnBoardValues.VBusChildSlot = portIndex + 3;
            portItem.ParametrizationDisabled = systemDefinedSubmoduleItem.ParameterizationDisallowed;

            // Ports that disallow parameterisation keep their default diagnostic address.
            if (systemDefinedSubmoduleItem.ParameterizationDisallowed == false)
            {
                portItem.DiagnosticAddress = (uint)VPProfinetConfiguration.BaseDiagnosticAddress;
            }

            pnComponent.SubItems.Add(portItem);
            portIndex++;
        }
    }

    /// <summary>
    /// Creates a port element for a Profinet component.
    /// </summary>
    /// <param name="pnComponent">The Profinet component.</param>
    /// <param name="index">The index of the port element.</param>
    /// <returns>The created port element.</returns>
    private static IVPProfinetPortElement CreatePortElement(IVPComponent pnComponent, int index)
    {
        var template = VPProfinetPortElement.CreateTemplateItem(pnComponent.ItemData);
        IVPItemDataObject newItemData;

        // Without a template, the index-th existing "cpElementPnPort" sub-object is reused. This
        // throws if there are fewer such entries than the index requires.
        if (template == null)
        {
            newItemData = pnComponent.ItemData.SubObjects
                .Where(itemData => itemData.Name == "cpElementPnPort")
                .ToList()
                .ElementAt(index);
        }
        else
        {
            // The template is cloned so that each port gets its own data, which is marked in use.
            newItemData = template.Clone(VPAccessorDataContext.EVPDataSourceBaseContext.Template, true);
            newItemData.Status = EVPItemStatus.InUse;
        }

        // The cast throws if the factory returns an item that is not a port element.
        return (IVPProfinetPortElement)VPItemFactory
            .Instance
            .CreateItem(pnComponent as IVPItemOwner, newItemData, pnComponent.OwnerProject);
    }
}
