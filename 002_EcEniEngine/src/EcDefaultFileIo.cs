/*
 * Maps the engine's data access onto plain files below the folder that holds the executing
 * assembly. The constructor derives every folder and file location once from that folder. The
 * public members then open, copy, delete or list files there. Most failures are caught and then
 * logged or asserted, and the member returns null or false instead of throwing. The stream methods
 * share OpenFile and the two set listings share ReadDirectory, and ReleaseStream closes the
 * streams they hand out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EcResources.Logger;

namespace EcEniEngine
{
    /// <summary>
    /// Every public member is virtual, so a derived class can redirect single locations or stream
    /// sources and keep the rest.
    /// </summary>
    public class EcDefaultFileIo : IEcDataIo
    {
        /// <summary>
        /// Relative names that the constructor joins onto the install folder. The four folder names
        /// become paths ending in a separator, so later code can append a bare file name with +.
        /// </summary>
        public const string EsiRelativePath = "EtherCAT";
        public const string SchemaRelativePath = "Schema";
        public const string EmiRelativePath = "EMI";
        public const string CaptureRelativePath = "Capture";
        public const string EsiCacheRelativeFilename = "ESICache.xml";

        #region Properties
        /// <summary>
        /// These are settable, so the constructor's defaults can be replaced afterwards. The folder
        /// values should keep their trailing separator, because AddEsi, AddEsiReference, FindEsi
        /// and CreateEmi append names to them by string concatenation.
        /// </summary>
        public string EsiCacheFilename { get; set; }
        public string EsiPath { get; set; }
        public string SchemaPath { get; set; }
        public string EmiPath { get; set; }
        public string CapturePath { get; set; }
        public string LogFileName { get; set; }
        public string UserManualFileName { get; set; }
        public string UserConfigFileName { get; set; }
        #endregion

        public EcDefaultFileIo()
        {
            // The install folder already ends in a separator, so Path.Combine gives C:\App\ +
            // EtherCAT = C:\App\EtherCAT, and the added separator makes it C:\App\EtherCAT\.
            var installDir = GetInstallDir();

            EsiCacheFilename = Path.Combine(installDir, EsiCacheRelativeFilename);
            EsiPath = Path.Combine(installDir, EsiRelativePath) + Path.DirectorySeparatorChar;
            SchemaPath = Path.Combine(installDir, SchemaRelativePath) + Path.DirectorySeparatorChar;
            EmiPath = Path.Combine(installDir, EmiRelativePath) + Path.DirectorySeparatorChar;
            CapturePath = Path.Combine(installDir, CaptureRelativePath) + Path.DirectorySeparatorChar;
            LogFileName = Path.Combine(installDir, "EtherCATManager.log");
            UserManualFileName = Path.Combine(installDir, "UserManual.pdf");
            UserConfigFileName = Path.Combine(installDir, "User.xml");
        }


        public virtual EVPPelnoliaProductType GetProductName()
        {
            // The default file IO serves the stand-alone program (see LogFileName).
            return EVPPelnoliaProductType.EtherCATManager;
        }

        /// <summary>
        /// Returns null when no cache has been written yet, because OpenFile swallows
        /// FileNotFoundException. Read sharing lets several readers open the cache at once.
        /// </summary>
        public virtual Stream GetReadEsiCacheStream()
        {
            return OpenFile(EsiCacheFilename, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// FileMode.Create truncates an existing cache or creates a new one. FileShare.None keeps
        /// every other open out until the stream is released.
        /// </summary>
        public virtual Stream GetWriteEsiCacheStream()
        {
            return OpenFile(EsiCacheFilename, FileMode.Create, FileAccess.Write, FileShare.None);
        }
        /// <summary>
        /// esiName is opened as given, not joined to EsiPath; GetEsiSet supplies full names in that
        /// form.
        /// </summary>
        public virtual Stream GetReadEsiStream(string esiName)
        {
            return OpenFile(esiName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Resolves reference against the folder of referer. For example, referer C:\Esi\Dev.xml
        /// with reference Sub\Img.bmp opens C:\Esi\Sub\Img.bmp.
        /// </summary>
        public virtual Stream GetReadRelativeFileStream(string reference, string referer)
        {           
            EcResources.Logger.InternalError.AssertArgument((reference != null) && (referer != null),
                "GetReadRelativeFileStream: reference or referer is invalid!");

            try
            {               
            // chop off file specifier of referer_path pathname, adjust for platform inconsistancies
            string path = System.IO.Path.GetDirectoryName(referer);                
            
            // GetDirectoryName yields null for a root path, so an empty string is used instead and
            // reference is then opened relative to the working folder.
            return OpenFile(Path.Combine(path??"", reference), FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {
                // Path errors such as invalid characters go to the assertion helper; if it
                // returns, the method returns null.
                InternalError.Assert(false, e.Message);
            }

            return null;
        }

        public virtual HashSet<string> GetEsiSet()
        {
            // Lists only files directly inside EsiPath whose extension is .xml in any letter case.
            return ReadDirectory(EsiPath, ".xml");
        }
        
        /// <summary>
        /// Copies an ESI into EsiPath under its own file name and overwrites any earlier copy. A
        /// path without a directory separator copies nothing and returns false.
        /// </summary>
        public virtual bool AddEsi(string path, string sourceRootPath)
        {
            try
            {
                var indexOf = path.LastIndexOf(Path.DirectorySeparatorChar);
                if (indexOf != -1) 
                {
                    // EsiPath is created on demand, so the first import works on a fresh install.
                    if (!Directory.Exists(EsiPath))
                    {
                        Directory.CreateDirectory(EsiPath);
                    }

                    var fi = new FileInfo(path);
                    // File.Copy carries attributes over. Clearing the flag on the source first
                    // keeps the copy writable, so a later overwriting import can replace it.
                    if (fi.IsReadOnly)
                    {
                        fi.IsReadOnly = false;
                    }

                    File.Copy(path, EsiPath + path.Substring(indexOf + 1), true);
                    return true;
                }
            }
            catch (Exception e)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogMsg(EcResources.Logger.LogMsg.ITG_FILE_COPY_FAILED, path, e.Message);
            }
            return false;
        }

        /// <summary>
        /// Copies a file that the ESI at esiName refers to into the same relative place under
        /// EsiPath. For example, esiName C:\Src\Dev.xml with reference .\Img\A.bmp copies
        /// C:\Src\Img\A.bmp to EsiPath + Img\A.bmp.
        /// </summary>
        public virtual bool AddEsiReference(string esiName, string reference)
        {
            try
            {
                reference = EcXmlUtility.FixPlatformPath(reference);
                var indexOf = esiName.LastIndexOf(Path.DirectorySeparatorChar);
                if (indexOf != -1)
                {
                    // A leading .\ is dropped so that the rest can be appended directly to both
                    // the source folder and EsiPath.
                    if ((reference.StartsWith("." + Path.DirectorySeparatorChar)))
                        reference = reference.Substring(2);

                    // The target must resolve inside EsiPath. A reference such as ..\x.bmp throws
                    // here, and the catch below logs it and returns false.
                    if (!IsInsideEsiPath(EsiPath + reference))
                    {
                        throw new UnauthorizedAccessException(string.Format("'{0}' is outside of '{1}'", reference, EsiPath));
                    }

                    // Only the folder named by the first segment of reference is created; for
                    // Img\A.bmp that is EsiPath + Img.
                    if (reference.IndexOf(Path.DirectorySeparatorChar)!=-1)
                    {
                        var dir = EsiPath + reference.Substring(0, reference.IndexOf(Path.DirectorySeparatorChar));
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                    }

                    
                    // The source path is the ESI's folder, including its trailing separator,
                    // followed by the relative reference.
                    var esiFilename = esiName.Substring(0, indexOf + 1) + reference;
                    var fi = new FileInfo(esiFilename);
                    if (fi.IsReadOnly)
                    {
                        fi.IsReadOnly = false;
                    }

                    File.Copy(esiFilename, EsiPath + reference, true);
                    return true;
                }
            }
            catch (Exception e)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogMsg(EcResources.Logger.LogMsg.IFG_FILE_COPY_FAILED, reference, esiName, e.Message);
            }
            return false;
        }

        /// <summary>
        /// Compares full paths as strings and ignores case. The base gets exactly one trailing
        /// separator, so a sibling such as EtherCATOld is not counted as inside EtherCAT. An empty
        /// EsiPath falls back to the working folder.
        /// </summary>
        private bool IsInsideEsiPath(string fileName)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(EsiPath) ? "." : EsiPath)
                .TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(fileName);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true when the file is already absent, so repeated deletes succeed.
        /// </summary>
        public virtual bool DeleteEsi(string path)
        {
            try
            {
                path = EcXmlUtility.FixPlatformPath(path);
                if (!File.Exists(path))
                {
                    return true;
                }

                File.Delete(path);

                var indexOf = path.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                if (indexOf != -1)
                {
                    // remove empty directory
                    var parentDir = path.Substring(0, indexOf + 1);
                    // The containing folder is removed once it holds no files or subfolders. This
                    // can remove EsiPath itself after its last ESI is deleted, and AddEsi
                    // recreates it.
                    if (!Directory.GetDirectories(parentDir).Any() && !Directory.GetFiles(parentDir).Any())
                    {
                        Directory.Delete(parentDir);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogMsg(EcResources.Logger.LogMsg.IDG_DELETE_FILE_FAILED, path, e.Message);
            }

            return false;
        }

        /// <summary>
        /// Looks up an ESI in EsiPath by file name only. D:\Other\Dev.xml yields EsiPath + Dev.xml
        /// when that file exists and null otherwise. A path without a separator also yields null.
        /// </summary>
        public virtual string FindEsi(string path)
        {            
            try
            {
                var indexOf = path.LastIndexOf(Path.DirectorySeparatorChar);
                if (indexOf != -1)
                {
                    var esiFilename = EsiPath + path.Substring(indexOf + 1);
                    return File.Exists(esiFilename) ? esiFilename : null;
                }
            }
            catch (Exception ) 
            {
                EcResources.Logger.InternalError.Assert(false, "FindEsi: path is invalid!");
            }

            return null;
        }

        /// <summary>
        /// Creates the destination folder and deletes an existing destination file first, because
        /// File.Copy without overwrite throws when the target exists.
        /// </summary>
        public virtual bool ExportEsi(string sourceFileName, string destFileName)
        {
            try
            {
                sourceFileName = EcXmlUtility.FixPlatformPath(sourceFileName);
                destFileName = EcXmlUtility.FixPlatformPath(destFileName);

                var indexOf = destFileName.LastIndexOf(Path.DirectorySeparatorChar);
                if (indexOf != -1)
                {
                    var dir = destFileName.Substring(0, indexOf);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                }

                if (File.Exists(destFileName))
                {
                    File.Delete(destFileName);
                }

                File.Copy(sourceFileName, destFileName);
                return true;
            }
            catch (Exception e)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogMsg(EcResources.Logger.LogMsg.IEG_EXPORT_FILE_FAILED, sourceFileName, e.Message);
            }

            return false;
        }

        public virtual Stream GetReadSchemaStream(string schemaName)
        {
            return OpenFile(Path.Combine(SchemaPath, schemaName), FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public virtual Stream GetReadEmiStream(string emiName)
        {
            return OpenFile(emiName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public virtual HashSet<string> GetEmiSet()
        {
            return ReadDirectory(EmiPath, ".emi");
        }

        /// <summary>
        /// Replaces characters that are not allowed in file names with underscores. It then takes
        /// the first free name among name.emi and name_(1).emi through name_(99).emi in EmiPath and
        /// opens it for writing. If Axis.emi and Axis_(1).emi exist, Axis_(2).emi is created.
        /// </summary>
        public virtual Stream CreateEmi(string emiName)
        {
            // This starting value is the name that the error log shows when a failure happens
            // before a free name is chosen.
            var destFileName = emiName;
            try
            {
                foreach(char c in Path.GetInvalidFileNameChars())
                    emiName = emiName.Replace(c, '_');


                for (var i = 0; i < 100; i++)
                {
                    var name = i == 0 ? EmiPath + (string.Format("{0}.emi", emiName)) : EmiPath + (string.Format("{0}_({1}).emi", emiName, i));
                    if (!File.Exists(name))
                    {
                        destFileName = name;
                        break;
                    }
                }

                if (destFileName == null)
                {
                    throw new FileNotFoundException();
                }

                return File.Open(destFileName, FileMode.Create, FileAccess.Write);
            }
            catch (Exception)
            {
                // On failure the caller gets null rather than an exception.
                EcResources.Logger.LogManager.GlobalLogger.LogError(string.Format("Couldn't write EMI to '{0}", destFileName));
            }
            
            return null;
        }

        /// <summary>
        /// A missing file still counts as success, because File.Delete does not fail for it when
        /// the folder exists.
        /// </summary>
        public virtual bool DeleteEmi(string path)
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception e)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogMsg(EcResources.Logger.LogMsg.File_IO_EmiDeleteFailed, path, e.Message);
            }
            return false;
        }

        /// <summary>
        /// A null stream, as returned by a failed open, is ignored.
        /// </summary>
        public virtual void ReleaseStream(Stream stream)
        {
            if (stream != null)
            {
                stream.Close();
            }
        }

        public virtual string GetLogFileName()
        {
            return LogFileName;
        }

        public virtual string GetUserManualFileName()
        {
            return UserManualFileName;
        }

        public virtual string GetUserConfigFileName()
        {
            return UserConfigFileName;
        }

        public virtual string GetCapturePath()
        {
            return CapturePath;
        }

        /// <summary>
        /// Returns null when the schema folder does not exist. If the existence check itself
        /// throws, the configured path is returned unchanged.
        /// </summary>
        public virtual string GetSchemaPath()
        {
            try
            {
                if (Directory.Exists(SchemaPath))
                {
                    return SchemaPath;
                }
                return null;
            }
            catch (Exception)
            {
                return SchemaPath;
            }
        }

        /// <summary>
        /// A missing file returns null without a log entry, since absence is an expected case, such
        /// as an unwritten cache. Other errors, such as sharing violations or denied access, are
        /// logged with the file name and also return null.
        /// </summary>
        Stream OpenFile(string fileName, FileMode mode, FileAccess access, FileShare share)
        {
            try
            {
                return File.Open(fileName, mode, access, share);
            }
            catch (FileNotFoundException)
            {
                //nop
                return null;
            }
            catch (Exception e) 
            {
                EcResources.Logger.LogManager.GlobalLogger.LogException("EcDefaultFileIo.OpenFile('" + fileName + "')", e);
                return null;
            }
        }


        /// <summary>
        /// Lowers both extensions before comparing, so .XML matches .xml, and subfolders are not
        /// searched. A missing or unreadable folder returns null rather than an empty set, so
        /// callers must check for null.
        /// </summary>
        HashSet<string> ReadDirectory(string dirName, string filterExt)
        {
            var filenames = new HashSet<string>();

            try
            {
                var dir = new DirectoryInfo(dirName);
                foreach (var file in dir.GetFiles())
                {
                    if (file.Extension.ToLower().Equals(filterExt.ToLower()))
                    {
                        filenames.Add(file.FullName);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return filenames;
        }


        public static string GetInstallDir()
        {
            var codeBase = Assembly.GetExecutingAssembly().CodeBase;
            var builder = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(builder.Path);

            var installDir = Path.GetDirectoryName(path);
            if (installDir != null)
            {
                // Trimming first avoids a doubled separator for a root folder, where
                // GetDirectoryName already returns C:\.
                installDir = installDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            }

            return installDir;
        }
    }
}
