/*
 * Carries report data between a business item and the reporting command: the source item, a lazily
 * made clone of its data and a keyed dictionary of report settings. The constructor loads the
 * settings from the project's metaInfo XML under reportconfig, or fills defaults when the project
 * has no metaInfo. SaveReportConfigurationDataToProject writes them back in the same field format
 * that the loader reads. ExecuteCommand passes this object to the reporting executor,
 * OnPrepareReportData lets the source fill the clone, and Dispose releases the clone and the
 * report stream.
 */
namespace Pelnolia.VPSystem.VPObjects.VPDocument
{
  #region Using
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.IO;
  using System.Linq;
  using System.Xml.Linq;
  using Pelnolia.VPSystem.VPFunctions;
  using Pelnolia.VPSystem.VPManagement;
  using Pelnolia.VPSystem.VPManagement.CommandManagement;
  using Pelnolia.VPSystem.VPObjects.VPActionObjects;
  using Pelnolia.VPSystem.VPObjects.VPData;
  using Pelnolia.VPSystem.VPObjects.VPFolders;
  using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
  #endregion Using
  public class VPReportExchangeInfo : IVPReportExchangeInfo
  {
    #region Fields
    /// <summary>
    /// Serves as the default setting, as the getter's fallback when the key is missing, and as the
    /// replacement for stored values above 1.
    /// </summary>
    private const float DefaultScaleFactor = 0.4f;
    private bool _disposed;
    /// <summary>
    /// Keyed by setting names such as "CREATOR" or "GRAPHICALSCALEFACTOR"; each value wraps typed
    /// content.
    /// </summary>
    private Dictionary<string, IVPReportConfigurationDataContent> _reportConfigurationData;
    private IVPItem _source;
    /// <summary>
    /// The clone handed to reporting; it is created on first access so that the source's live data
    /// stays untouched.
    /// </summary>
    private IVPItemDataObject _dataSource;
    private IVPItemDataObject _dataSourceOriginal;
    #endregion

    #region Properties
    private IVPCommandManager CommandMgr { get; set; }
    #endregion

    #region Construction
    /// <summary>
    /// Throws ArgumentNullException when either argument is null; Initialize also throws when the
    /// source has no ItemData.
    /// </summary>
    public VPReportExchangeInfo(IVPCommandManager ownerCommandManager, IVPItem sourceContext)
    {
      if (ownerCommandManager == null)
      {
        throw new ArgumentNullException("ownerCommandManager", @"The command manager instance is null");
      }

      if (sourceContext == null)
      {
        throw new ArgumentNullException("sourceContext", @"The business source instance is null");
      }

      _source = sourceContext;
      Initialize(ownerCommandManager);
    }
    #endregion

    #region Methods
    /// <summary>
    /// The dictionary is created before the ItemData check, and the settings come from the active
    /// project of a solution or otherwise from the source's owning project.
    /// </summary>
    private void Initialize(IVPCommandManager ownerCommandManager)
    {
      CommandMgr = ownerCommandManager;
      _reportConfigurationData = new Dictionary<string, IVPReportConfigurationDataContent>();
      if (_source.ItemData == null)
      {
        throw new ArgumentNullException("ItemData", @"The data source instance is null");
      }

      _dataSourceOriginal = _source.ItemData;
      InitializeConfiguration(_source is IVPProjectSolution ? (_source as IVPProjectSolution).ActiveProject : _source.OwnerProject);
    }

