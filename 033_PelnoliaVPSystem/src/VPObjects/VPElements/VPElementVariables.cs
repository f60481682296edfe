/*
 * Element holding a variables configuration, plus helpers that build a new variables element from
 * a catalog template and append it to a component. CreateTemplateItem finds the template's id
 * through a catalog accessor, then creates and initialises a data object for it. AppendToComponent
 * clones that template into the element context, marks it new, creates the item through the item
 * factory and adds it to the component's sub-items. Exchange saves the configuration when one is
 * set, and a nested creator registered with the element factory builds this type.
 */
using System;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;


namespace Pelnolia.VPSystem.VPObjects.VPElements
{

  public class VPElementVariables : VPElement, IElemVariables, IVPExchangeable
  {
    private IElemVariablesConfiguration _variablesConfiguration;


    public static bool RegisterCreator()
    {
      return VPElementFactory.Instance.RegisterCreator(new VPElementVariablesCreator());
    }

    public virtual IElemVariablesConfiguration VariablesConfiguration
    {
      get { return _variablesConfiguration; }
      set { _variablesConfiguration = value; }
    }

    protected VPElementVariables(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
      : base(owner, data, ownerProject)
    {
      // Reads the type value from the item data and discards the result.
      if (ItemData != null)
      {
        ItemData.Data.GetValue("type");
      }
    }


    #region IVPExchangeable Members
    public bool Exchange()
    {
      // save to element variable configuration if available
      if (VariablesConfiguration != null)
      {
        VariablesConfiguration.Save();
      }

      return true;
    }

    #endregion


    /// <summary>
    /// Returns null when no accessor is found, no template id is read, or no data object can be
    /// created for that id.
    /// </summary>
    internal static IVPItemDataObject CreateTemplateItem(IVPItemDataObject ownerDataItem)
    {
      var manager = VPBindingManager.Instance.DataManagement;
      // The accessor uses the same connector as the owner data's source, with catalog-management
      // binding; a missing accessor ends the method with null.
      var accessor = manager.GetAccessor(ownerDataItem.Accessor.DataSource.ConnectorBase,
        VPAccessorDataContext.EVPBindingType.Catalogmanagement);
      if (accessor == null)
        return null;

      // The context is switched to element templates before reading, so the read below targets
      // template data.
      accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.ElementTemplate;
      const string tgProperty1 = "variablesElement";
      const string tgProperty2 = "template";

      // read device base id
      Guid templateId = Guid.Empty;

      const string catalogName = "variablesElement";
      // The callback stores the id of each element read, so when several match the last one
      // delivered wins; if none is read the id stays empty and null is returned.
      Action<IVPDataElement> outAction = item => { templateId = item.Id; };
      ((IVPAccessorDataFactory)accessor).ReadData(outAction,
          new VPDataAccessorReadArguments(catalogName, null, tgProperty1, null, null, tgProperty2));

      // create data object
      if (templateId != Guid.Empty)
      {
        var dataObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);
        if (dataObject != null)
        {
          // The new data object is initialised with -1, then its configuration count and type
          // value are read and the results discarded before it is returned.
          dataObject.Init(-1);
          _ = dataObject.Configurations.Data.Count;
          dataObject.Data.GetValue("type");

          return dataObject;
        }
      }

      return null;
    }

    /// <summary>
    /// Append a variables element to the given component
    /// </summary>
    /// <param name="component"></param>
    internal static void AppendToComponent(IVPComponent component)
    {
      // CreateTemplateItem may return null. In that case no element is appended.
      var templateVariablesItem = CreateTemplateItem(component.ItemData);
      if (templateVariablesItem == null)
        return;
      // The template is cloned into the element data context instead of being attached directly.
      var variablesItemData = templateVariablesItem.Clone(VPAccessorDataContext.EVPDataSourceBaseContext.Element, true);

      // is new item, must be submitted to the database
      variablesItemData.Status = EVPItemStatus.New;


      // The configuration count and type value are read with results discarded before the item is
      // created.
      _ = variablesItemData.Configurations.Data.Count;
      variablesItemData.Data.GetValue("type");

      // create element
      VPItem element = VPItemFactory.Instance.CreateItem(component as IVPItemOwner, variablesItemData,
        component.OwnerProject);
      // The item is added only when the item factory produced a VPElementVariables; a null or
      // other result is dropped without error.
      if (element as VPElementVariables != null)
        component.SubItems.Add(element);
    }

    #region creator
    private class VPElementVariablesCreator : VPElementFactoryCreator
    {
      public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
      {
        // create a new element
        if (data == null)
          return null;

        // Matches item class element with variablesElement as either the base type or the item
        // type.
        if (data.ItemClass.Value == "element" && (data.ItemBaseType.Value == "variablesElement" || data.ItemType.Value == "variablesElement"))
        {
          return new VPElementVariables(ownerDevice, data, ownerProject);
        }
        return null;
      }
    }

    #endregion
  }
}
