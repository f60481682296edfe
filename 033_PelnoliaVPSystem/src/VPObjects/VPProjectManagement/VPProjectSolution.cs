/*
 * Models a project solution item that holds project sub-items, keeps author, comment, creation and
 * modification details and a setting id, and writes them into its item data. The nested creator
 * builds one only for item data of class "item" and type "projectSolution". The constructor makes
 * the first project the active one. CreateNewProject or InitializeProjectSolution then initialize
 * the projects and the active device. ExchangeData copies the metadata into the item data,
 * exchanges each project, validates and switches the data source, stopping at the first failure.
 * CloseSolution closes each project, and OnExit walks the whole sub-item tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.UserManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
  public class VPProjectSolution : VPItem, IVPItemUIOwner, IVPProjectSolution, IVPItem, IVPGlobalEventCacheOwner, IVPExchangeable, IVPSettingSource, IVPTreeItemExtension
  {
    private string _comment;
    private DateTime _creationTime;

    /// <summary>
    /// Reuses the tree caption, so the id changes whenever the configuration name changes.
    /// </summary>
    public string AutomationId => TreeCaption;

    public IVPLanguageManager LanguageManager => VPSystemLanguageManager.Instance;

    public IVPProject ActiveProject { get; set; }

    public IVPItemUI ItemUI { get; set; }

    public IVPUser Author { get; set; }
    public string Comment
    {
      get { return _comment; }
      set
      {
        _comment = value;
        this.RaisePropertyChanged(nameof(Comment));
      }
    }

    public string Creator
    {
      // Yields an empty string when no author is set; the setter resolves the user from the given
      // string through user management.
      get { return Author == null ? string.Empty : Author.FullName; }
      set
      {
        Author = VPBindingManager.Instance.UserManagement.GetUser(value);
        this.RaisePropertyChanged(nameof(Author));
      }
    }

    public string LastModificator { get; set; }

    public DateTime CreationTime
    {
      get
      {
        // Year 1 means the field still holds default(DateTime), so the first read stamps the
        // current local time without raising a change notification; later reads return that same
        // value.
        if (_creationTime.Year == 1)
        {
          _creationTime = DateTime.Now;
        }

        return _creationTime;
      }
      set
      {
        _creationTime = value;
        this.RaisePropertyChanged(nameof(CreationTime));
      }
    }
    public DateTime LastModificationTime { get; set; }

    /// <summary>
    /// Evaluated again on each enumeration, so it always reflects the current SubItems; the Select
    /// passes each item through unchanged.
    /// </summary>
    public IEnumerable<IVPProject> Projects => SubItems.OfType<IVPProject>().Select(item => item);

    public string CreatedOnVersion
    {
      get { return ItemData.Definitions.GetValue("sourceVersion", "value"); }
      set { ItemData.Definitions.SetValue("sourceVersion", "value", value, VPDataConvertFunction.EVPValueType.VT_WSTR); }
    }

    public Guid SettingId { get; set; }

    public Guid RootSettingId => SettingId;

    /// <summary>
    /// A localized prefix text, a space, then the configuration name of the solution.
    /// </summary>
    public string TreeCaption => VPSystemLanguageManager.Instance[5000072].Text + " " + ItemData.Configurations.Name;

    public IEnumerable<object> TreeItems => null;

    public IEnumerable<VPObject> TreeBusinessItems => null;

    public bool IsSymbolicMigrationNecessary { get; set; }

    private VPProjectSolution(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
    {
      // ElementAt(0) throws ArgumentOutOfRangeException when there is no project sub-item, so the
      // item data must already contain at least one project.
      ActiveProject = Projects.ElementAt(0);

      ItemUI = new VPItemUI(this) { IsItemTree = true, ItemTree = { IsExpanded = true } };

      // The setting id is taken from the data guid and written under "settingIdent"; ExchangeData
      // writes it again on each exchange.
      SettingId = this.ItemData.DataGuid;
      this.ItemData.Definitions.SetValue("settingIdent", "value", SettingId.ToString());
    }

    public override void SendMessageToAllSubItems(uint messageId)
    {
      try
      {
        try
        {
          // On IsSaved the solution stamps itself with the running assembly's major.minor
          // version, e.g. 3.1.
          if (messageId == EVPMessageId.IsSaved)
            CreatedOnVersion = VPAssemblyHelper.AssemblyVersion.ToString(2);
        }
        finally
        {
          base.SendMessageToAllSubItems(messageId);
        }
      }
      catch (Exception ex)
      {
        // Errors from stamping the version or from the base broadcast are reported to the debug
        // provider and not rethrown.
        VPDebugProvider.Fail(ex.Message);
      }
      finally
      {
        // Runs in the finally block, so for message id 1 the Name change notification fires even
        // when the broadcast failed.
        if (messageId == 1u)
          this.RaisePropertyChanged(nameof(Name));
      }
    }

    /// <summary>
    /// The source project is excluded, so keeping its own name passes; the result is true when no
    /// other project uses the name.
    /// </summary>
    public bool TestName(IVPProject source, string newProjectName)
    {
        // Case-insensitive check that no other project already uses newProjectName.
        return Projects.FirstOrDefault(prj => !Equals(prj, source) && (prj.ItemData.Configurations.Name.ToUpper() == newProjectName.ToUpper())) == null;
    }

    public void CreateNewProject(string projectName)
    {
      // The current user becomes the author, and both the solution and the active project take
      // projectName.
      Author = VPBindingManager.Instance.UserManagement.CurrentUser;

      ItemData.Configurations.Name = projectName;
      ActiveProject.ItemData.Configurations.Name = projectName;
      ItemData.Configurations.Autor = Author?.Name;
      ItemUI.ItemTree.IsExpanded = true;
      this.SetObjectAsNew(true);
      InitializeProjectSolution();
      // Overrides whatever CheckForSymbolicMigration derived during initialization, so a newly
      // created solution stores the flag as "False".
      IsSymbolicMigrationNecessary = false;
      ItemData.Definitions.SetValue("isSymbolicMigrationNecessary", "value", IsSymbolicMigrationNecessary.ToString(), VPDataConvertFunction.EVPValueType.VT_WSTR);
    }

    public void InitializeProjectSolution()
    {
      CheckForSymbolicMigration();
      // The cast throws InvalidCastException if a project sub-item is not a VPProject.
      foreach (var project in Projects.Cast<VPProject>())
      {
        project.Init();
      }

      if (ActiveProject != null)
      {
        //Init all active settings
        ActiveProject.ActiveDevice = null;
        // Selects the first CPU device and marks it active. With no CPU devices, the active device
        // stays null.
        ActiveProject.ActiveDevice = ActiveProject.CpuDevices.FirstOrDefault();
        if (ActiveProject.ActiveDevice != null)
          ActiveProject.ActiveDevice.IsActive = true;
      }
    }

    private void CheckForSymbolicMigration()
    {
      string value = ItemData.Definitions.GetValue("isSymbolicMigrationNecessary", "value");
      // A missing or empty stored value means migration is needed. An unparsable value leaves the
      // current property unchanged.
      if (string.IsNullOrEmpty(value))
      {
        IsSymbolicMigrationNecessary = true;
      }
      else
      {
        if (bool.TryParse(value, out bool result))
          IsSymbolicMigrationNecessary = result;
      }
    }
    public bool ExchangeData()
    {
      // Progress advances once per call, whatever the outcome.
      VPBindingManager.Instance.GlobalProgressExtensionInstance.IncrementProgressValue();

      // The metadata is written only while an item info exists and is busy. The flags below are
      // written in every case.
      if (ItemUI.IsItemInfo && ItemUI.ItemInfo.IsBusy)
      {
        // Filled only when empty, so an existing modifier is kept; the process user name is used
        // when no current user is logged in.
        if (string.IsNullOrEmpty(LastModificator))
        {
          LastModificator = VPBindingManager.Instance.UserManagement.CurrentUser != null
            ? VPBindingManager.Instance.UserManagement.CurrentUser.FullName
            : Environment.UserName;
        }

        LastModificationTime = DateTime.Now;
        ItemData.Data.SetValue("description", ItemData.Configurations.Name);
        ItemData.Data.SetValue("sort", "elementary");
        // Reading CreationTime here may stamp it with the current time if it was never set; both
        // times are stored as UTC timestamps.
        ItemData.Definitions.SetValue("creationtime", "value", VPDataConvertFunction.GetUtcTimeStamp(CreationTime));
        ItemData.Definitions.SetValue("modificationUser", "value", LastModificator);
        ItemData.Definitions.SetValue("modificationtime", "value", VPDataConvertFunction.GetUtcTimeStamp(LastModificationTime));
        ItemData.Configurations.SetValue("name", "value", ItemData.Configurations.Name);
        ItemData.Configurations.Comment = Comment;
      }

      ItemData.Definitions.SetValue("isSymbolicMigrationNecessary", "value", IsSymbolicMigrationNecessary.ToString(), VPDataConvertFunction.EVPValueType.VT_WSTR);
      ItemData.Definitions.SetValue("settingIdent", "value", SettingId.ToString());

      // Any stops at the first project that returns false, so later projects are not exchanged in
      // that call.
      if (Projects.Cast<VPProject>().Any(proj => proj.ExchangeData() == false))
      {
        VPLoggingFunctions.Write(this, "Exchange project data is failed", VPLogCategory.ProjectLog);
        return false;
      }

      if (!ItemData.Validate(Projects.Cast<VPProject>()))
      {
        VPLoggingFunctions.Write(this, "Validate of this solution is failed", VPLogCategory.ProjectLog);
        return false;
      }

      if (!ItemData.DataSourceChange(ItemData.Accessor.DataSource.TypeOfBinding))
      {
        VPLoggingFunctions.Write(this, "Changing object data source is failed", VPLogCategory.ProjectLog);

        return false;
      }

      return true;
    }

    bool IVPExchangeable.Exchange()
    {
      return ExchangeData();
    }

    void IVPProjectSolution.Init()
    {
      //Init all not Init Projects
      foreach (var project in Projects.Cast<VPProject>())
      {
        project.Init();
      }

      if (ActiveProject == null)
        ActiveProject = Projects.FirstOrDefault();
    }

    /// <summary>
    /// Each project is closed separately; a failing close is reported and the loop goes on with the
    /// next project.
    /// </summary>
    public void CloseSolution()
    {
      foreach (IVPProject project in Projects)
      {
        try
        {
          project.Close();
        }
        catch (Exception ex)
        {
          VPDebugProvider.Fail("Close of solution is aborted!", ex.Message);
        }
      }
    }

    public void OnExit()
    {
      // Dispose runs before the sub-item tree is walked, so the walk below happens on the disposed
      // solution.
      Dispose();
      foreach (VPItem project in SubItems)
      {
        if (project is IVPClearModellOnExit)
          ((IVPClearModellOnExit)project).OnExit();

        OnExit(project);
      }
    }
    /// <summary>
    /// Depth-first recursion over all descendants of item, calling OnExit on each one that
    /// implements IVPClearModellOnExit; the public OnExit handles the direct children.
    /// </summary>
    private void OnExit(VPItem item)
    {
      foreach (VPItem current in item.SubItems)
      {
        if (current is IVPClearModellOnExit)
          ((IVPClearModellOnExit)current).OnExit();

        OnExit(current);
      }
    }

    internal class VPProjectSolutionCreator : VPItemFactoryCreator
    {
      public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
      {
        VPItem result;

        // Any other class or type combination yields null.
        if (data.ItemClass.Value == "item" && data.ItemType.Value == "projectSolution")
        {
          result = new VPProjectSolution(owner, data, ownerProject);
        }
        else
        {
          result = null;
        }
        return result;
      }
    }
  }
}