    private void InitializeConfiguration(IVPProject project)
    {
      // Null when there is no project, the project has no data or no metaInfo value is stored;
      // only then are the defaults below added.
      var projectConfig = project?.ItemData?.Configurations.GetXmlValue("metaInfo", "x_value");
      if (projectConfig == null)
      {
        _reportConfigurationData.Add("CREATOR", new VPReportConfigurationDataContent<string>(_dataSourceOriginal.GetModificationUser()));
        _reportConfigurationData.Add("PROJECT", new VPReportConfigurationDataContent<string>(_dataSourceOriginal.Configurations.Name));
        _reportConfigurationData.Add("CUSTOMER", new VPReportConfigurationDataContent<string>(string.Empty));
        _reportConfigurationData.Add("AUTHOR", new VPReportConfigurationDataContent<string>(_dataSourceOriginal.Configurations.Autor));
        _reportConfigurationData.Add("STATE", new VPReportConfigurationDataContent<string>("DRAFT"));
        _reportConfigurationData.Add("USERFIELDLONG", new VPReportConfigurationDataContent<string>(string.Empty));
        _reportConfigurationData.Add("USERFIELDSHORT", new VPReportConfigurationDataContent<string>(string.Empty));
        _reportConfigurationData.Add("FILTER", new VPReportConfigurationDataContent<XElement>(new XElement("filterproperties")));
        _reportConfigurationData.Add("COVERSHEETPATH", new VPReportConfigurationDataContent<string>(string.Empty));
        _reportConfigurationData.Add("COVERSHEETSTREAM", new VPReportConfigurationDataContent<MemoryStream>(new MemoryStream()));
        _reportConfigurationData.Add("HEADERLOGOPATH", new VPReportConfigurationDataContent<string>(string.Empty));
        _reportConfigurationData.Add("HEADERLOGOSTREAM", new VPReportConfigurationDataContent<MemoryStream>(new MemoryStream()));
        _reportConfigurationData.Add("PROGRAMLAYOUT", new VPReportConfigurationDataContent<int>(1));
        _reportConfigurationData.Add("BACKGROUNDCOLOR_CI", new VPReportConfigurationDataContent<Color>(Color.FromArgb(255, 0, 86, 185)));
        _reportConfigurationData.Add("FOREGROUNDCOLOR_CI", new VPReportConfigurationDataContent<Color>(Color.White));
        _reportConfigurationData.Add("GRAPHICALSCALEFACTOR", new VPReportConfigurationDataContent<float>(DefaultScaleFactor));
      }
      else
      {
        // When metaInfo exists but has no reportconfig element, the dictionary stays empty and the
        // color and scale getters fall back to their built-in values.
        var reportConfiguration = projectConfig.Element("reportconfig")?.Elements("field");
        if (reportConfiguration != null)
        {
          // A key repeated in the XML makes Dictionary.Add throw ArgumentException.
          foreach (var element in reportConfiguration)
          {
            var key = element.Attribute("key");
            var value = element.Attribute("value");
            // A field with a key, no value attribute and a child element is read as XML content; a
            // keyed field with neither a value nor a child is skipped.
            if ((key != null) && (value == null) && (element.Elements().FirstOrDefault() != null))
            {
              // XElement content such as "FILTER" is stored as a nested child element.
              _reportConfigurationData.Add(key.Value, new VPReportConfigurationDataContent<XElement>(new XElement(element.Elements().First())));
              continue;
            }

            if ((key != null) && (value != null))
            {
              switch (key.Value)
              {
                case "COVERSHEETSTREAM":
                case "HEADERLOGOSTREAM":
                  // Stream content is stored as Base64; an invalid string makes
                  // Convert.FromBase64String throw FormatException.
                  _reportConfigurationData.Add(key.Value, new VPReportConfigurationDataContent<MemoryStream>(new MemoryStream(Convert.FromBase64String(value.Value))));
                  break;
                case "BACKGROUNDCOLOR_CI":
                case "FOREGROUNDCOLOR_CI":
                  long intValue;
                  // Colors are saved as the signed ARGB integer from ToArgb, so opaque white is
                  // stored as -1 and parsed back through the cast to int.
                  if (!long.TryParse(value.Value, out intValue))
                  {
                    // An unparsable entry is skipped, leaving the key absent so that the getters
                    // use their fallbacks.
                    continue;
                  }

                  _reportConfigurationData.Add(key.Value, new VPReportConfigurationDataContent<Color>(Color.FromArgb((int)intValue)));
                  break;
                case "PROGRAMLAYOUT":
                  int programLayoutValue;
                  if (!int.TryParse(value.Value, out programLayoutValue))
                  {
                    continue;
                  }

                  _reportConfigurationData.Add(key.Value, new VPReportConfigurationDataContent<int>(programLayoutValue));
                  break;
                case "GRAPHICALSCALEFACTOR":
                  float scaleFactor;
                  // Parsed with the current culture, matching the ToString call used when saving.
                  if (!float.TryParse(value.Value, out scaleFactor))
                  {
                    continue;
                  }
                  // Only values above 1 are replaced: "2.5" becomes 0.4, while "0.8" and negative
                  // values are kept.
                  if (scaleFactor > 1)
                  {
                    scaleFactor = DefaultScaleFactor;
                  }
                  _reportConfigurationData.Add(key.Value, new VPReportConfigurationDataContent<float>(scaleFactor));
                  break;
                default:
                  // Any key not handled above is kept as a string.
                  _reportConfigurationData.Add(key.Value, new VPReportConfigurationDataContent<string>(value.Value));
                  break;
              }
            }
          }
        }
      }
    }
    #endregion

