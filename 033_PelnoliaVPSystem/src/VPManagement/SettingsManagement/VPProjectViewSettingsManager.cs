/*
 * Keeps view settings in memory, keyed by setting id, and stores each one as a GZip-compressed XML
 * file "<settingId>.vps" in a folder named after the project root id, under BasePathToProjects.
 * ReadViewSetting fills the cache. It loads the compressed file, falls back to plain XML, and
 * finally falls back to a new default. Both WriteViewSetting overloads persist a cached entry
 * through WriteSettingToStorage on a background task, and a static lock serialises the file
 * writes. Other methods delete, move or copy whole project folders or single files. Setting
 * sources registered as added are deleted again by ClearSettings or Dispose. Errors are logged and
 * not rethrown.
 */
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Class to manage the settings for the application.
    /// </summary>
    public class VPProjectViewSettingsManager : IVPProjectViewSettingsManager, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Set to null by OnDispose, so no method can be used after Dispose.
        /// </summary>
        private VPFileManager _fileManager;
        private bool _disposedValue = false;
        private String _settingsPathRoot;
        /// <summary>
        /// Static, so file writes from every manager instance in the process are serialised, not
        /// just those of one instance.
        /// </summary>
        private static readonly object SyncLook = new object();

        /// <summary>
        /// Cache of loaded or created settings. Entries leave it only through
        /// RemoveSettingFromStorage without a container id, or through ClearSettings.
        /// </summary>
        private readonly Dictionary<Guid, VPApplicationViewPropertiesSettings> _projectViewSettings = new Dictionary<Guid, VPApplicationViewPropertiesSettings>();
        /// <summary>
        /// Sources recorded by RegisterAddedSettingSource. Their files are deleted by
        /// RemoveAddedSettingSourceFromStorage.
        /// </summary>
        private readonly ICollection<IVPSettingSource> _addedSettingSources = new List<IVPSettingSource>();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="VPProjectViewSettingsManager"/> class.
        /// </summary>
        /// <param name="fileManager">Initial file manager.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fileManager"/> cannot be null.</exception>
        public VPProjectViewSettingsManager(VPFileManager fileManager)
        {
            _fileManager = fileManager ?? throw new ArgumentNullException(nameof(fileManager));

            // Runs before any read or write, because every later path is built from
            // _settingsPathRoot, which is set here.
            UpdateProjectDirectoryLocation();
        }

        #region Private Methods

        private void UpdateProjectDirectoryLocation()
        {
            try
            {
                // This path is only tested for existence. Its absence is what triggers the
                // directory setup below.
                string testPath = System.IO.Path.Combine(_fileManager.BasePathToSettings, Environment.UserName, "Projects");
                var exists = _fileManager.ExistsDirectory(testPath);

                // Path.Combine with a single argument returns it unchanged, so the root is
                // BasePathToProjects itself.
                _settingsPathRoot = System.IO.Path.Combine(_fileManager.BasePathToProjects);

                // Mirrors the names of the public Projects subfolders as empty folders under
                // BasePathToProjects; no files are copied. For example, public folders Projects/A
                // and Projects/B lead to BasePathToProjects/A and BasePathToProjects/B, each
                // created only if it is missing.
                if (exists == false)
                {
                    // Set projects in users directory
                    var foundDirectories = Directory.GetDirectories(System.IO.Path.Combine(_fileManager.BasePathToPublicFiles, "Projects"));
                    foreach (var directory in foundDirectories)
                    {
                        var pName = System.IO.Path.GetFileName(directory);
                        // For a directory path, GetFileName returns its last segment. Blank names
                        // are skipped so that the projects root itself is never re-created.
                        if (!String.IsNullOrWhiteSpace(pName))
                        {
                            var itemDir = System.IO.Path.Combine(_fileManager.BasePathToProjects, pName);
                            if (!Directory.Exists(itemDir))
                            {
                                Directory.CreateDirectory(itemDir);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="VPApplicationViewPropertiesSettings"/>.
        /// </summary>
        /// <param name="settingsOwner">Object containing required properties to initialize a new property setting.</param>
        /// <returns>
        ///     Returns a new instance of the <see cref="VPApplicationViewPropertiesSettings"/>.
        /// </returns>
        private VPApplicationViewPropertiesSettings CreateViewPropertySettings(IVPViewSettingsOwner settingsOwner)
        {
            return new VPApplicationViewPropertiesSettings()
            {
                Id = settingsOwner.ViewPropertyId,
                ViewIdentifier = settingsOwner.SettingId,
                Name = settingsOwner.ViewPropertyName
            };
        }

        /// <summary>
        /// Returns null for a blank path, a missing file, or any read or deserialise failure, such
        /// as a file that is not GZip data. ReadViewSetting relies on that null to try plain XML
        /// next.
        /// </summary>
        private VPApplicationViewPropertiesSettings LoadSetting(string path)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(path) && File.Exists(path))
                {
                    using (var input = new FileStream(path, FileMode.Open))
                    {
                        using (var reader = new GZipStream(input, CompressionMode.Decompress))
                        {
                            var serializer = new XmlSerializer(typeof(VPApplicationViewPropertiesSettings));
                            return ((VPApplicationViewPropertiesSettings)serializer.Deserialize(reader));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
            return null;
        }

        /// <summary>
        /// Runs synchronously despite its name; asynchrony comes from the Task.Run in
        /// WriteSettingToStorage. FileMode.Create truncates any existing file. The GZip stream is
        /// disposed before the file stream, so the compressed data is complete before the file
        /// closes.
        /// </summary>
        private void SaveSettingAsync(VPApplicationViewPropertiesSettings setting, string path)
        {
            try
            {
                lock (SyncLook)
                {
                    using (FileStream output = File.Open(path, FileMode.Create))
                    {
                        using (var writer = new GZipStream(output, CompressionMode.Compress))
                        {
                            var serializer = new XmlSerializer(typeof(VPApplicationViewPropertiesSettings));
                            serializer.Serialize(writer, setting);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
        }

        /// <summary>
        /// Does nothing when sourceSettingId is not cached, so only settings that went through
        /// ReadViewSetting can be written. The path is
        /// &lt;root&gt;/&lt;rootSettingId&gt;/&lt;sourceSettingId&gt;.vps.
        /// </summary>
        private async Task WriteSettingToStorage(Guid rootSettingId, Guid sourceSettingId)
        {
            if (_projectViewSettings.ContainsKey(sourceSettingId))
            {
                VPApplicationViewPropertiesSettings viewSetting = _projectViewSettings[sourceSettingId];
                var directory = System.IO.Path.Combine(_settingsPathRoot, rootSettingId.ToString());
                string pathView = System.IO.Path.Combine(directory, sourceSettingId.ToString()) + ".vps";
                // The cached object is captured rather than snapshotted, so changes made to it
                // before serialisation runs end up in the file.
                await Task.Run(() =>
                {
                    SaveSettingAsync(viewSetting, pathView);
                });
            }
        }
        #endregion

        #region IVPProjectViewSettingsManager Implementation

        /// <summary>
        /// Method to read the project setting.
        /// </summary>
        /// <param name="settingsOwner">The setting owner.</param>
        /// <returns></returns>
        public VPApplicationViewPropertiesSettings ReadViewSetting(IVPViewSettingsOwner settingsOwner)
        {
            try
            {
                // A cache hit returns the same instance every time, so callers edit shared state
                // that later writes persist.
                if (_projectViewSettings.ContainsKey(settingsOwner.SettingId))
                {
                    return _projectViewSettings[settingsOwner.SettingId];
                }

                var directory = System.IO.Path.Combine(_settingsPathRoot, settingsOwner.ProjectRootId.ToString());
                _fileManager.CheckDirectory(directory);

                string pathView = System.IO.Path.Combine(directory, settingsOwner.SettingId.ToString()) + ".vps";
                var viewSetting = LoadSetting(pathView);

                // The compressed load failed. If the file exists, it is read again as uncompressed
                // XML; only when no file exists is a new default created.
                if(viewSetting == null)
                {
                    if (_fileManager.ExistsFile(pathView))
                    {
                        XElement doc = XElement.Load(pathView);
                        if (doc != null)
                        {
                            var serializer = new XmlSerializer(typeof(VPApplicationViewPropertiesSettings));
                            // The loaded element is turned back into text and deserialised from a
                            // UTF-8 memory stream.
                            var cdMemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(doc.ToString()));
                            viewSetting = (VPApplicationViewPropertiesSettings)serializer.Deserialize(cdMemoryStream);
                            cdMemoryStream.Close();
                        }
                    }
                    else
                    {
                        viewSetting = CreateViewPropertySettings(settingsOwner);
                    }
                }

                // Reached only after a successful load or creation, so a failure above leaves
                // nothing cached.
                _projectViewSettings.Add(settingsOwner.SettingId, viewSetting);
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Write(this, ex.Message, logCategory: VPLogCategory.Warn);
            }

            VPApplicationViewPropertiesSettings cachedSetting;
            // If an exception stopped caching, a fresh default is returned on each call. It is not
            // in the cache, so WriteSettingToStorage will not persist changes made to it.
            return _projectViewSettings.TryGetValue(settingsOwner.SettingId, out cachedSetting) ? cachedSetting : CreateViewPropertySettings(settingsOwner);
        }

        /// <summary>
        /// Method to write the project setting.
        /// </summary>
        /// <param name="settingsOwner">The setting owner which changed.</param>
        /// <returns></returns>
        public async Task WriteViewSetting(IVPViewSettingsOwner settingsOwner)
        {
            // Only owners flagged as changed are written. The finally block clears the flag even
            // when the write fails, so the same data is written again only after a new change.
            if (settingsOwner != null && settingsOwner.IsSettingsChanged)
            {
                try
                {
                    await WriteSettingToStorage(settingsOwner.ProjectRootId, settingsOwner.SettingId);
                }
                catch (Exception ex)
                {
                    VPLoggingFunctions.Error(this, ex);
                }
                finally
                {
                    settingsOwner.IsSettingsChanged = false;
                }
            }
        }

        /// <summary>
        /// Method to write the project setting.
        /// </summary>
        /// <param name="settingsource">The setting source which changed.</param>
        /// <returns></returns>
        public async Task WriteViewSetting(IVPSettingSource settingsource)
        {
            // This overload has no changed flag to check. It writes whenever the source's setting
            // is cached.
            try
            {
                if (settingsource != null)
                {
                    await WriteSettingToStorage(settingsource.RootSettingId, settingsource.SettingId);
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
        }

        /// <summary>
        /// Delete all settings for one project
        /// </summary>
        /// <param name="projectId">Identifier of the data project.</param>
        public void ProjectSettingsFolderDelete(Guid projectId)
        {
            try
            {
                var directory = System.IO.Path.Combine(_settingsPathRoot, projectId.ToString());
                if (_fileManager.ExistsDirectory(directory))
                {
                    // Deletes the project folder recursively. The in-memory cache is left as it
                    // is.
                    Directory.Delete(directory, true);
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
        }

        /// <summary>
        /// Move the project settings storage.
        /// </summary>
        /// <param name="originalProjectId">The original project identifier.</param>
        /// <param name="newProjectId">The new project identifier</param>
        public void MoveSettingsStorage(Guid originalProjectId, Guid newProjectId)
        {
            try
            {
                var originalDirectory = System.IO.Path.Combine(_settingsPathRoot, originalProjectId.ToString());
                var newDirectory = System.IO.Path.Combine(_settingsPathRoot, newProjectId.ToString());
                if (_fileManager.ExistsDirectory(originalDirectory))
                {
                    if (_fileManager.ExistsDirectory(newDirectory))
                    {
                        // A non-recursive delete only succeeds on an empty folder. A non-empty
                        // target raises an IOException, which is logged, and the move does not
                        // happen.
                        Directory.Delete(newDirectory);
                    }

                    Directory.Move(originalDirectory, newDirectory);
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
        }

        /// <summary>
        /// Copy the project settings storage.
        /// </summary>
        /// <param name="originalProjectId">The original project identifier.</param>
        /// <param name="newProjectId">The new project identifier</param>
        public void CopySettingToStorage(Guid originalProjectId, Guid newProjectId)
        {
            try
            {
                var originalDirectory = System.IO.Path.Combine(_settingsPathRoot, originalProjectId.ToString());
                var newDirectory = System.IO.Path.Combine(_settingsPathRoot, newProjectId.ToString());
                if (_fileManager.ExistsDirectory(originalDirectory))
                {
                    DirectoryInfo sourceDirectory = new DirectoryInfo(originalDirectory);
                    if (!_fileManager.ExistsDirectory(newDirectory))
                    {
                        // Copies only when the target folder does not exist yet, and only
                        // top-level files. Subfolders are not copied.
                        if (Directory.CreateDirectory(newDirectory).Exists)
                        {
                            foreach (var fileInfo in sourceDirectory.GetFiles())
                            {
                                fileInfo.CopyTo(System.IO.Path.Combine(newDirectory, fileInfo.Name), true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
        }

        /// <summary>
        /// Copy the setting of a setting source within the settings storage.
        /// </summary>
        /// <param name="sourceRootSettingId">The source root setting identifier.</param>
        /// <param name="sourceSettingId">The source setting identifier.</param>
        /// <param name="targetRootSettingId">The target root setting identifier.</param>
        /// <param name="targetSettingId">The target setting identifier.</param>
        public void CopySettingSourceToStorage(Guid sourceRootSettingId, Guid sourceSettingId, Guid targetRootSettingId, Guid targetSettingId)
        {
            try
            {
                var originalDirectory = System.IO.Path.Combine(_settingsPathRoot, sourceRootSettingId.ToString());
                string pathView = System.IO.Path.Combine(originalDirectory, sourceSettingId.ToString()) + ".vps";
                var newDirectory = System.IO.Path.Combine(_settingsPathRoot, targetRootSettingId.ToString());
                string pathNewView = System.IO.Path.Combine(newDirectory, targetSettingId.ToString()) + ".vps";
                // Both project folders and the source file must already exist; the target folder
                // is not created here. An existing target file is overwritten.
                if (_fileManager.ExistsDirectory(originalDirectory) && _fileManager.ExistsDirectory(newDirectory) && File.Exists(pathView))
                {
                    File.Copy(pathView, pathNewView, true);
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
        }

        /// <summary>
        /// Method to remove the setting or view property content from the storage.
        /// </summary>
        /// <param name="projectId">Identifier of the project.</param>
        /// <param name="settingsOwnerId">The setting owner unique identifier.</param>
        /// <param name="containerId">The setting container unique identifier.</param>
        public void RemoveSettingFromStorage(Guid? projectId, Guid? settingsOwnerId, Guid? containerId)
        {
            try
            {
                // Nothing happens unless both the project id and the owner id are given.
                if(settingsOwnerId.HasValue && projectId.HasValue)
                {
                    if (containerId.HasValue)
                    {
                        if (_projectViewSettings.ContainsKey(settingsOwnerId.Value))
                        {
                            var viewSetting = _projectViewSettings[settingsOwnerId.Value];
                            
                            // With a container id, only the container node is removed from the
                            // cached settings. The file on disk changes only at the next write.
                            var setting = viewSetting.Get<VPViewContainerSettings>(containerId.Value);
                            if (setting != null)
                            {
                                viewSetting.Settings.Remove(setting);
                            }
                        } 
                    }
                    else
                    {
                        if (_projectViewSettings.ContainsKey(settingsOwnerId.Value))
                        {
                            _projectViewSettings.Remove(settingsOwnerId.Value);
                        }

                        // Without a container id, the cache entry is dropped and
                        // <root>/<projectId>/<settingsOwnerId>.vps is deleted.
                        var directory = System.IO.Path.Combine(System.IO.Path.Combine(_settingsPathRoot, projectId.Value.ToString()), settingsOwnerId.ToString()) + ".vps";
                        if(File.Exists(directory))
                        {
                            File.Delete(directory);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
        }

        /// <summary>
        /// Method to remove added views.
        /// </summary>
        public void RemoveAddedSettingSourceFromStorage()
        {
            try
            {
                // RemoveSettingFromStorage logs its own exceptions, so one failing source does not
                // stop the loop.
                foreach (var settingSource in _addedSettingSources)
                {
                    RemoveSettingFromStorage(settingSource.RootSettingId, settingSource.SettingId, null);
                }
            }
            catch(Exception ex)
            {
                VPLoggingFunctions.Error(this, ex);
            }
            finally
            {
                // The list is emptied even after a failure, so the removal is not repeated.
                ClearAddedSettingSources();
            }
        }

        /// <summary>
        /// Registers the additional views.
        /// </summary>
        /// <param name="source">The setting source.</param>
        public void RegisterAddedSettingSource(IVPSettingSource source)
        {
            _addedSettingSources.Add(source);
        }

        /// <summary>
        /// Method to clear added views.
        /// </summary>
        public void ClearAddedSettingSources()
        {
            _addedSettingSources?.Clear();
        }

        /// <summary>
        /// Clears all settings.
        /// </summary>
        public void ClearSettings()
        {
            try
            {
                // Added sources are deleted from disk first. The finally block then empties the
                // cache and the source list even if that deletion throws.
                RemoveAddedSettingSourceFromStorage();
            }
            finally
            {
                _projectViewSettings.Clear();
                ClearAddedSettingSources();
            }
        }

        /// <summary>
        /// Method to dispose this object completely.
        /// </summary>
        /// <param name="disposing"><c>true</c> if method was called by <see cref="Dispose()"/>. Otherwise <c>false</c> will be set without caring.</param>
        protected virtual void OnDispose(bool disposing)
        {
            // Runs once. The flag is set in the finally block, so a second Dispose does nothing
            // even if ClearSettings threw.
            if (!_disposedValue)
            {
                try
                {
                    if (disposing)
                    {
                        // Disposing deletes the storage files of every registered added source,
                        // not just in-memory state.
                        ClearSettings();
                        _fileManager = null;
                    }
                }
                finally
                {
                    _disposedValue = true;
                }
            }
        }

        /// <summary>
        /// Releases all used resources.
        /// </summary>
        /// <remarks>Required implementation of the IDisposable interface.</remarks>
        public void Dispose()
        {
            // IMPORTANT: Don't change this line.
            OnDispose(true);
        }

        #endregion
    }
}
