/*
 * Extension methods on data management that find and load project solution data. They read the
 * default solution template from catalog management, load a stored solution by id from project
 * management, list all stored solutions, and check whether a solution exists. The two loaders do
 * not throw; they record errors on the accessor's AccessorException, chaining onto any earlier
 * one, and return null or the data read so far.
 */
using System;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes;

namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
  public static class VPProjectTemplateExtension
  {
    /// <summary>
    /// Returns null when no catalog accessor is available, no template matches, or no data object
    /// can be created.
    /// </summary>
    public static IVPItemDataObject GetProjectTemplate(this IVPDataManagement manager, Guid connectorId)
    {
      Guid templateId = Guid.Empty;

      IVPDataAccessor catalogAccessor = manager.GetAccessor(connectorId, VPAccessorDataContext.EVPBindingType.Catalogmanagement);
      try
      {
        if (catalogAccessor != null)
        {
          catalogAccessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.Item;

          // The callback overwrites templateId on every match, so when several elements are read
          // the last one wins.
          Action<IVPDataElement> actionCallback = (item) =>
          {
            templateId = item.Id;
          };

          catalogAccessor.ReadData<IVPDataElement>(actionCallback, new VPDataAccessorReadArguments("defaultsolution", null, "projectSolution"));

          if (templateId != Guid.Empty)
          {
            IVPItemDataObject newData = VPItemDataObjectFactory.Instance.CreateDataObject(manager, catalogAccessor, templateId);
            if (newData != null)
            {
              newData.Init(-1);
              return newData;
            }
          }

          return null;
        }

      }
      catch (Exception ex)
      {
        // A first error becomes the accessor exception; a later one wraps the existing exception
        // as its inner cause.
        if (catalogAccessor != null)
          catalogAccessor.AccessorException = catalogAccessor.AccessorException == null ? new VPSystemException(manager, "::GetProjectTemplate", ex) { Message = ex.Message } : new VPSystemException(manager, "::GetProjectTemplate", ex.Message, catalogAccessor.AccessorException);

        return null;
      }

      return null;
    }

    /// <summary>
    /// Returns null for an empty projectId or a missing accessor; loaded data is initialized only
    /// when its status is New.
    /// </summary>
    public static IVPItemDataObject GetProjectSolutionData(this IVPDataManagement manager, Guid connectorId, Guid projectId)
    {
      IVPItemDataObject data = null;

      IVPDataAccessor accessor = manager.GetAccessor(connectorId, VPAccessorDataContext.EVPBindingType.Projectmanagement);
      try
      {
        if (accessor != null)
        {
          accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.ItemSolution;
          if (projectId != Guid.Empty)
          {
            data = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, projectId);

            if (data != null)
            {
              if (data.Status == VPTypes.Enumeration.EVPItemStatus.New)
                data.Init();
            }
          }
        }

        return data;
      }
      catch (Exception ex)
      {
        if (accessor != null)
          accessor.AccessorException = accessor.AccessorException == null ? new VPSystemException(manager, "::GetSymbolTableTemplate", ex) { Message = ex.Message } : new VPSystemException(manager, "::GetSymbolTableTemplate", ex.Message, accessor.AccessorException);
        return data;
      }
    }

    public static void GetAllAvailableProjects(this IVPDataManagement manager, Action<IVPDataElement> callback, Guid? connectorId = null, IVPDataAccessor accessor = null)
    {
      var connectorIdLocal = Guid.Empty;
      // A null or empty connector id falls back to the manager's default connector; a supplied
      // accessor is used as is, but its context is still overwritten.
      if (connectorId != null)
      {
        connectorIdLocal = (Guid) connectorId;
      }
      if (connectorIdLocal == Guid.Empty)
      {
        connectorIdLocal = manager.DefaultConnector;
      }
      if (accessor == null)
      {
        accessor = manager.GetAccessor(connectorIdLocal, VPAccessorDataContext.EVPBindingType.Projectmanagement);
      }

      if (accessor == null)
        return;

      accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.ItemSolution;
      // The callback is called for each solution element the accessor reads; nothing happens if no
      // accessor can be found.
      accessor.ReadData(callback, new VPDataAccessorReadArguments(null, null, "projectSolution"));
    }

    public static bool ExistsSolution(this IVPDataManagement manager, IVPDataAccessor accessor, Guid objectId)
    {
      // The cast throws InvalidCastException when the data source is not an IVPDataReader; the
      // result is true only for a non-null, non-empty selection.
      var results = ((IVPDataReader)accessor.DataSource).SelectItem(objectId);

      return results != null && results.Count > 0;
    }
  }
}
