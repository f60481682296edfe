using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.EtherCAT.Addon
{
    /// <summary>
    ///     The class for dealing with the simatic file system
    /// </summary>
    internal class VPSimaticFilesystem : IDisposable
    {
        #region Fields

        private readonly VPConverter _conv = new VPConverter();
        private FileStream _fs;
        private string _pathTemp = "";

        #endregion

        #region Constructor and Destructor

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _fs?.Dispose();
            }

            _disposed = true;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Read the Linkhrs file
        /// </summary>
        /// <param name="path">Simatic Manger current FileSystem of the plc project path</param>
        /// <param name="offset">The position in the file where reading starts</param>
        /// <returns>The SDB Folder Name</returns>
        public string ReadLinkhrs(string path, int offset)
        {
            try
            {
                // The link file is copied first and the copy is read, so the original is never
                // held open; the copy sits beside it with a "1" before the extension.
                _pathTemp = path + @"hrs\Linkhrs1.lnk";
                path = path + @"hrs\Linkhrs.lnk";
                File.Copy(path, _pathTemp);

                _fs = File.Open(_pathTemp, FileMode.Open, FileAccess.Read);
                var reader = new BinaryReader(_fs);

                // Bytes before the offset are skipped, so a marker found there does not count. The
                // read length is the whole file length, and ReadBytes returns only what is left
                // after the seek.
                reader.BaseStream.Seek((long) offset, SeekOrigin.Begin);
                var b = reader.ReadBytes(int.Parse(reader.BaseStream.Length.ToString(CultureInfo.InvariantCulture)));
                reader.Close();
                File.Delete(_pathTemp);

                // Looks for the byte marker 1, 96, 17 in what was read; the folder name is built
                // from four bytes found after it.
                return BitData(b, 1, 96, 17);
            }
            catch (Exception)
            {
                // Any failure, a missing link file or a copy left from an earlier run that makes
                // File.Copy throw, ends in an empty folder name and a removed temporary copy.
                Dispose();

                if (File.Exists(_pathTemp))
                {
                    File.Delete(_pathTemp);
                }

                return "";
            }
        }

        /// <summary>
        ///     Read the FieldbusSystem Folder
        /// </summary>
        /// <param name="path">Simatic Manger current FileSystem of the plc project path</param>
        /// <param name="linkshrsFolderName">Linkhrs Folder name</param>
        /// <returns>The Folder name of the Project Engineering version</returns>
        public string ReadLinks(string path, string linkshrsFolderName)
        {
            try
            {
                // Same copy-then-read pattern as ReadLinkhrs, inside the folder named by the link
                // result, and always reading from the start of the file.
                _pathTemp = path + @"ombstx\offline\" + linkshrsFolderName + @"\Links1.lnk";
                path = path + @"ombstx\offline\" + linkshrsFolderName + @"\Links.lnk";
                File.Copy(path, _pathTemp);

                _fs = File.Open(_pathTemp, FileMode.Open, FileAccess.Read);
                var reader = new BinaryReader(_fs);

                var b = reader.ReadBytes(int.Parse(reader.BaseStream.Length.ToString(CultureInfo.InvariantCulture)));
                reader.Close();
                File.Delete(_pathTemp);

                // The marker here is 11, 97, 17.
                return BitData(b, 11, 97, 17);
            }
            catch (Exception)
            {
                Dispose();

                if (File.Exists(_pathTemp))
                {
                    File.Delete(_pathTemp);
                    return "";
                }

                return "";
            }
        }

        /// <summary>
        ///     Create SDB File into the file system
        /// </summary>
        /// <param name="path">Simatic Manger current FileSystem of the plc project path</param>
        /// <param name="sdbFolderName">SDB Folder name</param>
        /// <param name="data">The SDB data</param>
        /// <param name="sdbID">The SDB ID</param>
        public void InsertSDBFile(string path, string sdbFolderName, IVPS7SystemDataBlock data, int sdbID)
        {
            try
            {
                // The file name is the converter's folder-style name for the single id plus ".PG";
                // DeleteSDBFile builds the same name, so the two must stay in step.
                var sdbName = _conv.DecToFoldername(new[] {sdbID}) + ".PG";
                path = path + @"sdb\" + sdbFolderName + @"\" + sdbName;

                // FileMode.Create replaces a block file that already exists with this id.
                _fs = new FileStream(path, FileMode.Create);

                _fs.Write(data.PgFormat.PgStream, 0, data.PgFormat.PgStream.Length);
                _fs.Close();
            }
            catch (Exception)
            {
                // The stream is released and the failure is passed on to the caller.
                Dispose();
                throw;
            }
        }

        /// <summary>
        ///     Delete SDB File from the file system
        /// </summary>
        /// <param name="path">Simatic Manger current FileSystem of the plc project path</param>
        /// <param name="sdbFolderName">SDB Folder name</param>
        /// <param name="sdbID">The SDB ID</param>
        public void DeleteSDBFile(string path, string sdbFolderName, int sdbID)
        {
            var sdbName = _conv.DecToFoldername(new[] {sdbID}) + ".PG";
            path = path + @"sdb\" + sdbFolderName + @"\" + sdbName;

            // Deleting a block that is not there is not an error.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        ///     save into a file the sdbInformation
        /// </summary>
        /// <param name="etherCATProjectPath">The EtherCAT Project Path</param>
        /// <param name="sdbIDs">The SDB information List</param>
        /// <param name="idFile">The ID File</param>
        /// <param name="sdbFolderName">SDB Folder name</param>
        public void SaveSDBInformation(string etherCATProjectPath, IEnumerable<string> sdbIDs, string idFile,
            string sdbFolderName)
        {
            if (!Directory.Exists(etherCATProjectPath))
            {
                Directory.CreateDirectory(etherCATProjectPath);
            }

            // XmlTextWriter with a null encoding writes UTF-8 and overwrites any existing idFile.
            var xmlFile = new XmlTextWriter(idFile, null)
            {
                Formatting = Formatting.Indented
            };

            xmlFile.WriteStartDocument(false);
            xmlFile.WriteStartElement("SDB_INFORMATION");

            foreach (var id in sdbIDs)
            {
                xmlFile.WriteElementString("ID", id);
            }
            // The folder name comes after every ID element; GetSDBInformation looks both up by
            // element name, so the order of the list is kept.
            xmlFile.WriteElementString("SDBFOLDERNAME", sdbFolderName);
            xmlFile.WriteEndElement();
            xmlFile.Flush();
            xmlFile.Close();
        }

        /// <summary>
        ///     Get the SDB information from a file
        /// </summary>
        /// <param name="idFile">The ID File</param>
        /// <returns>The List of the SDB information</returns>
        public List<object> GetSDBInformation(string idFile)
        {
            var information = new List<object>();
            var sdbIDs = new List<int>();
            var doc = new XmlDocument();
            // A missing or malformed file throws here and the file is then left in place; a
            // non-numeric ID throws at int.Parse below in the same way.
            doc.Load(idFile);

            var root = doc.DocumentElement;

            if (root != null)
            {
                var idList = root.SelectNodes("ID");

                if (idList != null)
                {
                    foreach (XmlNode node in idList)
                    {
                        var id = int.Parse(node.InnerText);
                        sdbIDs.Add(id);
                    }
                }

                var sdbFolderNode = root.SelectSingleNode("SDBFOLDERNAME");

                // The result holds two entries, the List<int> of ids and then the folder name,
                // only when SDBFOLDERNAME exists; otherwise it is empty even if IDs were read.
                if (sdbFolderNode != null)
                {
                    var sdbFolderName = sdbFolderNode.InnerText;

                    information.Add(sdbIDs);
                    information.Add(sdbFolderName);
                }
            }

            // The information file is used only once: it is removed after a successful read.
            File.Delete(idFile);
            return information;
        }

        /// <summary>
        /// Scans for the three-byte marker para1, para2, para3 and takes bytes 7 down to 4 after
        /// its start in reverse order, so data[0] is the byte at offset 7. For a marker at index
        /// 10, data is b[17], b[16], b[15], b[14].
        /// </summary>
        private string BitData(byte[] b, int para1, int para2, int para3)
        {
            var data = new[] {0, 0, 0, 0};

            for (var i = 0; i < b.Length; i++)
            {
                var j = i;

                // A marker in the last two bytes reads past the end and throws, as does one with
                // fewer than eight bytes from its start; the callers' catch turns that into an
                // empty name.
                if (b[j] != para1 || b[j + 1] != para2 || b[j + 2] != para3)
                {
                    continue;
                }

                j = j + 7;

                for (var k = 0; k <= 3; k++)
                {
                    data[k] = b[j];
                    j = j - 1;
                }

                // Only the first match is used; with no match data stays all zeros.
                break;
            }

            return _conv.DecToFoldername(data);
        }

        #endregion

        #region Destructors

        // Flag: Has Dispose already been called?
        private bool _disposed;

        /// <summary>
        ///     Releases the unmanaged resources and disposes of the managed resources used.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