    #region IVPReportExchangeInfo Member
    IVPItem IVPReportExchangeInfo.ItemObjectSource
    {
      get { return _source; }
    }

    IVPItemDataObject IVPReportExchangeInfo.ObjectDataSource
    {
      // The clone is made once and reused, so later changes to the source's data do not reach it.
      get { return _dataSource ?? (_dataSource = _dataSourceOriginal.Clone()); }
    }

    string IVPReportExchangeInfo.ReportFullPath { get; set; }

    MemoryStream IVPReportExchangeInfo.ReportContentStream { get; set; }

    EVPReportType IVPReportExchangeInfo.ReportContentType { get; set; }

    Dictionary<string, IVPReportConfigurationDataContent> IVPReportExchangeInfo.ReportConfigurationData
    {
      get { return _reportConfigurationData; }
    }

    Color IVPReportExchangeInfo.BackgroundCiColor
    {
      get
      {
        // Without a stored entry this returns a fixed fallback color, not the default added when
        // metaInfo is missing.
        return !_reportConfigurationData.ContainsKey("BACKGROUNDCOLOR_CI")
          ? Color.FromArgb(80, 25, 146, 99)
          : (Color)_reportConfigurationData["BACKGROUNDCOLOR_CI"].Content;
      }

      set
      {
        // Replaces any existing entry with fresh Color content, so the save writes it as an ARGB
        // value.
        if (_reportConfigurationData.ContainsKey("BACKGROUNDCOLOR_CI"))
        {
          _reportConfigurationData.Remove("BACKGROUNDCOLOR_CI");
        }

        _reportConfigurationData.Add("BACKGROUNDCOLOR_CI", new VPReportConfigurationDataContent<Color>(value));
      }
    }

    Color IVPReportExchangeInfo.ForegroundCiColor
    {
      get
      {
        return !_reportConfigurationData.ContainsKey("FOREGROUNDCOLOR_CI")
          ? Color.White
          : (Color)_reportConfigurationData["FOREGROUNDCOLOR_CI"].Content;
      }

      set
      {
        if (_reportConfigurationData.ContainsKey("FOREGROUNDCOLOR_CI"))
        {
          _reportConfigurationData.Remove("FOREGROUNDCOLOR_CI");
        }

        _reportConfigurationData.Add("FOREGROUNDCOLOR_CI", new VPReportConfigurationDataContent<Color>(value));
      }
    }

    float IVPReportExchangeInfo.ScaleFactor
    {
      get
      {
        return !_reportConfigurationData.ContainsKey("GRAPHICALSCALEFACTOR") 
          ? DefaultScaleFactor 
          : (float)_reportConfigurationData["GRAPHICALSCALEFACTOR"].Content;
      }

      set
      {
        if (_reportConfigurationData.ContainsKey("GRAPHICALSCALEFACTOR"))
        {
          _reportConfigurationData.Remove("GRAPHICALSCALEFACTOR");
        }

        _reportConfigurationData.Add("GRAPHICALSCALEFACTOR", new VPReportConfigurationDataContent<float>(value));
      }
    }

