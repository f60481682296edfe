using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EcCore;
using EcEniEngine;
using EcResources.Language;
using EcResources.Logger;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes;
using EVPMessageButtons = Pelnolia.VPSystem.VPTypes.Enumeration.EVPMessageButtons;
using PluginLanguageManager = Pelnolia.Fieldbus.VPEtherCAT.Languages.VPFieldbusEtherCATLanguageManager;

namespace Pelnolia.Fieldbus.VPEtherCAT.Data
{
    /// <summary>
    ///Data Manager class for EtherCAT
    /// </summary>
    public class VPEthercatDataManager : IEcDataIo
    {
        /// <summary>
        /// emi folder name
        /// </summary>
        public const string EMI_PATH = "EMI";

        /// <summary>
        /// esi folder name
        /// </summary>
        public const string ESI_PATH = "EsiFiles";

        /// <summary>
        /// esicache file name
        /// </summary>
        public const string ESI_CACHE_FILENAME = "ESICache.xml";

        /// <summary>
        /// Emi creation, Emi deletion and the user config file name are delegated to this helper.
        /// </summary>
        private readonly EcDefaultFileIo _defaultFileIo = new EcDefaultFileIo();

        /// <summary>
        /// Constructor for EtherCAT Data manager
        /// </summary>
        public VPEthercatDataManager()
        {
            var basePath = VPFileManager.Instance.BasePathToEtherCATFiles;
            EsiPath = Path.Combine(basePath, ESI_PATH);
            EsiCacheFilename = Path.Combine(EsiPath, ESI_CACHE_FILENAME);
            EmiPath = Path.Combine(basePath, EMI_PATH);
            EsiBackupPath = Path.Combine(basePath, "EsiBackup");

            // We Have to force a '\' at the end of the EmiPath
            // because EcResources.EcResourcesHelper will automatically append this sign
            _defaultFileIo.EmiPath = EmiPath + @"\";

            // The trailing separator stays in the value that GetSchemaPath returns.
            SchemaPath = Path.Combine(basePath, "Schema") + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Gets or sets the esi cache filename.
        /// </summary>
        /// <value>
        /// The esi cache filename.
        /// </value>
        public string EsiCacheFilename { get; set; }

        /// <summary>
        /// Gets or sets the esi path.
        /// </summary>
        /// <value>
        /// The esi path.
        /// </value>
        public string EsiPath { get; set; }

        /// <summary>
        /// Gets or sets the emi path.
        /// </summary>
        /// <value>
        /// The emi path.
        /// </value>
        public string EmiPath { get; set; }

        /// <summary>
        /// Gets the backup path to the *esi files.
        /// </summary>
        public string EsiBackupPath { get; set; }

        /// <summary>
        /// Gets or sets the schema path.
        /// </summary>
        /// <value>
        /// The schema path.
        /// </value>
        public string SchemaPath { get; set; }

        /// <summary>
        /// Deletes an existing ESI cache file; no reading stream is provided.
        /// </summary>
        /// <returns></returns>
        public Stream GetReadEsiCacheStream()
        {
            // This always returns null, so the cache is never read back. The stale file is deleted
            // so that the next write rebuilds it from scratch.
            if (File.Exists(EsiCacheFilename))
            {
                File.Delete(EsiCacheFilename);
            }

            return null;
        }

        /// <summary>
        /// Returns a Writing <see cref="Stream"/> for the ESI Cache.
        /// </summary>
        /// <returns></returns>
        public Stream GetWriteEsiCacheStream()
        {
            // File.Open is tried only when VPFileManager returns no stream. An IOException shows a
            // warning and null is returned; any other exception reaches the caller.
            var stream = VPFileManager.Instance.LoadFile(EsiCacheFilename, FileMode.Create, FileAccess.Write);
            if (stream == null)
            {
                try
                {
                    stream = File.Open(EsiCacheFilename, FileMode.Create, FileAccess.Write);
                }
                catch (IOException)
                {
                    VPDialogProviderFactory.ShowUserRequestDialog(PluginLanguageManager.Instance.GetText(61750010),
                                                                  string.Format(
                                                                      PluginLanguageManager.Instance.GetText(61750009),
                                                                      EsiCacheFilename), null, null,
                                                                  EVPMessageButtons.OK,
                                                                  "/Pelnolia.Icons;component/Basic/Warning_128.png");
                }
            }

            return stream;
        }

        /// <summary>
        /// Returns an Reading <see cref="Stream"/> of the given Schema.
        /// </summary>
        /// <param name="schemaName"></param>
        /// <returns></returns>
        public Stream GetReadXmlSchemaStream(string schemaName)
        {
            // Reads from embedded resources, unlike GetReadSchemaStream, which reads from
            // SchemaPath on disk.
            return EcResources.EcResourcesHelper.GetEmbeddedResourceStream("Schemas", schemaName);
        }

        /// <summary>
        /// Returns an Reading <see cref="Stream"/> of the given *.esi file.
        /// </summary>
        /// <param name="esiName"></param>
        /// <returns></returns>
        public Stream GetReadEsiStream(string esiName)
        {
            return VPFileManager.Instance.LoadFile(esiName, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Returns a <see cref="Stream"/> of a given path and address
        /// -> Required for Elements like *.raw-Files
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="referer"></param>
        /// <returns></returns>
        public Stream GetReadRelativeFileStream(string reference, string referer)
        {
            var dir = Path.GetDirectoryName(referer);
            // The reference is resolved relative to the referer's directory. When that directory
            // is null, the reference is used as given.
            return VPFileManager.Instance.LoadFile(Path.Combine(dir ?? "", reference), FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Gets the esi set.
        /// </summary>
        /// <returns></returns>
        public HashSet<string> GetEsiSet()
        {
            var dirList = VPFileManager.Instance.ReadDirectory(EsiPath, ".xml");
            // Any path containing the cache file name matches, and only the first match is
            // removed.
            var fileToRemove = dirList.FirstOrDefault(f => f.Contains(ESI_CACHE_FILENAME));
            // remove esi cache file
            if (!string.IsNullOrEmpty(fileToRemove))
            {
                dirList.Remove(fileToRemove);
            }

            return dirList;
        }

        /// <summary>
        /// Imports a *.esi file into our local folder and caches the result if the function succeeds.
        /// It's also possible to add directories to the import (for example in EsiFiles\*)
        /// </summary>
        /// <param name="esiFileToInstall">The path to the esi file that shall be installed.</param>
        /// <param name="sourceRootPath">Path: sourceRootPath\[directory]\File.Ext</param>
        /// <returns></returns>
        public bool AddEsi(string esiFileToInstall, string sourceRootPath)
        {
            // Falls back to the file's own directory. If that does not exist either, nothing is
            // installed.
            if (string.IsNullOrWhiteSpace(sourceRootPath) || !Directory.Exists(sourceRootPath))
            {
                var dirC = Path.GetDirectoryName(esiFileToInstall);
                if (!Directory.Exists(dirC)) return false;
                sourceRootPath = dirC;
            }

            if (!Directory.Exists(EsiPath)) Directory.CreateDirectory(EsiPath);

            var fileName = Path.GetFileName(esiFileToInstall);
            if (string.IsNullOrWhiteSpace(fileName)) return false;

            var fileInfo = new FileInfo(esiFileToInstall);
            if (fileInfo.Directory == null) return false;

            // File.Copy carries attributes over, so clearing read-only here keeps the installed
            // copy deletable and overwritable later.
            if (fileInfo.IsReadOnly) fileInfo.IsReadOnly = false;

            // Only the immediate parent folder is kept. With root C:\Src, C:\Src\Vendor\a.xml goes
            // to EsiPath\Vendor\a.xml and C:\Src\a.xml goes to EsiPath\a.xml.
            var outputPath = fileInfo.Directory.Name != new DirectoryInfo(sourceRootPath).Name
                                  ? Path.Combine(EsiPath, fileInfo.Directory.Name, fileName)
                                  : Path.Combine(EsiPath, fileName);

            var outputFileInfo = new FileInfo(outputPath);
            if (outputFileInfo.DirectoryName == null) return false;

            if (!Directory.Exists(outputFileInfo.DirectoryName))
            {
                Directory.CreateDirectory(outputFileInfo.DirectoryName);
            }

            // The source already is the destination. Deleting below would destroy it, so return
            // without copying.
            if (outputPath == esiFileToInstall)
                return true;

            //do file backup
            BackupEsiFile(outputPath, null);

            // The backup above runs before the delete, so the previous version survives in
            // EsiBackup. If the backup throws, the install stops with the old file intact.
            if (File.Exists(outputPath))
            {
                File.Delete(outputPath);
            }

            File.Copy(esiFileToInstall, outputPath, true);
            return true;
        }

        /// <summary>
        /// Adds the esi reference.
        /// </summary>
        /// <param name="esiName">Name of the esi.</param>
        /// <param name="reference">The reference.</param>
        /// <returns></returns>
        public bool AddEsiReference(string esiName, string reference)
        {
            try
            {
                var refToDir = Path.GetDirectoryName(reference);
                if (!string.IsNullOrEmpty(refToDir))
                {
                    // A reference may contain subfolders, such as img\b.raw. They are recreated
                    // under EsiPath so the copy target exists.
                    refToDir = Path.Combine(EsiPath, refToDir);
                    if (!Directory.Exists(refToDir))
                    {
                        Directory.CreateDirectory(refToDir);
                    }
                }

                // The referenced file is looked up relative to the folder of the ESI file.
                var file = Path.Combine(Path.GetDirectoryName(esiName) ?? string.Empty, reference);

                if (File.Exists(file))
                {
                    var destination = Path.Combine(EsiPath, reference);
                    //check if read only
                    var fileInfo = new FileInfo(file);
                    if (fileInfo.IsReadOnly) fileInfo.IsReadOnly = false;

                    BackupEsiFile(esiName, reference);
                    File.Copy(file, destination, true);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as false.
                LogManager.GlobalLogger.LogMsg(LogMsg.EtherCAT_EsiEmiRefLoadingEx, reference, esiName, ex.Message);
            }

            // Also reached when the referenced file does not exist.
            return false;
        }

        /// <summary>
        /// Resets the esi.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public bool DeleteEsi(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    return false;
                }

                // Each ESI file may have a companion folder of the same name without extension,
                // e.g. EsiFiles\Vendor.xml and EsiFiles\Vendor.
                File.Delete(path);

                //check directory
                var directoryName = Path.GetFileNameWithoutExtension(path);
                var dir = Path.GetDirectoryName(path) ?? string.Empty;
                var maindir = Path.Combine(dir, directoryName);

                if (Directory.Exists(maindir))
                {
                    // A non-recursive delete throws on a non-empty folder. That case is logged and
                    // returns false even though the file itself is already gone.
                    Directory.Delete(maindir);
                }

                return true;
            }
            catch (Exception ex)
            {
                LogManager.GlobalLogger.LogMsg(LogMsg.EtherCAT_EsiEmiDeletionEx, path, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Finds the esi.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public string FindEsi(string path)
        {
            try
            {
                // Only the file name is kept, so only the root of EsiPath is searched, not its
                // subfolders.
                var fileName = Path.GetFileName(path);
                var fullPath = Path.Combine(EsiPath, fileName ?? string.Empty);
                return File.Exists(fullPath) ? fullPath : null;
            }
            catch (Exception)
            {
                // An invalid path asserts and then yields null.
                InternalError.Assert(false, "FindEsi: path is invalid!");
            }
            return null;
        }

        /// <summary>
        /// Exports an esi file.
        /// </summary>
        /// <param name="sourceFileName">Name of the source file.</param>
        /// <param name="destFileName">Name of the dest file.</param>
        /// <returns></returns>
        public bool ExportEsi(string sourceFileName, string destFileName)
        {
            try
            {
                // Only backslash separators are recognised when creating the target folder.
                var lastSlashIndex = destFileName.LastIndexOf('\\');
                if (lastSlashIndex != -1)
                {
                    var path = destFileName.Substring(0, lastSlashIndex);
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }

                // File.Copy without overwrite would throw on an existing target.
                if (File.Exists(destFileName))
                {
                    File.Delete(destFileName);
                }

                File.Copy(sourceFileName, destFileName);

                return true;
            }
            catch (Exception ex)
            {
                LogManager.GlobalLogger.LogMsg(LogMsg.EtherCAT_EsiEmiDeletionEx, sourceFileName, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns an Reading <see cref="Stream"/> of the given Schema.
        /// </summary>
        /// <param name="schemaName">Name of the schema.</param>
        /// <returns></returns>
        public Stream GetReadSchemaStream(string schemaName)
        {
            // A missing schema yields null silently; other errors are logged and also yield null.
            return OpenFile(Path.Combine(SchemaPath, schemaName), FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Returns an Reading <see cref="Stream"/> of the given Emi File.
        /// </summary>
        /// <param name="emiName"></param>
        /// <returns></returns>
        public Stream GetReadEmiStream(string emiName)
        {
            return VPFileManager.Instance.LoadFile(emiName, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Returns All Emi Files with the given fileextention, that are stored in the storage place.
        /// </summary>
        /// <returns></returns>
        public HashSet<string> GetEmiSet()
        {
            return VPFileManager.Instance.ReadDirectory(EmiPath, ".emi");
        }

        /// <summary>
        /// Returns a Writing <see cref="Stream"/> to create Emi Files.
        /// </summary>
        /// <param name="emiName"></param>
        /// <returns></returns>
        public Stream CreateEmi(string emiName)
        {
            return _defaultFileIo.CreateEmi(emiName);
        }

        /// <summary>
        /// Removes an Emi File in the storage placement.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool DeleteEmi(string path)
        {
            return _defaultFileIo.DeleteEmi(path);
        }

        /// <summary>
        /// Releases the stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public void ReleaseStream(Stream stream)
        {
            // Null streams are accepted.
            if (stream != null)
                stream.Close();
        }

        /// <summary>
        /// Gets the name of the log file.
        /// </summary>
        /// <returns></returns>
        public string GetLogFileName()
        {
            return Path.Combine(VPFileManager.Instance.BasePathToLogDir, "EtherCATSuite.log");
        }

        /// <summary>
        /// Get the user manual file name (incl. path) - necessary on Pelnolia
        /// </summary>
        /// <returns></returns>
        public string GetUserManualFileName()
        {
            // The file name comes from the language text, so the manual follows the current
            // language.
            return VPFileManager.Instance.BasePathToHelpFiles + @"\" +
                   EcLanguageManager.Instance.GetText(29126);
        }

        /// <summary>
        /// Name of user cofig file: Is read/written by the framework
        /// </summary>
        public string GetUserConfigFileName()
        {
            return _defaultFileIo.GetUserConfigFileName();
        }

        /// <summary>
        /// Get Path [ending with backslash] for capture files
        /// </summary>
        public string GetCapturePath()
        {
            // The trailing separator lets callers append file names directly.
            return Path.Combine(VPFileManager.Instance.BasePathToEtherCATFiles, "Capture") + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Gets the schema path.
        /// </summary>
        /// <returns></returns>
        public string GetSchemaPath()
        {
            try
            {
                // Returns null when the folder is missing. If the existence check throws, the path
                // is returned unchecked.
                return Directory.Exists(SchemaPath) ? SchemaPath : null;
            }
            catch (Exception)
            {
                return SchemaPath;
            }
        }

        /// <summary>
        /// Backup the ESI File before Override
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="reference">The reference.</param>
        private void BackupEsiFile(string file, string reference)
        {
            // Nothing to back up when the target does not exist yet.
            var source = string.IsNullOrEmpty(reference) ? file : Path.Combine(EsiPath, reference);
            if (!File.Exists(source))
                return;

            try
            {
                var directoryName = Path.GetFileName(file);
                // Layout: EsiFiles\Vendor\a.xml is backed up to EsiBackup\a\a.xml; with reference
                // img\b.raw the target becomes EsiBackup\a\img\b.raw. Each backup overwrites the
                // previous one, so only the latest is kept.
                var esiFileDirectory = EsiBackupPath + "\\" + Path.GetFileNameWithoutExtension(directoryName);
                if (!string.IsNullOrEmpty(reference))
                {
                    esiFileDirectory = esiFileDirectory + "\\" + Path.GetDirectoryName(reference);
                    directoryName = Path.GetFileName(reference);
                }
                Directory.CreateDirectory(esiFileDirectory);
                File.Copy(source, esiFileDirectory + "\\" + directoryName, true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the name of the product.
        /// </summary>
        public EVPPelnoliaProductType GetProductName()
        {
            // The first model that has a bus configuration decides the product. NotDefined is
            // returned when no model has one.
            var cfg =
                VPEthercatModelManager.Instance.EthercatModels.Where(p => p.EcBusconfiguration != null).Select(
                    s => s.EcBusconfiguration).FirstOrDefault();
            if (cfg != null)
            {
                if (!cfg.IsStandAlone)
                {
                    return EVPPelnoliaProductType.S7Framework;
                }

                return EVPPelnoliaProductType.Ecm;
            }

            return EVPPelnoliaProductType.NotDefined;
        }

        /// <summary>
        /// Opens the file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="access">The access.</param>
        /// <param name="share">The share.</param>
        /// <returns></returns>
        private Stream OpenFile(string fileName, FileMode mode, FileAccess access, FileShare share)
        {
            try
            {
                return File.Open(fileName, mode, access, share);
            }
            catch (FileNotFoundException)
            {
                //ignore it
                return null;
            }
            catch (Exception ex)
            {
                LogManager.GlobalLogger.LogException("EcDefaultFileIo.OpenFile('" + fileName + "')", ex);
            }
            return null;
        }
    }
}
