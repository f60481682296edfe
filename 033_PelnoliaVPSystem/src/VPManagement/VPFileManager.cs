#region Usings

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPManagement.FileManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Interfaces;

#endregion

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Provides methods to load, save and create Files.
    /// </summary>
    public sealed class VPFileManager
    {
        /// <summary>
        /// Gets the path to settings.
        /// </summary>
        /// <value>
        /// The base path to settings.
        /// </value>
        public string BasePathToSettings
        {
            get { return ValidatePath(Path.Combine(BasePathToPublicFiles, "Settings")); }
	    }


        /// <summary>
        /// Gets the path to projects.
        /// </summary>
        /// <value>
        /// The base path to projects.
        /// </value>
        internal string BasePathToProjects
        {
            // Projects are kept per Windows user, as <settings>\<user name>\Projects. Each level
            // is created on access through the chained properties.
            get { return ValidatePath(Path.Combine(BasePathToSettings, Environment.UserName, "Projects")); }
	    }


        /// <summary>
        /// Gets the application directory.
        /// </summary>
        /// <value>
        /// The base path to application directory.
        /// </value>
        public string BasePathToApplicationDir
        {
            get; private set;
	    }

        /// <summary>
        /// Gets the temporary directory.
        /// </summary>
        /// <value>
        /// The base path to temporary directory.
        /// </value>
        public string BasePathToTempDir
        {
            get; private set;
        }

        /// <summary>
        /// Returns the path to the application log directory.
        /// </summary>
        /// <value>
        /// The application log directory.
        /// </value>
        public string BasePathToLogDir
        {
            get; private set;
        }

        /// <summary>
        /// Gets the HMI files user.
        /// </summary>
        /// <value>
        /// The base path to HMI files user.
        /// </value>
        public string BasePathToHmiFilesUser
        {
            get
            {
                // Needs the configuration manager. Unlike the language and fieldbus paths, there
                // is no fallback when it is null.
                string attributByName = VPBindingManager.Instance.ConfigurationManager.GetAttributByName("Paths", "HmiFilesUser");
                return ValidatePath(attributByName);
            }
        }

        /// <summary>
        /// Gets the Language files.
        /// </summary>
        /// <value>
        /// The base path to Language files.
        /// </value>
        public string BasePathToLanguageFiles
        {
            get
            {
                if (VPBindingManager.Instance.ConfigurationManager == null)
                {
                    // Without a configuration manager, only the application folder is ensured. The
                    // Languages subfolder is named but not created.
                    return Path.Combine(ValidatePath(string.Empty), "Languages");
                }
                string attributByName = VPBindingManager.Instance.ConfigurationManager.GetAttributByName("Paths", "LanguagesFiles");
                return ValidatePath(attributByName);
            }
        }

        /// <summary>
        /// Gets the default language identifier.
        /// </summary>
        /// <value>
        /// The default language identifier.
        /// </value>
        public int DefaultLanguageId
        {
            get
            {
                // The value is read once and cached. A missing or unparsable attribute gives 1033,
                // which is then cached as well.
                if (_defaultLanguageId == -1 && !int.TryParse(VPBindingManager.Instance.ConfigurationManager.GetAttributByName("Paths", "DefaultLanguage"), out _defaultLanguageId))
                {
                    _defaultLanguageId = 1033;
                }
                return _defaultLanguageId;
            }
        }

        /// <summary>
        /// Gets the base path to public folder files.
        /// </summary>
        /// <value>
        /// The base path to public folder files.
        /// </value>
        public string BasePathToPublicFiles
        {
            get
            {
                // An empty or missing attribute falls back to a fixed subfolder of the user's
                // Documents folder.
                string attributByName = VPBindingManager.Instance.ConfigurationManager.GetAttributByName("Paths", "PublicFiles");
                if (string.IsNullOrEmpty(attributByName))
                {
                    attributByName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        "SPEED7 Studio");
                }
                return ValidatePath(attributByName);
            }
        }

        /// <summary>
        /// Gets the base path to library for Libraries development.
        /// </summary>
        /// <value>
        /// The base path to library development.
        /// </value>
        public string BasePathToLibrary
        {
            get { return ValidatePath(Path.Combine(BasePathToPublicFiles, "Library")); }
	    }

        /// <summary>
        /// Gets the configuration files.
        /// </summary>
        /// <value>
        /// The base path to configuration files.
        /// </value>
        public string BasePathToConfigFiles
        {
            get
            {
                var dir = Path.Combine(BasePathToApplicationDir, "config");
                return ValidatePath(dir);
            }
        }

        /// <summary>
        /// Gets the base path to help files.
        /// </summary>
        /// <value>
        /// The base path to help files.
        /// </value>
        public string BasePathToHelpFiles
        {
            get
            {
                var dir = Path.Combine(BasePathToPublicFiles, "Help");
                return ValidatePath(dir);
            }
        }

        /// <summary>
        /// Gets the HMI files program.
        /// </summary>
        /// <value>
        /// The base path to HMI files program.
        /// </value>
        public string BasePathToHmiFilesProg
        {
            get
            {
                string attributByName = VPBindingManager.Instance.ConfigurationManager.GetAttributByName("Paths", "HmiFilesProg");
                return ValidatePath(attributByName);
            }
        }

        /// <summary>
        /// Gets the base path to profibus files.
        /// </summary>
        /// <value>
        /// The base path to profibus files.
        /// </value>
        public string BasePathToProfibusFiles
        {
            get
            {
                if (VPBindingManager.Instance.ConfigurationManager == null)
                {
                    // Same fallback as the language path: the Profibus subfolder is named but not
                    // created.
                    return Path.Combine(ValidatePath(string.Empty), "Profibus");
                }
                string attributByName = VPBindingManager.Instance.ConfigurationManager.GetAttributByName("Paths", "ProfibusFiles");
                return ValidatePath(attributByName);
            }
        }

        /// <summary>
        /// Gets the base path to Profinet files.
        /// </summary>
        /// <value>
        /// The base path to Profinet files.
        /// </value>
        public string BasePathToProfinetFiles
        {
            get
            {
                if (VPBindingManager.Instance.ConfigurationManager == null)
                {
                    // Same fallback as the language path: the Profinet subfolder is named but not
                    // created.
                    return Path.Combine(ValidatePath(string.Empty), "Profinet");
                }
                string attributByName = VPBindingManager.Instance.ConfigurationManager.GetAttributByName("Paths", "ProfinetFiles");
                return ValidatePath(attributByName);
            }
        }

        /// <summary>
        /// Validates the path.
        /// </summary>
        /// <param name="basePath">The base path.</param>
        /// <returns></returns>
        private string ValidatePath(string basePath)
        {
            // Relative values, including an empty one, are placed under the application folder; an
            // empty value returns the application folder itself. The directory is created if it is
            // missing on every call, so each path property touches the disk.
            if (!Path.IsPathRooted(basePath))
            {
                basePath = Path.Combine(BasePathToApplicationDir, basePath);
            }
            if (!Directory.Exists(basePath))
            {
                Directory.CreateDirectory(basePath);
            }
            return basePath;
        }

        /// <summary>
        /// Gets the base path to ether cat files.
        /// </summary>
        /// <value>
        /// The base path to ether cat files.
        /// </value>
        public string BasePathToEtherCATFiles
        {
            get
            {
                if (VPBindingManager.Instance.ConfigurationManager == null)
                {
                    // Same fallback as the language path: the EtherCAT subfolder is named but not
                    // created.
                    return Path.Combine(ValidatePath(string.Empty), "EtherCAT");
                }
                string attributByName = VPBindingManager.Instance.ConfigurationManager.GetAttributByName("Paths", "EtherCATFiles");
                return ValidatePath(attributByName);
            }
        }

        /// <summary>
        /// Gets the base path to EEC files.
        /// </summary>
        /// <value>
        /// The base path to EEC files.
        /// </value>
        public string BasePathToEECFiles
        {
            get
            {
                string attributByName = VPBindingManager.Instance.ConfigurationManager.GetAttributByName("Paths", "EECFiles");
                return ValidatePath(attributByName);
            }
        }

        /// <summary>
        /// Gets or sets the last selected directory.
        /// </summary>
        /// <value>
        /// The last selected directory.
        /// </value>
        public string LastSelectedDirectory { get; set; }

        #region Singleton

        /// <summary>
        /// The synchronize root
        /// </summary>
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// The _instance
        /// </summary>
        private static volatile VPFileManager _instance;
        /// <summary>
        /// -1 until DefaultLanguageId has read the configuration.
        /// </summary>
        private int _defaultLanguageId = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="VPFileManager"/> class.
        /// </summary>
        private VPFileManager()
        {
            InitializePaths();
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static VPFileManager Instance
        {
            get
            {
                // Double-checked locking. The field is volatile, so no thread sees a partly
                // constructed instance.
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new VPFileManager();
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion

        /// <summary>
        /// Gets the last projects.
        /// </summary>
        /// <value>
        /// The last projects.
        /// </value>
        public VPProjectList LastProjects { get; } = new VPProjectList("usedList");

        #region Class

        /// <summary>
        /// Initializes the paths.
        /// </summary>
        private void InitializePaths()
        {
            // ValidatePath resolves relative configured paths against this folder.
            BasePathToApplicationDir = AppDomain.CurrentDomain.BaseDirectory;
            BasePathToTempDir = Path.GetTempPath();
            // The log folder is only named here, not created. SetBasePathToLogDir can replace it.
            BasePathToLogDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                @"PELNOLIA GmbH\SPEED7 Studio\logs");
        }

        #endregion

        #region Resource

        /// <summary>
        /// The attribut path
        /// </summary>
        private const string AttributPath = "path";
        /// <summary>
        /// The attribut name
        /// </summary>
        private const string AttributName = "name";
        /// <summary>
        /// The attribut id
        /// </summary>
        private const string AttributId = "id";
        /// <summary>
        /// The attribut time
        /// </summary>
        private const string AttributTime = "lastTime";
        /// <summary>
        /// The attribut host
        /// </summary>
        private const string AttributHost = "host";
        /// <summary>
        /// The attribut user
        /// </summary>
        private const string AttributUser = "user";
        /// <summary>
        /// The element project
        /// </summary>
        private const string ElementProject = "project";
        /// <summary>
        /// The project settings file
        /// </summary>
        private const string ProjectSettingsFile = "Projects.xml";
        /// <summary>
        /// The symbol file extension
        /// </summary>
        public const string SymbolFileExtension = ".seq";
        /// <summary>
        /// The interface file extension
        /// </summary>
        public const string InterfaceFileExtension = ".ifs";
        public const string UserInterfaceFileExtension = ".ifo";
        public const string SclSourceFileExtension = ".scl";
        /// <summary>
        /// Gets or sets the loaded resources.
        /// </summary>
        /// <value>
        /// The loaded resources.
        /// </value>
        internal Collection<VPResourceObject> LoadedResources;

        /// <summary>
        /// Finds the resource.
        /// </summary>
        /// <param name="resourcePath">The resource path.</param>
        /// <param name="type">The type.</param>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        private object FindResource(string resourcePath, Type type, Assembly assembly = null)
        {
            // The first call only creates the cache and reports a miss.
            if (LoadedResources == null)
            {
                LoadedResources = new Collection<VPResourceObject>();
                return null;
            }
            // The runtime type must equal type exactly; a subclass or an implementing type does
            // not match. Without an assembly, an entry from any assembly with the same path
            // matches.
            VPResourceObject resObj = assembly == null ?
                LoadedResources.ToList().FirstOrDefault(resource => resource.ResourcePath == resourcePath && resource.ResourceObject.GetType() == type) :
                LoadedResources.ToList().FirstOrDefault(resource => resource.ResourcePath == resourcePath && resource.ResourceObject.GetType() == type && resource.Assembly == assembly);
            if (resObj != null)
            {
                // A hit returns the cached instance itself, so every caller shares one object and
                // changes made by one are seen by all.
                resObj.AccessCount++;
                this.Debug(string.Format("Resource Access: [{0} : {1}].", resourcePath, resObj.AccessCount));
                return resObj.ResourceObject;
            }
            return null;
        }

        /// <summary>
        /// Appends the new resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="resourcePath">The resource path.</param>
        /// <param name="assembly">The assembly.</param>
        private void AppendNewResource(object resource, string resourcePath, Assembly assembly = null)
        {
            if (LoadedResources == null)
            {
                LoadedResources = new Collection<VPResourceObject>();
            }
            // Starts at 1 because the loading call counts as the first access.
            LoadedResources.Add(new VPResourceObject { ResourceObject = resource, ResourcePath = resourcePath, Assembly = assembly, AccessCount = 1 });
        }

        #endregion

        #region ProjectfileManagement

        /// <summary>
        /// Adds the last project content.
        /// </summary>
        /// <param name="node">The node.</param>
        private void AddLastProjectContent(XmlNode node)
        {
            // Builds one list entry from a project element. A missing or unparsable id leaves Id
            // unset. Because duplicates are matched on Id, several such entries collapse into the
            // first. Any exception is logged and the entry is not added.
            VPProjectListEntry entry = new VPProjectListEntry { Context = LastProjects.ListContext, XmlSourceNode = node };
            try
            {
                entry.Name = node.GetAttribute(AttributName);
                Guid id;
                if (Guid.TryParse(node.GetAttribute(AttributId), out id))
                {
                    entry.Id = id;
                }
                entry.Host = node.GetAttribute(AttributHost);
                entry.Path = node.GetAttribute(AttributPath);
                entry.AuthorName = node.GetAttribute(AttributUser);
                string timeString = node.GetAttribute(AttributTime);
                long time;
                // A numeric lastTime goes through GetLocalTime, and any other text is tried as a
                // date string. If neither parses, AccessTime is not set.
                if (Int64.TryParse(timeString, out time))
                {
                    entry.AccessTime = time.GetLocalTime();
                }
                else
                {
                    DateTime localTime;
                    if (DateTime.TryParse(timeString, out localTime))
                    {
                        entry.AccessTime = localTime;
                    }
                }

                // Each non-empty child element overwrites XConnectInfo, so the last one wins.
                // AddToLastProjects writes the connection data as such a child.
                foreach (XPathNavigator navigator in node.CreateNavigator().SelectChildren(XPathNodeType.Element)
                    .Cast<XPathNavigator>().Where(child => !String.IsNullOrEmpty(child.OuterXml)))
                {
                    entry.XConnectInfo = XElement.Parse(navigator.OuterXml);
                }

                // Matched on Id only, so a second element with the same id is ignored.
                if (LastProjects.Any(existNode => existNode.Id.Equals(entry.Id)) == false)
                {
                    LastProjects.Add(entry);
                }
            }
            catch (Exception ex)
            {
                this.Error(ex);
            }
        }

        /// <summary>
        /// Checks the directory.
        /// </summary>
        /// <param name="path">The path.</param>
        public void CheckDirectory(string path)
        {
            this.Debug("CheckDirectory [" + path + "].");
            // Does nothing when the folder exists. CreateDirectory also creates missing parent
            // folders.
            if (Directory.Exists(path))
            {
                return;
            }
            Directory.CreateDirectory(path);
            this.Debug("CreateDirectory [" + path + "].");
	    }

        /// <summary>
        /// Reads the directory.
        /// </summary>
        /// <param name="dirName">Name of the dir.</param>
        /// <param name="filterExt">The filter ext.</param>
        /// <returns></returns>
        public HashSet<string> ReadDirectory(string dirName, string filterExt)
        {
            // Returns null when the folder is missing or reading fails, and an empty set when no
            // file matches. filterExt must include the dot, as FileInfo.Extension does: ".xml"
            // matches a.XML. Full paths are returned.
            this.Debug("ReadDirectory [" + dirName + "].");
            HashSet<string> fileNames = new HashSet<string>();
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(dirName);
                if (!dirInfo.Exists)
                {
                    this.Debug("Opening directory [" + dirName + "] failed.");
                    return null;
                }
                FileInfo[] fileInfo = dirInfo.GetFiles();
                string filter = filterExt.ToLower(CultureInfo.InvariantCulture);
                foreach (FileInfo fi in fileInfo.Where(fi => fi.Extension.ToLower().Equals(filter)))
                {
                    fileNames.Add(fi.FullName);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return fileNames;
        }

        /// <summary>
        /// Loads the file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="access">The access.</param>
        /// <returns></returns>
        public Stream LoadFile(string filePath, FileMode mode, FileAccess access)
        {
            try
            {
                // The file must already exist, whatever mode is passed. A mode that requires a new
                // file fails on open, which is logged and returns null. The caller owns and must
                // dispose the returned stream.
                if (!File.Exists(filePath))
                {
                    this.Debug("Load File [" + filePath + "] failed.");
                    return null;
                }
                this.Debug("Load File [" + filePath + "].");
                return File.Open(filePath, mode, access);
            }
            catch (Exception exception)
            {
                this.Error("Load File [" + filePath + "] failed. (" + exception.Message + ")");
            }
            return null;
        }

        /// <summary>
        /// Loads the file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public FileStream LoadFile(string filePath)
        {
            try
            {
                // Returns null for a missing file or a failed open. The caller owns and must
                // dispose the returned stream.
                if (!File.Exists(filePath))
                {
                    this.Debug("Load File [" + filePath + "] failed.");
                    return null;
                }
                this.Debug("Load File [" + filePath + "].");
                return File.Open(filePath, FileMode.Open, FileAccess.Read);
            }
            catch (Exception exception)
            {
                this.Error("Load File [" + filePath + "] failed. (" + exception.Message + ")");
            }
            return null;
        }

        /// <summary>
        /// Saves the file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        public bool SaveFile(string path, string content)
        {
            try
            {
                // Returns false for a null path and for a root path, where GetDirectoryName gives
                // null. A bare file name yields an empty directory, which CreateDirectory rejects;
                // that exception is caught and also gives false.
                if (path == null || Path.GetDirectoryName(path) is var dir && dir == null)
                {
                    this.Debug("Failed to save " + path + ".");
                    return false;
                }

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // Overwrites any existing file. File.WriteAllText writes UTF-8 without a byte
                // order mark.
                File.WriteAllText(path, content);
                return true;
            }
            catch (Exception ex)
            {
                this.Debug("Failed to save " + path + ": (" + ex.Message + ").");
                return false;
            }
        }

        /// <summary>
        /// Loads the document.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public XmlDocument LoadXmlDocument(string filePath)
        {
            // Only a missing file returns null. Malformed XML throws from Load.
            if (!File.Exists(filePath))
            {
                this.Debug("Load XmlDocument [" + filePath + "] failed.");
                return null;
            }
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(filePath);
            this.Debug("Load XmlDocument [" + filePath + "].");
            return xmlDocument;
        }

        /// <summary>
        /// Saves the document.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="xmlDoc">The XML document.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">xmlDoc</exception>
        public bool SaveXmlDocument(string path, XmlDocument xmlDoc)
        {
            // A null document throws instead of returning false. I/O failures still come back as
            // false from SaveFile.
            if (xmlDoc == null) { throw new ArgumentNullException("xmlDoc"); }
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
            xmlDoc.WriteTo(xw);
            return SaveFile(path, sw.ToString());
        }

        /// <summary>
        /// Loads the document.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="asm">The assembly.</param>
        /// <returns></returns>
        public XmlDocument LoadXmlDocument(string path, Assembly asm)
        {
            object res = FindResource(path, typeof(XmlDocument), asm);
            if (res is XmlDocument)
            {
                return res as XmlDocument;
            }
            // WPF compiles Resource items of an assembly into the "<assembly name>.g" resource
            // set. GetObject is called with ignoreCase, so the case of the path does not matter.
            // With tryParents, the neutral resources are used when the current culture has none.
            ResourceManager rm = new ResourceManager(asm.GetName().Name + ".g", asm);
            using (ResourceSet rs = rm.GetResourceSet(CultureInfo.CurrentCulture, true, true))
            {
                // A missing key or a value that is not a stream logs an error and returns null. A
                // parse error in the resource is thrown.
                if (!(rs.GetObject(path, true) is UnmanagedMemoryStream stream))
                {
                    this.Error("Load XDocument [" + asm.GetName().Name + "/" + path + "] failed.");
                    return null;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                this.Debug("Load XmlDocument [" + asm.GetName().Name + "/" + path + "].");
                AppendNewResource(doc, path, asm);
                return doc;
            }
        }

        /// <summary>
        /// Loads the XML document.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public XDocument LoadXDocument(string filePath)
        {
            // Only a missing file returns null. Malformed XML throws from XDocument.Load.
            if (!File.Exists(filePath))
            {
                this.Debug("Load XDocument [" + filePath + "] failed.");
                return null;
            }
            XDocument xmlDocument = XDocument.Load(filePath);
            this.Debug("Load XDocument [" + filePath + "].");
            return xmlDocument;
        }

        /// <summary>
        /// Saves the document.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="xDoc">The XML document.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">xDoc</exception>
        public bool SaveXDocument(string path, XDocument xDoc)
        {
            if (xDoc == null) { throw new ArgumentNullException("xDoc"); }
            // XDocument.ToString omits the XML declaration, so the saved file has none.
            return SaveFile(path, xDoc.ToString());
        }

        /// <summary>
        /// Loads the document.
        /// </summary>
        /// <param name="path">The resource path.</param>
        /// <param name="asm">The assembly.</param>
        /// <returns></returns>
        public XDocument LoadXDocument(string path, Assembly asm)
        {
            // Cached documents are looked up per assembly. LoadXDocumentNew bypasses the cache.
            object res = FindResource(path, typeof(XDocument), asm);
            if (res is XDocument)
            {
                return res as XDocument;
            }
            return LoadXDocumentNew(path, asm);
        }

        /// <summary>
        /// Loads the document.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="asm">The assembly.</param>
        /// <returns></returns>
        public XDocument LoadXDocumentNew(string path, Assembly asm)
        {
            // Always reads the resource again and appends another cache entry. Lookups keep
            // returning the earliest matching entry.
            ResourceManager rm = new ResourceManager(asm.GetName().Name + ".g", asm);
            using (ResourceSet rs = rm.GetResourceSet(CultureInfo.CurrentCulture, true, true))
            {

                if (!(rs.GetObject(path, true) is UnmanagedMemoryStream stream))
                {
                    this.Error("Load XDocument [" + asm.GetName().Name + "/" + path + "] failed.");
                    return null;
                }
                XDocument doc = XDocument.Load(XmlReader.Create(stream));
                this.Debug("Load XDocument [" + asm.GetName().Name + "/" + path + "].");
                AppendNewResource(doc, path, asm);
                return doc;
            }
        }

        /// <summary>
        /// Loads the stream.
        /// </summary>
        /// <param name="path">The resource path.</param>
        /// <param name="asm">The assembly.</param>
        /// <returns></returns>
        public UnmanagedMemoryStream LoadStream(string path, Assembly asm)
        {
            // Not cached: each call returns the stream obtained from a new resource set.
            ResourceManager rm = new ResourceManager(asm.GetName().Name + ".g", asm);
            using (ResourceSet rs = rm.GetResourceSet(CultureInfo.CurrentCulture, true, true))
            {
                if (!(rs.GetObject(path, true) is UnmanagedMemoryStream stream))
                {
                    this.Error("Load Stream [" + asm.GetName().Name + "/" + path + "] failed.");
                    return null;
                }
                this.Debug("Load Stream [" + asm.GetName().Name + "/" + path + "].");
                return stream;
            }
        }

        /// <summary>
        /// Loads the text document.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="asm">The assembly.</param>
        /// <returns></returns>
        public string LoadTextDocument(string path, Assembly asm)
        {
            object res = FindResource(path, typeof(string), asm);
            if (res is string)
            {
                return res as string;
            }
            ResourceManager rm = new ResourceManager(asm.GetName().Name + ".g", asm);
            using (ResourceSet rs = rm.GetResourceSet(CultureInfo.CurrentCulture, true, true))
            {
                if (!(rs.GetObject(path, true) is UnmanagedMemoryStream stream))
                {
                    this.Error("Load TextDocument [" + asm.GetName().Name + "/" + path + "] failed.");
                    return null;
                }
                // StreamReader still honours a byte order mark; only text without one is read in
                // the system ANSI code page (Encoding.Default). Closing the reader closes the
                // resource stream.
                StreamReader sr = new StreamReader(stream, Encoding.Default);
                string txt = sr.ReadToEnd();
                sr.Close();
                this.Debug("Load TextDocument [" + asm.GetName().Name + "/" + path + "].");
                AppendNewResource(txt, path, asm);
                return txt;
            }
        }

        /// <summary>
        /// Loads the text document.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="asm">The assembly.</param>
        /// <returns></returns>
        public string[] LoadAllLinesOfTextDocument(string path, Assembly asm)
        {
            object res = FindResource(path, typeof(string[]), asm);
            if (res is string[])
            {
                return res as string[];
            }
            ResourceManager rm = new ResourceManager(asm.GetName().Name + ".g", asm);
            using (ResourceSet rs = rm.GetResourceSet(CultureInfo.CurrentCulture, true, true))
            {
                if (!(rs.GetObject(path, true) is UnmanagedMemoryStream stream))
                {
                    this.Error("Load TextDocument [" + asm.GetName().Name + "/" + path + "] failed.");
                    return null;
                }
                StreamReader sr = new StreamReader(stream, Encoding.Default);
                List<string> lines = new List<string>();
                // Same encoding rule as LoadTextDocument. ReadLine strips line terminators, and a
                // trailing newline does not add an empty last line.
                while (!sr.EndOfStream)
                {
                    lines.Add(sr.ReadLine());
                }
                string[] txt = lines.ToArray();
                sr.Close();
                this.Debug("Load TextDocument [" + asm.GetName().Name + "/" + path + "].");
                AppendNewResource(txt, path, asm);
                return txt;
            }
        }

        /// <summary>
        /// Loads the ressource stream from a library.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="asm">The library assembly.</param>
        /// <returns></returns>
        public Stream GetRessourceStream(string path, Assembly asm)
        {
            object res = FindResource(path, typeof(Stream));
            if (res is Stream)
            {
                return res as Stream;
            }
            ResourceManager rm = new ResourceManager(asm.GetName().Name + ".g", asm);
            using (ResourceSet rs = rm.GetResourceSet(CultureInfo.CurrentCulture, true, true))
            {
                if (!(rs.GetObject(path, true) is UnmanagedMemoryStream stream))
                {
                    this.Error("Load Ressource [" + asm.GetName().Name + "/" + path + "] failed.");
                    return null;
                }
                AppendNewResource(stream, path);
                return stream;
            }
        }

        /// <summary>
        /// Copies the resources to folder.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="asm">The assembly.</param>
        public void CopyResourcesToFolder(string path, Assembly asm)
        {
            // Writes every stream resource of the assembly's .g set under path, keeping the folder
            // structure of the key.
            ResourceManager rm = new ResourceManager(asm.GetName().Name + ".g", asm);
            // Any exception ends the copy silently. Files written before it stay.
            try
            {
                using (ResourceSet rs = rm.GetResourceSet(CultureInfo.CurrentCulture, true, true))
                {
                    foreach (object obj in rs)
                    {
                        object oKey = ((System.Collections.DictionaryEntry)obj).Key;
                        string filename = path + @"/" + oKey;
                        // Resource keys store spaces as %20, and they are turned back into spaces
                        // for the file name.
                        filename = filename.Replace("%20", " ");
                        string dirPath = Path.GetDirectoryName(filename);
                        if (string.IsNullOrEmpty(dirPath))
                        {
                            dirPath = Environment.CurrentDirectory;
                        }
                        if (!Directory.Exists(dirPath))
                        {
                            Directory.CreateDirectory(dirPath);
                        }
                        // Existing files are never overwritten, so a second call only adds missing
                        // files.
                        if (File.Exists(filename))
                        {
                            continue;
                        }
                        // Entries that are not streams are skipped.
                        if (!(((System.Collections.DictionaryEntry)obj).Value is UnmanagedMemoryStream stream))
                        {
                            continue;
                        }
                        byte[] resData = new byte[stream.Length];
                        stream.Read(resData, 0, resData.Length);
                        stream.Close();
                        using (FileStream file = File.Create(filename))
                        {
                            file.Write(resData, 0, resData.Length);
                            file.Flush();
                            file.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the document element.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public XmlElement GetXmlDocumentElement(string filePath)
        {
            // Null when the file does not exist.
            return LoadXmlDocument(filePath)?.DocumentElement;
        }

        /// <summary>
        /// Saves the document.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <param name="fullFileName">Full name of the file.</param>
        /// <returns></returns>
        public XmlDocument SaveDocument(IVPItemDataObject dataObject, string fullFileName)
        {
            return null;
        }

        /// <summary>
        /// Checks the file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public bool CheckFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                // The handle from File.Create is disposed at once, so the empty file is not left
                // open. Creation failures are thrown.
                File.Create(fileName).Dispose();
            }
            return true;
        }


        /// <summary>
        /// Adds to last projects.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns></returns>
        public bool AddToLastProjects(VPItem project)
        {
            this.Debug("Add to Last Projects");
            if (project == null)
            {
                return false;
            }
            try
            {
                string projectPath = Path.Combine(BasePathToProjects, project.ItemData.DataGuid.ToString());
                XmlDocument lastProjects = LoadXmlDocument(Path.Combine(BasePathToSettings, ProjectSettingsFile));
                if (lastProjects == null)
                {
                    lastProjects = new XmlDocument();
                    lastProjects.LoadXml("<projects/>");
                }
                // An existing entry only gets a new time and name. Path, host, author and
                // connection data keep their first values.
                XmlNode node = CheckProjectEntry(lastProjects, project.ItemData.DataGuid);
                if (node == null)
                {
                    XmlNode el = lastProjects.CreateElement(ElementProject);
                    lastProjects.DocumentElement?.AppendChild(el);
                    el.SetAttribute(AttributPath, projectPath);
                    el.SetAttribute(AttributName, project.ItemData.Configurations.Name);
                    el.SetAttribute(AttributId, project.ItemData.DataGuid);
                    el.SetAttribute(AttributHost, project.ItemData.Accessor.DataSource.HostName);
                    // AddLastProjectContent reads this value back through GetLocalTime when it is
                    // numeric.
                    el.SetAttribute(AttributTime, DateTime.Now.GetUtcTimeStamp());
                    el.SetAttribute(AttributUser, project.ItemData.Configurations.GetValue("author", "value"));
                    // Copies the project's connect information as a child element.
                    // AddLastProjectContent reads it back into XConnectInfo.
                    XmlReader dataReader = project.ItemData.DataManager[project.ItemData.Accessor.DataSource.ConnectorBase].ConnectInfo.XData.CreateReader();
                    el.CreateNavigator().AppendChild(dataReader);
                    
                }
                else
                {
                    node.SetAttribute(AttributTime, DateTime.Now.GetUtcTimeStamp());
                    node.SetAttribute(AttributName, project.ItemData.Configurations.Name);
                }
                lastProjects.Save(Path.Combine(BasePathToSettings, ProjectSettingsFile));
                // Creates the folder that UpdateLastProjects looks for. Without it, the entry
                // would be removed on the next update.
                CheckDirectory(projectPath);
                ApplicationOptionSettingWrite(project.ItemData.DataGuid, false);
                return true;
            }
            catch (Exception ex)
            {
                // Failures, including a malformed id in the file, are logged as warnings and give
                // false.
                this.Write(ex.Message, VPLogCategory.Warn);
            }
            return false;
        }

        /// <summary>
        /// Removes from last projects.
        /// </summary>
        /// <param name="projectGuid">The project unique identifier.</param>
        /// <returns></returns>
        public bool RemoveFromLastProjects(Guid projectGuid)
        {
            this.Debug("Remove from Last Projects");
            try
            {
                string projectPath = Path.Combine(BasePathToProjects, projectGuid.ToString());
                XmlDocument lastProjects = LoadXmlDocument(Path.Combine(BasePathToSettings, ProjectSettingsFile));
                // Returns false without side effects when the file or the entry is missing. The
                // event and the setting change happen only after the file was saved.
                if (lastProjects == null)
                {
                    return false;
                }
                XmlNode node = CheckProjectEntry(lastProjects, projectGuid);
                if (node == null)
                {
                    return false;
                }
                if (lastProjects.DocumentElement == null)
                {
                    return false;
                }
                lastProjects.DocumentElement.RemoveChild(node);
                lastProjects.Save(Path.Combine(BasePathToSettings, ProjectSettingsFile));
                CheckDirectory(projectPath);
                VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, "{0c658043-520a-4e38-ba0c-4c6b2e7c5b60}");
                ApplicationOptionSettingWrite(projectGuid, true);
                return true;
            }
            catch (Exception ex)
            {
                this.Write(ex.Message, VPLogCategory.Warn);
            }
            return false;
        }

        /// <summary>
        /// Checks the last projects.
        /// </summary>
        public void UpdateLastProjects()
        {
            this.Debug("Check Last Projects");
            XmlDocument lastProjects = null;
            // Cleared before loading, so a missing or unreadable file leaves the list empty.
            LastProjects.Clear();
            try
            {
                lastProjects = LoadXmlDocument(Path.Combine(BasePathToSettings, ProjectSettingsFile));
            }
            catch (Exception ex)
            {
                this.Error("Could not Load Last Projects File" + ex.Message);
            }
            if (lastProjects == null)
            {
                return;
            }
            try
            {
                if (lastProjects.DocumentElement != null)
                {
                    XmlNodeList nodesLast = lastProjects.DocumentElement.SelectNodes(ElementProject);
                    if (nodesLast != null)
                    {
                        for (int i = 0; i < nodesLast?.Count; i++)
                        {
                            XmlNode node = nodesLast[i];
                            // An entry is dropped when the folder named by its id under
                            // BasePathToProjects is gone. AddToLastProjects creates that folder.
                            if (!Directory.Exists(Path.Combine(BasePathToProjects, node.GetAttribute(AttributId))))
                            {
                                lastProjects.DocumentElement.RemoveChild(node);
                                // Removing a node shifts the positions in the selected list, so
                                // the list is selected again and the scan restarts from the first
                                // node (i becomes 0 after the increment). Nodes seen before the
                                // removal are visited again. AddLastProjectContent skips an Id
                                // already in LastProjects, so they are not listed twice.
                                i = -1;
                                nodesLast = lastProjects.DocumentElement.SelectNodes(ElementProject);
                                continue;
                            }
                            // Only entries whose host begins with .\ and whose id parses as a GUID
                            // are checked against the solution store and added to LastProjects,
                            // and only while DataManagement is set. Other entries stay in the file
                            // but are not listed.
                            if (VPBindingManager.Instance.DataManagement != null && node.GetAttribute(AttributHost).StartsWith(".\\") && Guid.TryParse(node.GetAttribute(AttributId), out var guid))
                            {
                                try
                                {
                                    if (VPBindingManager.Instance.DataManagement.Exists(VPBindingManager.Instance.DataManagement.DefaultConnector) && VPBindingManager.Instance.DataManagement[VPBindingManager.Instance.DataManagement.DefaultConnector].Exists(VPAccessorDataContext.EVPBindingType.Projectmanagement))
                                    {
                                        var accessor = VPBindingManager.Instance.DataManagement.GetAccessor(VPBindingManager.Instance.DataManagement.DefaultConnector, VPAccessorDataContext.EVPBindingType.Projectmanagement);
                                        accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.ItemSolution;
                                        if (!VPBindingManager.Instance.DataManagement.ExistsSolution(accessor, guid))
                                        {
                                            lastProjects.DocumentElement.RemoveChild(node);
                                            i = -1;
                                            nodesLast = lastProjects.DocumentElement.SelectNodes(ElementProject);
                                            continue;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    this.Error(ex);
                                }

                                // Also reached when the solution check threw. The error is logged
                                // and the entry is still listed.
                                AddLastProjectContent(node);
                            }
                        }
                        //Limit the content of Project.xml
                        if (LastProjects.Count > 50)
                        {
                            // Keeps the 50 entries with the latest AccessTime. With 53 listed
                            // entries, the 3 oldest are removed from the list.
                            foreach (var lP in LastProjects.OrderByDescending(entry => entry.AccessTime).Skip(50).ToList())
                            {
                                LastProjects.Remove(lP);
                            }
                            // The root is emptied and refilled only from listed entries, newest
                            // first. In this branch, file entries that were never listed (see the
                            // host check above) are dropped from the file as well. XmlSourceNode
                            // belongs to this same document, so it can be appended back after
                            // RemoveAll.
                            lastProjects.DocumentElement.RemoveAll();
                            foreach (var lP in LastProjects.OrderByDescending(entry => entry.AccessTime))
                            {
                                lastProjects.DocumentElement?.AppendChild(lP.XmlSourceNode);
                            }
                        }
                    }

                    // Saved whenever a root exists, even if no entry was removed.
                    lastProjects.Save(Path.Combine(BasePathToSettings, ProjectSettingsFile));
                }
            }
            catch (Exception ex)
            {
                this.Error("Could not Write to last Projects File" + ex.Message);
            }
        }




        /// <summary>
        /// Applications the option setting write.
        /// </summary>
        /// <param name="projectId">The project unique identifier.</param>
        /// <param name="delete">if set to <c>true</c> [delete].</param>
        public void ApplicationOptionSettingWrite(Guid projectId, bool delete)
        {
            try
            {
             // Adding overwrites the setting with the project id. Deleting resets it to the empty
             // GUID only when it currently holds this project's id. An unparsable value is left
             // unchanged.
             VPSetting lastProjSetting = VPBindingManager.Instance.SettingsManager.GetOrCreateSetting<VPSetting>(1311, "Application.Startup.Option.LastProject.Id");
                if (lastProjSetting != null)
                {
                    if (!delete)
                    {
                        lastProjSetting.Value = projectId.ToString();
                        lastProjSetting.Type = TypeCode.String;
                    }
                    else 
                    {
                        if (Guid.TryParse(lastProjSetting.Value, out Guid guid))
                        {   
                            if (projectId.Equals(guid))
                            {
                                lastProjSetting.Value = Guid.Empty.ToString();
                            }
                        }
                    }
                    // ReSharper disable once MergeConditionalExpression
                    VPBindingManager.Instance.SettingsManager?.Save();
                }
            }
            catch(Exception ex)
            {
              // Failures here are logged, not thrown, so callers still report success.
              this.Error(ex);
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// Checks the project entry.
        /// </summary>
        /// <param name="xmlDoc">The XML document.</param>
        /// <param name="projectId">The project unique identifier.</param>
        /// <returns></returns>
        private static XmlNode CheckProjectEntry(XmlDocument xmlDoc, Guid projectId)
        {
            // Returns the first project element whose id equals projectId, or null when none
            // matches or the document has no root.
            XmlNode node = null;
            XmlNodeList nodes = xmlDoc.DocumentElement?.SelectNodes(ElementProject);
            if (nodes != null)
            {
                // Guid.Parse throws on an entry whose id is missing or not a GUID, so one such
                // entry makes the whole lookup throw. Both callers catch this and return false.
                node = nodes.Cast<XmlNode>().Select(node1 => new { node = node1, id = Guid.Parse(node1.GetAttribute(AttributId)) }).Where(a => a.id == projectId).Select(a => a.node).FirstOrDefault();
            }
            return node;
        }

        /// <summary>
        /// Creates the temporary directory.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="overwriteWhenExists">if set to <c>true</c> [overwrite when exists].</param>
        /// <returns></returns>
        public string CreateTempDir(string folderName, bool overwriteWhenExists = true)
        {
            // A rooted folderName replaces the temp base in Path.Combine.
            folderName = Path.Combine(BasePathToTempDir, folderName);
            try
            {
                if (overwriteWhenExists && Directory.Exists(folderName))
                {
                    Directory.Delete(folderName, true);
                }
            }
            catch (Exception ex)
            {
                // A failed delete is only logged. CreateDirectory then returns the existing folder
                // with its old content.
                this.Error("Could not create Temp directory" + ex.Message);
            }
            return Directory.CreateDirectory(folderName).FullName;
        }

        /// <summary>
        /// Deletes the temporary directory.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        public void DeleteTempDir(string folderName)
        {
            // A name that already contains the temp base anywhere is used as given; otherwise it
            // is taken relative to the temp folder. Delete errors are thrown.
            if (!folderName.Contains(BasePathToTempDir))
            {
                folderName = Path.Combine(BasePathToTempDir, folderName);
            }
            if (Directory.Exists(folderName))
            {
                Directory.Delete(folderName, true);
            }
        }

        /// <summary>
        /// Reads all files, which have a specific extension
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        public string[] ReadAllFilesOfDirectory(string path, string fileExtension)
        {
            // Only the upper-cased file name is compared, so fileExtension must be upper case to
            // match. The last four characters are cut off, which fits a dot plus three letters:
            // with ".XML", C:\d\Plant.xml gives Plant. A missing folder throws.
            return Directory.GetFiles(path).Select(fileName => new { fileName, file = fileName.ToUpper() })
                .Where(a => a.file.EndsWith(fileExtension)).Select(a => a.fileName.Substring(0, (a.fileName.Length - 4))).Select(file => Path.GetFileName(file)).ToArray();
        }

        /// <summary>
        /// Reads the binary.
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <param name="arrayofbyte">converted to byte array</param>
        /// <returns>success</returns>
        public bool ReadBinary(string path, out byte[] arrayofbyte)
        {
            // On an exception arrayofbyte stays empty. On a short read it keeps the partly filled
            // buffer and the method returns false.
            arrayofbyte = new byte[] { };
            try
            {
                var file = new FileStream(path, FileMode.Open, FileAccess.Read);
                BinaryReader binaryReader = new BinaryReader(file);

                //// Determine total bytes to read
                var totalBytes = (int)file.Length;
                arrayofbyte = new byte[totalBytes];
                //// read data, save it in the buffer
                int bytesToInputBuffer = binaryReader.Read(arrayofbyte, 0, totalBytes);

                binaryReader.Close();
                file.Close();
                // True only when a single Read call filled the whole buffer.
                return bytesToInputBuffer == totalBytes;
            }
            catch (Exception ex)
            {
                VPDebugProvider.Fail(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Reads the lines of a text file and skips empty lines
        /// </summary>
        /// <param name="path">path to file</param>
        /// <param name="lines">the lines of files</param>
        /// <returns></returns>
        public bool ReadAsciiIgnoreEmptyLines(string path, out string[] lines)
        {
            return ReadAsciiInternal(path, out lines, true);
        }

        /// <summary>
        /// Reads the lines of a text file
        /// </summary>
        /// <param name="path">path to file</param>
        /// <param name="lines">the lines of files</param>
        /// <returns></returns>
        public bool ReadAscii(string path, out string[] lines)
        {
            return ReadAsciiInternal(path, out lines, false);
        }

        /// <summary>
        /// Reads the lines of a text file
        /// </summary>
        /// <param name="path">path to file</param>
        /// <param name="lines">the lines of files</param>
        /// <param name="ignoreEmptyLines">if set to <c>true</c> empty lines are skipped</param>
        /// <returns></returns>
        private bool ReadAsciiInternal(string path, out string[] lines, bool ignoreEmptyLines)
        {
            lines = null;
            try
            {
                var strChunk = new List<string>();
                string line;
                // Encoding.Default is the system ANSI code page. A byte order mark in the file
                // still takes precedence.
                var objReader = new StreamReader(path, Encoding.Default);
                do
                {
                    line = objReader.ReadLine();
                    // Lines beginning with //{{V2}} are always dropped. With ignoreEmptyLines,
                    // lines holding only whitespace count as empty.
                    if (line != null && !line.StartsWith("//{{V2}}"))
                    {
                        if (!ignoreEmptyLines || !string.IsNullOrEmpty(line.Trim()))
                        {
                            strChunk.Add(line.Replace(Environment.NewLine, ""));
                        }
                    }
                } while (line != null);

                objReader.Close();
                lines = strChunk.ToArray();
                return true;
            }
            catch (Exception ex)
            {
                VPDebugProvider.Fail(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Writes the content of a string to a path
        /// </summary>
        /// <param name="path">the folder</param>
        /// <param name="fileName">the filename</param>
        /// <param name="asciiContent">the content of the file</param>
        /// <param name="overwrite">should overwritten, if existing</param>
        /// <param name="isOverWritten">return info, if file was overwritten</param>
        /// <returns>success</returns>
        public bool WriteAscii(string path, string fileName, string asciiContent, bool overwrite, out bool isOverWritten)
        {
            isOverWritten = false;
            try
            {
                CheckDirectory(path);
                string filePath = Path.Combine(path, fileName);
                bool alreadyExisted = File.Exists(filePath);
                // Reports whether the file existed, even when overwrite is false and nothing is
                // written.
                isOverWritten = alreadyExisted;
                if (!overwrite && alreadyExisted)
                {
                    return false;
                }
                // File.Create truncates an existing file. Encoding.GetBytes emits no byte order
                // mark.
                using (FileStream fileStream = File.Create(filePath))
                {
                    byte[] fileContent = VPEncodings.CompilerEncoding.GetBytes(asciiContent);
                    fileStream.Write(fileContent, 0, fileContent.Length);
                }
                return true;
            }
            catch (Exception ex)
            {
                VPDebugProvider.Fail(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Appends the content of a string to a path
        /// </summary>
        /// <param name="path">the folder</param>
        /// <param name="fileName">the filename</param>
        /// <param name="asciiContent">the content of the file</param>
        /// <returns>success</returns>
        public bool AppendAscii(string path, string fileName, string asciiContent)
        {
            try
            {
                CheckDirectory(path);
                string filePath = Path.Combine(path, fileName);
                // Creates the file when it is missing and uses the same encoding as WriteAscii.
                File.AppendAllText(filePath, asciiContent, VPEncodings.CompilerEncoding);
                return true;
            }
            catch (Exception ex)
            {
                VPDebugProvider.Fail(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Deletes a file
        /// </summary>
        /// <param name="filePath">the path to file</param>
        /// <returns>success if deleted, error if not</returns>
        public bool DeleteFile(string filePath)
        {
            try
            {
                // A missing file gives false without logging.
                if (!File.Exists(filePath))
                    return false;

                File.Delete(filePath);
                return true;
            }
            catch (Exception ex)
            {
                VPDebugProvider.Fail(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Check the existence of a file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool ExistsFile(string fileName)
        {
            return File.Exists(fileName);
        }

        /// <summary>
        /// Check the existence of a folder
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool ExistsDirectory(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Checks a File for its size and creates a bak file(deletes old, if exists), if the file is bigger than expected
        /// </summary>
        /// <param name="path">Folder where the file is located</param>
        /// <param name="fileName">File name incl. extension</param>
        /// <param name="maxfileSizeInMb">maximal filesize in MB</param>
        public void CheckFileSizeAndBackup(string path, string fileName, int maxfileSizeInMb)
        {
            string filePath = Path.Combine(path, fileName);
            if (File.Exists(filePath))
            {
                var fi = new FileInfo(filePath);
                // Only sizes strictly above the limit trigger a backup. With 5, the limit is 5 *
                // 1024 * 1024 = 5,242,880 bytes. Only one backup is kept.
                if (fi.Length > maxfileSizeInMb * 1024 * 1024)
                {
                    // maximalgröße überschritten -> bak Datei anlegen und das Original überschreiben
                    filePath = Path.Combine(path, fileName + ".bak");
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                    // After the move the original name no longer exists, so the next write starts
                    // a new file.
                    fi.MoveTo(filePath);
                }
            }
        }

        /// <summary>
        /// Find all referenced assemblies, which are pelnoLia Libraries
        /// </summary>
        /// <returns>List of Assemlies</returns>
		public Assembly[] FindAllMc7LibraryAssemblies()
        {
            var refAssemblies = new Collection<Assembly>();
            // Only .dll files in the application folder whose names contain both fixed parts are
            // tried. These checks are case-sensitive.
            foreach (var file in Directory.GetFiles(BasePathToApplicationDir).Where(f => f.EndsWith(".dll") && f.Contains("Pelnolia.S7System") && f.Contains("Library")))
            {
                try
                {
                    var asm = Assembly.LoadFile(file);
                    // An assembly counts only if it carries this embedded document, and the lookup
                    // also caches the document for that assembly. Load failures are logged and the
                    // file is skipped.
                    if (LoadXDocument("01_Info/Information.xml", asm) != null)
                        refAssemblies.Add(asm);
                }
                catch (Exception ex)
                {
                    this.Error("File: " + file + ": " + ex.Message);
                }
            }
            return refAssemblies.ToArray();
        }

        /// <summary>
        /// Sets the base path to log dir.
        /// </summary>
        /// <param name="path">The path.</param>
        public void SetBasePathToLogDir(string path)
        {
            // Only the property changes; the folder is not created.
            BasePathToLogDir = path;
        }
        #endregion
    }
}
