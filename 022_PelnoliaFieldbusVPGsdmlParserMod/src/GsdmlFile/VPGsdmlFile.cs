using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile
{
  /// <summary>
  ///   Helperclass for representation of a GSDML-file.
  /// </summary>
  public class VPGsdmlFile : IVPExternalDeviceDefinitionFile
  {
    /// <summary>
    ///   The loaded XML document of this instance.
    /// </summary>
    private XDocument _xDocument;

    /// <summary>
    ///   The GSDML schema version.
    /// </summary>
    public string SchemaVersion { get; set; }

    /// <summary>
    ///   The version of the GSDML file.
    /// </summary>
    public string FileVersion { get; set; }

    /// <summary>
    ///   The actual file name including the extension.
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    ///   The absolute path of the GSDML file.
    /// </summary>
    public string FilePath { get; set; }

    /// <summary>
    ///   The absolute GSDML file name including the file extension.
    /// </summary>
    public string FullFileName { get; set; }

    /// <summary>
    ///   The loaded XML document of this instance.
    /// </summary>
    public XDocument GsdmlDocument
    {
      get { return _xDocument; }
    }

    /// <summary>
    ///   Indicates whether the file content is a valid XML document or not.
    /// </summary>
    public bool IsValid { get; set; } = false;

    /// <summary>
    ///   Time to read and build instances [ms].
    /// </summary>
    public long ParseTime { get; set; }

    /// <summary>
    ///   Time to read and build instances [TimeSpan.Ticks].
    /// </summary>
    public long ParseTicks { get; set; }

    /// <summary>
    ///   Indicates whether the base information like the Vendor-Name,... are read or not.
    /// </summary>
    public bool IsBaseInformationParsed { get; set; }

    /// <summary>
    ///   The device identity.
    /// </summary>
    public VPDeviceIdentity DeviceIdentity { get; set; }

    /// <summary>
    ///   The device function.
    /// </summary>
    public VPDeviceFunction DeviceFunction { get; set; }

    /// <summary>
    ///   The language reference to used languages.
    /// </summary>
    internal VPExternalTextList ExternalTextList { get; set; }

    /// <summary>
    ///   All Texts defined in the GSDML-file. Helper for DataBinding.
    /// </summary>
    public Dictionary<int, IVPExternalParameterTextEntry> ParamTextEntries { get; set; }

    /// <summary>
    ///   The devices defined in ISO15745Profile/ProfileBody/ApplicationProcess/DeviceAccessPointList
    /// </summary>
    public List<VPDeviceAccessPointItem> Devices { get; set; }

    /// <summary>
    ///   The module definitions.
    /// </summary>
    public List<VPModuleItem> Modules { get; set; }

    /// <summary>
    ///   The sub module definition.
    /// </summary>
    public List<VPSubModuleItem> SubModules { get; set; }

    /// <summary>
    ///   The value items.
    /// </summary>
    internal List<VPValueItem> ValueList { get; set; }

    /// <summary>
    ///   The graphics for the fieldbus node.
    /// </summary>
    internal List<VPGraphicItem> GraphicsList { get; set; }

    /// <summary>
    ///   The categories are used for identification when comparing the modules with other
    ///   fieldbus configurators. Most of the fieldbus configurators only writes the module name when exporting the
    ///   configuration. Hence the category information could be used to determine to which module category the module
    ///   belongs to.
    /// </summary>
    public List<VPCategoryItem> CategoryList { get; set; }

    /// <summary>
    /// Channel diagnostic entries read from ChannelDiagList; null until Parse has run.
    /// </summary>
    internal List<VPChannelDiagItem> ChannelDiagList { get; set; }
    /// <summary>
    /// Unit diagnostic type entries read from UnitDiagTypeList; null until Parse has run.
    /// </summary>
    internal List<VPUnitDiagTypeItem> UnitDiagTypeList { get; set; }

    /// <summary>
    ///   Initializes a new instance of the <see cref="VPGsdmlFile" /> class using a XML document loaded from file.
    /// </summary>
    /// <param name="fullname">The absolute file name.</param>
    public VPGsdmlFile(string fullname)
    {
      FilePath = Path.GetDirectoryName(fullname);
      FileName = Path.GetFileName(fullname);
      FullFileName = fullname;
      // Default used when no schema reference is found in the root attributes;
      // ParseBaseInformation may replace it.
      SchemaVersion = "1.00";
      // Loads the document from FullFileName here, so IsValid only says whether loading returned a
      // document, not whether it is a GSDML profile.
      CheckIsValid();
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="VPGsdmlFile" /> class using a prepared/loaded XML document.
    /// </summary>
    /// <param name="tempContent">The prepared XML document.</param>
    /// <param name="fileName"></param>
    public VPGsdmlFile(XDocument tempContent, string fileName)
    {
      // FilePath and FullFileName stay null on this path, so CheckIsValid and ParseBaseInformation
      // cannot reload from disk if the document is null.
      _xDocument = tempContent;
      FileName = fileName;
      CheckIsValid();
    }

    /// <summary>
    ///   Checks if the instance has valid content.
    /// </summary>
    internal void CheckIsValid()
    {
      if (_xDocument == null)
      {
        // Lazy load: a document passed to the constructor is never replaced.
        _xDocument = VPFileManager.Instance.LoadXDocument(FullFileName);
      }

      if (_xDocument == null)
      {
        IsValid = false;
        return;
      }

      IsValid = true;
    }

    /// <summary>
    ///   Parses the files for the base information.
    /// </summary>
    internal void ParseBaseInformation()
    {
      if (_xDocument == null)
      {
        _xDocument = VPFileManager.Instance.LoadXDocument(FullFileName);
      }

      if (_xDocument?.Root == null)
      {
        IsValid = false;
        return;
      }

      // Only the local name is compared, so any namespace on the root element is accepted.
      if (_xDocument.Root.Name.LocalName != "ISO15745Profile")
      {
        IsValid = false;
        return;
      }

      // Get the schema version.
      foreach (var attrib in _xDocument.Root.Attributes())
      {
        // The first attribute whose value contains ".xsd" after position 0 decides the schema
        // version; other attributes are skipped.
        var schema = attrib.Value;
        if (string.IsNullOrEmpty(schema))
        {
          continue;
        }

        if (schema.IndexOf(".xsd") <= 0)
        {
          continue;
        }

        var start = schema.IndexOf(".xsd");
        // Takes the four characters just before ".xsd", e.g. "GSDML-DeviceProfile-V2.3.xsd" gives
        // "V2.3". With ".xsd" at index 1 to 3, start - 4 is negative and Substring throws.
        var sub = schema.Substring(start - 4, 4);
        if (string.IsNullOrEmpty(sub))
        {
          continue;
        }

        SchemaVersion = sub;
        break;
      }

      // SchemaVersion starts as "1.00" and is only ever set to a four-character string, so this
      // branch is reached only if a caller set it to empty.
      if (SchemaVersion.Length == 0)
      {
        IsValid = false;
        return;
      }

      // The version comes from the file name, not from the document content.
      FileVersion = GetGsdmlFileVersion(FileName);

      // Identity, function and text list are built after SchemaVersion and FileVersion are set, in
      // case their constructors read them from this instance.
      DeviceIdentity = new VPDeviceIdentity(this);
      DeviceFunction = new VPDeviceFunction(this);
      ExternalTextList = new VPExternalTextList(this);
      // Graphics are part of the base information; Parse rebuilds this list again.
      ParseGraphics();
      IsBaseInformationParsed = true;
    }

    /// <summary>
    /// Maps short names of built-in files to their full GSDML names, so the date in the full name
    /// can still be used to derive a version.
    /// </summary>
    public static readonly Dictionary<string, string> OriginalFileNames = new Dictionary<string, string>
    {
      {"GsdmlSlioCoupler", "GSDML-V2.34-PELNOLIA-SLIO-20210224"},
      {"GsdmlSlioCpu", "GSDML-V2.3-PELNOLIA-SLIO-CPU-20210224"},
      {"GsdmlMicroCpu", "GSDML-V2.3-PELNOLIA-Micro-PLC-20201216"},
      {"InverterSiep3", "GSDML-V2.3-Ixbeza-SIEP3-20140606"},
      {"DrivesSGDV-OCB03AV2.3", "GSDML-V2.3-Ixbeza-SGDV-OCB03A-20140707"},
      {"DrivesSGD7S_xxxAC0xxxx_V2.33", "GSDML-V2.33-Ixbeza-SGD7S-xxxAC0xxxx-20170914"},
      {"DrivesSGD7S_xxxDC0xxxx_V2.33", "GSDML-V2.33-Ixbeza-SGD7S-xxxDC0xxxx-20170914"},
      {"GsdmlIdeviceMasterConfiguration", "GSDML-V2.3-PELNOLIA-IDeviceMaster-configuration-20171116"},
    };

    /// <summary>
    /// Also assigns FileVersion as a side effect. With "GSDML-V2.3-PELNOLIA-SLIO-CPU-20210224" the
    /// parts are 6 and the last is 8 long, giving "20210224-000000"; "GSDML-V2.3-X-Y-20140606"
    /// gives "20140606-000000".
    /// </summary>
    public string GetGsdmlFileVersion(string fileName)
    {
      var fileNameOnly = Path.GetFileNameWithoutExtension(fileName);
      var orginalFileName = string.Empty;
      // Lookup is by name without extension, so "GsdmlSlioCpu.xml" matches the "GsdmlSlioCpu" key.
      if (fileNameOnly != null && OriginalFileNames.ContainsKey(fileNameOnly))
        orginalFileName = OriginalFileNames[fileNameOnly];
      else
        orginalFileName = fileNameOnly;

      if (!string.IsNullOrEmpty(orginalFileName))
      {
        var nameParts = orginalFileName?.Split('-');
        // Exactly five parts with an eight-character last part is the plain name-date form; the
        // time is padded with zeros.
        if (nameParts.Length == 5 && nameParts[4].Length == 8)
        {
          FileVersion = nameParts[4];
          FileVersion += "-000000";
        }
        else if (nameParts.Length > 5)
        {
          // A six-character last part preceded by an eight-character part is read as date and
          // time, e.g. "...-20210224-153000" gives "20210224-153000".
          if (nameParts[nameParts.Length - 1].Length == 6)
          {
            if (nameParts[nameParts.Length - 2].Length == 8)
            {
              FileVersion = nameParts[nameParts.Length - 2];
              FileVersion += "-" + nameParts[nameParts.Length - 1];
            }
            else
            {
              // Names that fit no date pattern fall back to the whole name as the version.
              FileVersion = orginalFileName;
            }
          }
          else if (nameParts[nameParts.Length - 1].Length == 8)
          {
            FileVersion = nameParts[nameParts.Length - 1];
            FileVersion += "-000000";
          }
          else
          {
            FileVersion = orginalFileName;
          }
        }
        else
        {
          FileVersion = orginalFileName;
        }
      }
      else
      {
        FileVersion = string.Empty;
      }

      return FileVersion;
    }

    /// <summary>
    ///   Parses all information available within the file for the sub items.
    /// </summary>
    internal void Parse()
    {
      // Parse can be called without a prior base pass; ParseBaseInformation also loads the
      // document if needed.
      if (!IsBaseInformationParsed)
      {
        ParseBaseInformation();
      }

      // GsdmlDocument can still be null here if loading failed; parsing stops then.
      if (GsdmlDocument?.Root == null)
      {
        return;
      }

      // Lists are built in dependency order: values, diagnostics, graphics and categories first,
      // then submodules, modules and access points, so later items can resolve references through
      // GetValueItem, GetCategory, GetSubModuleReference and GetModuleReference.
      ValueList = new List<VPValueItem>();
      foreach (var vXml in SelectRootNodes("ValueList"))
      {
        var vl = new VPValueItem(this) {RootObject = vXml};
        vl.Parse();
        ValueList.Add(vl);
      }

      ChannelDiagList = new List<VPChannelDiagItem>();
      foreach (var cdXml in SelectRootNodes("ChannelDiagList"))
      {
        var cd = new VPChannelDiagItem(this) {RootObject = cdXml};
        cd.Parse();
        ChannelDiagList.Add(cd);
      }

      UnitDiagTypeList = new List<VPUnitDiagTypeItem>();
      foreach (var udXml in SelectRootNodes("UnitDiagTypeList"))
      {
        var udtl = new VPUnitDiagTypeItem(this) {RootObject = udXml};
        udtl.Parse();
        UnitDiagTypeList.Add(udtl);
      }

      ParseGraphics();

      CategoryList = new List<VPCategoryItem>();
      foreach (var cXml in SelectRootNodes("CategoryList"))
      {
        var cl = new VPCategoryItem(this) {RootObject = cXml};
        cl.Parse();
        CategoryList.Add(cl);
      }

      SubModules = new List<VPSubModuleItem>();
      foreach (var smListXml in SelectRootNodes("SubmoduleList"))
      {
        // Top-level submodules have no owning module, so null is passed as the parent.
        var sml = new VPSubModuleItem(this, null) {RootObject = smListXml};
        sml.Parse();
        SubModules.Add(sml);
      }

      Modules = new List<VPModuleItem>();
      foreach (var mXml in SelectRootNodes("ModuleList"))
      {
        var modItem = new VPModuleItem(this) {RootObject = mXml};
        modItem.Parse();
        Modules.Add(modItem);
      }

      Devices = new List<VPDeviceAccessPointItem>();
      foreach (var devXml in SelectRootNodes("DeviceAccessPointList"))
      {
        var dev = new VPDeviceAccessPointItem(this) {RootObject = devXml};
        dev.Parse();
        Devices.Add(dev);
      }
    }

    private void ParseGraphics()
    {
      GraphicsList = new List<VPGraphicItem>();
      foreach (var tXml in SelectRootNodes("GraphicsList"))
      {
        var tl = new VPGraphicItem(this) {RootObject = tXml};
        tl.Parse();
        GraphicsList.Add(tl);
      }
    }

    internal VPValueItem GetValueItem(string valueItemId)
    {
      if (string.IsNullOrEmpty(valueItemId))
      {
        return null;
      }

      // Throws if called before Parse, because ValueList is null until then. The first matching Id
      // wins.
      return ValueList.FirstOrDefault(vit => vit.Id == valueItemId);
    }

    internal VPGraphicItem GetGraphic(string graphicId)
    {
      if (string.IsNullOrEmpty(graphicId))
      {
        return null;
      }

      // Returns the first graphic with a matching id; GraphicsList exists after the base
      // information is parsed.
      return GraphicsList.FirstOrDefault(g => g.GraphicItemId == graphicId);
    }

    /// <summary>
    /// Unknown ids, a missing text list or a missing active language all return the id itself, so
    /// callers always get displayable text.
    /// </summary>
    internal string GetText(string textId)
    {
      // The default value is equal to the 'textId'.
      if (string.IsNullOrEmpty(textId))
      {
        return textId;
      }

      if (ExternalTextList?.ActualTextList == null)
      {
        return textId;
      }

      if (!ExternalTextList.ActualTextList.Entries.ContainsKey(textId))
      {
        return textId;
      }

      return ExternalTextList.ActualTextList.Entries[textId];
    }

    /// <summary>
    /// Returns one entry per language. Languages without this id get the id as their text. Throws
    /// if the text list has not been built yet.
    /// </summary>
    internal List<VPTextEntryIdentifier> GetAllTextIdRefernces(string textId)
    {
      var ret = new List<VPTextEntryIdentifier>();
      foreach (var list in ExternalTextList.TextLists)
      {
        var entry = new VPTextEntryIdentifier()
        {
          TextListLanguageIdentity = list.LanguageIdentity,
          TextId = textId,
          Text = !list.Entries.ContainsKey(textId) ? textId : list.Entries[textId]
        };
        ret.Add(entry);
      }
      return ret;
    }

    internal VPCategoryItem GetCategory(string categoryId)
    {
      if (string.IsNullOrEmpty(categoryId))
      {
        return null;
      }

      // Throws if called before Parse, because CategoryList is null until then.
      return CategoryList.FirstOrDefault(c => c.Id == categoryId);
    }

    internal VPModuleItem GetModuleReference(string id)
    {
      return Modules.FirstOrDefault(module => module.ModuleId == id);
    }

    /// <summary>
    /// Submodules are matched on ModuleId just like modules.
    /// </summary>
    internal VPSubModuleItem GetSubModuleReference(string id)
    {
      return SubModules.FirstOrDefault(module => module.ModuleId == id);
    }


    /// <summary>
    ///   Returns the content of the GSDML-file.
    /// </summary>
    /// <returns>The content of the loaded file.</returns>
    public string AsText()
    {
      if (_xDocument == null)
      {
        return string.Empty;
      }

      var sb = new StringWriter();
      // Writes through XmlTextWriter without an explicit flush before ToString.
      var writer = new XmlTextWriter(sb);
      _xDocument.WriteTo(writer);
      return sb.ToString();
    }

    // Workaround because of namespace issues.
    private IEnumerable<XElement> SelectRootNodes(string nodeLocalName)
    {
      if (GsdmlDocument.Root == null)
      {
        yield break;
      }

      var xPath = "//*[local-name()='ProfileBody']//*[local-name()='ApplicationProcess']//*[local-name()='" +
                  nodeLocalName + "']";
      // Only the first matching list element is used; its direct child elements are returned and
      // text or comment nodes are skipped.
      var rootElement = GsdmlDocument.Root.XPathSelectElement(xPath);
      if (rootElement == null)
      {
        yield break;
      }

      foreach (var s2Token in rootElement.Nodes().OfType<XElement>())
      {
        yield return s2Token;
      }
    }
  }
}