    public bool ExecuteCommand(string commandParameter)
    {
      // Picks the first system command executor of the REPORTING command group. Without one, nothing
      // runs and false is returned.
      var printCmd = CommandMgr.GetExecutors()?.OfType<IVPSystemCommandExecuter>().FirstOrDefault(grp => grp.CommandGroup.Identifier.Id == (int)EVPCommandGroupIdentifier.REPORTING);
      if (printCmd != null)
      {
        CommandMgr.ExecuteCommand(printCmd, commandParameter, this);
        return true;
      }

      return false;
    }

    public bool OnPrepareReportData()
    {
      // Returns false when the source is not a report item; reading ObjectDataSource here creates
      // the clone if it does not exist yet.
      return (_source as IVPReportItem)?.PrepareReportData((this as IVPReportExchangeInfo).ObjectDataSource) ?? false;
    }

    /// <summary>
    /// Rebuilds the reportconfig element from scratch and stores it in the project's metaInfo,
    /// creating metaInfo when it is missing. Returns false only when no project can be found.
    /// </summary>
    bool IVPReportExchangeInfo.SaveReportConfigurationDataToProject()
    {
      var project = _source is IVPProjectSolution ? (_source as IVPProjectSolution).ActiveProject : _source?.OwnerProject;
      if (project != null)
      {
        var configData = project.ItemData.Configurations.GetXmlValue("metaInfo", "x_value") ?? new XElement("projectMetaInfo");
        // Setting the value to null removes the old reportconfig, so the fresh element added next
        // is the only one present.
        configData.SetElementValue("reportconfig", null);
        configData.Add(new XElement("reportconfig"));
        var reportConfig = configData.Element("reportconfig");
        if (reportConfig == null)
        {
          return false;
        }

        foreach (KeyValuePair<string, IVPReportConfigurationDataContent> keyValuePair in _reportConfigurationData)
        {
          var dataField = new XElement("field");
          dataField.SetAttributeValue("key", keyValuePair.Key);
          // Object-typed content is stored in the form the loader reads back: XML as a nested
          // child, a Color as its ToArgb integer, and anything else as the Base64 of a
          // MemoryStream, which is empty when the content is not a stream. Other types are written
          // through ToString, for example 0.4 becomes "0.4".
          if (keyValuePair.Value.ContentType == TypeCode.Object)
          {
            if (keyValuePair.Value.Content is XElement)
            {
              dataField.Add(keyValuePair.Value.Content);
            }
            else if (keyValuePair.Value.Content is Color)
            {
              dataField.SetAttributeValue("value", ((Color)keyValuePair.Value.Content).ToArgb());
            }
            else
            {
              var binData = Convert.ToBase64String((keyValuePair.Value.Content as MemoryStream)?.ToArray() ?? new byte[0]);
              dataField.SetAttributeValue("value", binData);
            }
          }
          else
          {
            dataField.SetAttributeValue("value", keyValuePair.Value.Content?.ToString());
          }

          reportConfig.Add(dataField);
        }

        project.ItemData.Configurations.SetValue("metaInfo", "x_value", configData);
        // Marks the project as changed; a project that also owns UI is flagged as changed there as
        // well.
        project.HasChanges = true;
        if (!(project is IVPItemUIOwner item))
        {
          return true;
        }
        
        item.SetObjectAsChanged();
        return true;
      }

      return false;
    }
    #endregion

    #region IDisposable member
    void IDisposable.Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Guarded by _disposed, so a repeated call does nothing. It disposes only the clone and the
    /// report stream, never the source's own data, clears the settings and requests a synchronous
    /// recycle.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (_disposed)
      {
        return;
      }

      if (disposing)
      {
        _source = null;
        _dataSourceOriginal = null;
        CommandMgr = null;
        _dataSource?.Dispose();
        _dataSource = null;
        _reportConfigurationData?.Clear();
        (this as IVPReportExchangeInfo).ReportContentStream?.Dispose();
        VPBindingManager.Instance.ModelViewManager?.RecycleManager?.CollectSynchron();
      }

      _disposed = true;
    }
    #endregion
  }
}
