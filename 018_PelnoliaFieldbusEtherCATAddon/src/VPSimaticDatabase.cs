/*
 * Reads and edits the dBASE tables of a project folder through OLE DB with the Jet 4.0 provider;
 * each directory acts as a database and each .DBF file as a table. GetOffset and GetDeviceNumber
 * follow chains of lookups through the hardware tables. InsertSDB, GetSDBDatabaseIDbyType,
 * DeleteSDBs and CheckPendingPelnoliaSdBs work on the list table of one block folder, whose name
 * goes through CheckedTableName first. Each query method opens a connection to its directory, runs
 * parameterised commands and disposes the connection in its finally block; it catches every
 * exception and returns a default result instead. The connection, command, reader and SQL text sit
 * in fields that all methods share, so one instance runs one query chain at a time.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.EtherCAT.Addon
{
    //*********************************************************************
    /// <summary>
    /// Klasse VPSimaticDatabase
    /// </summary>
    //*********************************************************************
    internal sealed class VPSimaticDatabase : IDisposable
    {
        /// <summary>
        /// OpenConnection replaces this on each call, but the field keeps its old value when the
        /// target directory does not exist.
        /// </summary>
        private OleDbConnection _connection;
        private OleDbCommand _command;
        private OleDbDataReader _dr;
        private string _strSql;
        private readonly VPConverter _conv = new VPConverter();
        private bool _disposed;

        /// <summary>
        /// Disposes the connection and the last command only when called with true. After the first
        /// call, later calls do nothing more.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_connection != null)
                    {
                        _connection.Dispose();
                    }
                    if (_command != null)
                    {
                        _command.Dispose();
                    }
                }
            }
            _disposed = true;
        }

        public void Dispose()
        {
            // No finalizer exists, so Dispose(bool) runs only through this call.
            Dispose(true);
        }

        //*********************************************************************
        /// <summary>
        /// Checks that a table name holds only letters, digits, underscores and dots.
        /// </summary>
        /// <param name="tableName">The table name.</param>
        //*********************************************************************
        private static string CheckedTableName(string tableName)
        {
            // Table names are joined into the SQL text because OLE DB cannot bind an identifier as
            // a parameter. This check keeps quotes, spaces and semicolons out of the statement:
            // "00000001.DBF" passes and "a b" throws. char.IsLetterOrDigit also accepts non-ASCII
            // letters.
            if (string.IsNullOrEmpty(tableName) || !tableName.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.'))
            {
                // Callers catch this along with every other exception, so a bad name turns into
                // their default result.
                throw new ArgumentException("Invalid table name.", "tableName");
            }
            return tableName;
        }

        //*********************************************************************
        /// <summary>
        /// Open the database.
        /// </summary>
        /// <param name="path">The path.</param>
        //*********************************************************************
        private void OpenConnection(string path)
        {
            // A null or missing directory opens nothing. The next command then runs against null
            // or the previous connection, which is no longer open; GetOffset tests for null, and
            // the other methods fail at execution and return their defaults.
            if (path != null && Directory.Exists(path))
            {
                // The directory is the data source, and the dBASE IV extended property makes each
                // .DBF file in it a table.
                _connection = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Extended Properties=dBASE IV");

                _connection.Open();
            }
        }

        //*********************************************************************
        /// <summary>
        /// Close the database.
        /// </summary>
        //*********************************************************************
        private void CloseConnection()
        {
            if (_connection != null)
            {
                // This only closes the connection; each query method disposes it afterwards in its
                // finally block.
                _connection.Close();
            }
        }

        //*********************************************************************
        /// <summary>
        /// Gets the PG stack offset.
        /// </summary>
        /// <param name="path">The path des Projektes</param>
        /// <param name="plcID">The plc ID der SPS.</param>
        //*********************************************************************
        public int GetOffset(string path, string plcID)
        {
            // path is joined without a separator, so it must end with one.
            var pathHwCn = path + @"hOmSave7\S7HK31AX";
            var pathS7Resofft = path + @"hrs";
            var plcId = 0;
            var pgStackOffset = 0;

            try
            {
                OpenConnection(pathHwCn);
                // OLE DB binds parameters by position, not by name, so the AddWithValue calls must
                // follow the order of the placeholders in the text.
                _strSql = "SELECT IDA FROM HATTRIB1.DBF WHERE STRINGVAL = @plcID";
                _command = new OleDbCommand(_strSql, _connection);

                // With no connection in this instance, all three queries are skipped and 0 is
                // returned.
                if (_command.Connection != null)
                {
                    _command.Parameters.AddWithValue("@plcID", plcID);

                    _dr = _command.ExecuteReader();
                    // If several rows match, the last one wins. If none match, plcId stays 0 and
                    // the next query looks up ID 0.
                    while (_dr != null && _dr.Read())
                    {
                        plcId = Int32.Parse(_dr["IDA"].ToString());
                    }

                    // The IDA found in the first lookup selects rows of the relation table. The
                    // TOBJID found there, under the object type filter, is then used as the ID in
                    // S7RESOFF.
                    _strSql = "SELECT TOBJID FROM HRELATI1.DBF WHERE SOBJID = @id AND TOBJTYP = @TOBJTYP";
                    _command = new OleDbCommand(_strSql, _connection);
                    _command.Parameters.AddWithValue("@id", plcId);
                    _command.Parameters.AddWithValue("@TOBJTYP", "1327361");

                    _dr = _command.ExecuteReader();
                    while (_dr != null && _dr.Read())
                    {
                        plcId = Int32.Parse(_dr["TOBJID"].ToString());
                    }

                    // The offset lookup runs against a second directory, hrs, through a connection
                    // of its own.
                    OpenConnection(pathS7Resofft);
                    _strSql = "SELECT RSRVD4_L FROM S7RESOFF.DBF WHERE ID = @id";
                    _command = new OleDbCommand(_strSql, _connection);
                    _command.Parameters.AddWithValue("@id", plcId);

                    _dr = _command.ExecuteReader();
                    while (_dr != null && _dr.Read())
                    {
                        // A null or non-numeric field fails Int32.Parse and ends in the catch.
                        pgStackOffset = Int32.Parse(_dr["RSRVD4_L"].ToString());
                    }
                }
                return pgStackOffset;
            }
            catch (Exception)
            {
                CloseConnection();
                // Returns whatever offset was reached, which is 0 unless the last query had
                // already produced a value.
                return pgStackOffset;
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Dispose();
                }
            }
        }

        //*********************************************************************
        /// <summary>
        /// Gets the device number.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="deviceID">The device ID.</param>
        //*********************************************************************
        public string GetDeviceNumber(string path, string deviceID)
        {
            // Unlike the other methods, this one inserts a backslash before the subfolder.
            var pathHwDevn = path + @"\hOmSave7\s7hdevnx\";
            var number = "";
            var deviceIdInt = 0;

            try
            {
                OpenConnection(pathHwDevn);
                var strSql = "SELECT IDA FROM HATTRIB1.DBF WHERE STRINGVAL = @deviceID";

                 _command = new OleDbCommand(strSql, _connection);
                _command.Parameters.AddWithValue("@deviceID", deviceID);

                _dr = _command.ExecuteReader();
                while (_dr != null && _dr.Read())
                {
                    // If several rows match, the last one wins. If none match, the memo query uses
                    // ID 0.
                    deviceIdInt = Int32.Parse(_dr["IDA"].ToString());
                }

                strSql = "SELECT MEMOARRAYM FROM HATTRME1.DBF WHERE IDM = @id AND ATTRIIDM = @ATTRIIDM";

                 _command = new OleDbCommand(strSql, _connection);
                _command.Parameters.AddWithValue("@id", deviceIdInt);
                _command.Parameters.AddWithValue("@ATTRIIDM", "111417");

                _dr = _command.ExecuteReader();
                while (_dr != null && _dr.Read())
                {
                    number = _dr["MEMOARRAYM"].ToString();
                }

                CloseConnection();

                // Only the first character of the memo text is returned, so "3xyz" gives "3". An
                // empty or missing memo gives "".
                return !string.IsNullOrEmpty(number) ? number.ElementAt(0).ToString(CultureInfo.InvariantCulture) : number;
            }
            catch (Exception)
            {
                CloseConnection();
                return number;
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Dispose();
                }
            }
        }

        //*********************************************************************
        /// <summary>
        /// Insert the given sdb in database.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="sdbFolderName">Name of the SDB folder.</param>
        /// <param name="sdb">The SDB.</param>
        //*********************************************************************
        public int InsertSDB(string path, string sdbFolderName, IVPS7SystemDataBlock sdb)
        {
            // The list table lives in the list subfolder of the block folder and is named after
            // the folder, so folder "A" uses A.DBF in "…\sdb\A\list\".
            var pathSdbList = path + @"sdb\" + sdbFolderName + @"\list\";

            sdbFolderName = sdbFolderName + @".DBF";
            var id = 0;

            try
            {
                OpenConnection(pathSdbList);

                _strSql = "SELECT ID FROM " + CheckedTableName(sdbFolderName) + " ORDER BY ID ASC";

                _command = new OleDbCommand(_strSql, _connection);
                _dr = _command.ExecuteReader();

                while (_dr != null && _dr.Read())
                {
                    id = int.Parse(_dr[0].ToString());
                }

                // IDs come back in ascending order, so the last one read is the largest and the
                // new ID is one more. IDs 1, 2 and 5 give 6, and an empty table gives 1.
                id = id + 1;

                // No column list is given, so the ten values fill the table's columns in their
                // stored order, bound by position.
                _strSql = "INSERT INTO  " + CheckedTableName(sdbFolderName) + " VALUES (@ID,@SDBNAME,@NUMBER,@TYPE,@SIZE,@PRODUCER,@ATTRIBUTE,@VERSION,@TS1,@TS2)";
                _command = new OleDbCommand(_strSql, _connection);
                _command.Parameters.AddWithValue("@ID", id);
                _command.Parameters.AddWithValue("@SDBNAME", "");
                _command.Parameters.AddWithValue("@NUMBER", sdb.Identifier);
                _command.Parameters.AddWithValue("@TYPE", sdb.TypeIdentifier);
                _command.Parameters.AddWithValue("@SIZE", sdb.PgFormat.PgStream.Length);
                _command.Parameters.AddWithValue("@PRODUCER", sdb.PgFormat.Producer);
                _command.Parameters.AddWithValue("@ATTRIBUTE", 0);
                _command.Parameters.AddWithValue("@VERSION", sdb.Version);
                _command.Parameters.AddWithValue("@TS1", sdb.PgFormat.TimeStamp01);
                _command.Parameters.AddWithValue("@TS2", sdb.PgFormat.TimeStamp02);

                _command.ExecuteNonQuery();

                CloseConnection();
                // Returns the ID given to the new row.
                return id;
            }
            catch (Exception)
            {
                CloseConnection();
                // On failure 0 is returned, which is never a valid ID.
                return 0;
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Dispose();
                }
            }
        }

        //*********************************************************************
        /// <summary>
        /// Gets the SDB databases ID.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="sdbFolderName">Name of the SDB folder.</param>
        /// <param name="sdbType">Type of the SDB.</param>
        //*********************************************************************
        public IEnumerable<int> GetSDBDatabaseIDbyType(string path, string sdbFolderName, int sdbType)
        {
            var pathSdbList = path + @"sdb\" + sdbFolderName + @"\list\";
            sdbFolderName = sdbFolderName + @".DBF";
            var sdbIds = new List<int>();

            try
            {
                OpenConnection(pathSdbList);

                // SELECT * is used, but only the ID column is read.
                var strSql = "SELECT * FROM " + CheckedTableName(sdbFolderName) + " WHERE TYPE = @TYPE";
                _command = new OleDbCommand(strSql, _connection);
                _command.Parameters.AddWithValue("@TYPE", sdbType);

                _dr = _command.ExecuteReader();

                // Each matching row adds its ID. GetDeviceData passes type 2003 and turns each ID
                // into a .PG file name.
                while (_dr != null && _dr.Read())
                {
                    sdbIds.Add(Int32.Parse(_dr["ID"].ToString()));
                }

                CloseConnection();
                return sdbIds;
            }
            catch (Exception)
            {
                CloseConnection();
                // IDs gathered before a failure are still returned, so the list can be partial.
                return sdbIds;
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Dispose();
                }
            }
        }

        //*********************************************************************
        /// <summary>
        /// Delete vom given SDB in database.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="sdbFolderName">Name of the SDB folder.</param>
        /// <param name="sdbID">The SDB ID.</param>
        //*********************************************************************
        public bool DeleteSDBs(string path, string sdbFolderName, int sdbID)
        {
            var pathSdbList = path + @"sdb\" + sdbFolderName + @"\list\";

            try
            {
                OpenConnection(pathSdbList);

                // Deleting works in two steps: the chosen row's ID is set to 0, then every row
                // with ID 0 is removed, so rows that already had ID 0 go as well. Here the table
                // name is the folder name as passed, without the .DBF suffix that InsertSDB adds.
                _strSql = "Update " + CheckedTableName(sdbFolderName) + " SET ID = @IDZero WHERE ID = @ID";

                _command = new OleDbCommand(_strSql, _connection);
                _command.Parameters.AddWithValue("@IDZero", 0);
                _command.Parameters.AddWithValue("@ID", sdbID);

                _dr = _command.ExecuteReader();


                _strSql = "DELETE FROM " + CheckedTableName(sdbFolderName) + " WHERE ID = @ID";

                _command = new OleDbCommand(_strSql, _connection);
                _command.Parameters.AddWithValue("@ID", 0);

                // True when at least one row was deleted.
                var returnValue = _command.ExecuteNonQuery() > 0;

                CloseConnection();
                return returnValue;
            }
            catch (Exception)
            {
                CloseConnection();
                // Any failure reports false, even when the update step has already changed an ID.
                return false;
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Dispose();
                }
            }
        }

        //*********************************************************************
        /// <summary>
        /// Check if there are Pelnolia SDBs in the given folder.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="sdbFolderName">Name of the SDB folder.</param>
        //*********************************************************************
        public bool CheckPendingPelnoliaSdBs(string path, string sdbFolderName)
        {
            var pathSdbList = path + @"sdb\" + sdbFolderName + @"\list\";
            var returnValue = false;

            try
            {
                OpenConnection(pathSdbList);

                // Matches rows whose producer equals VPSdbPgFormat.DefaultProducer. As in
                // DeleteSDBs, the folder name serves as the table name.
                _strSql = "SELECT * FROM " + CheckedTableName(sdbFolderName) + " WHERE PRODUCER = @PELNOLIA";

                _command = new OleDbCommand(_strSql, _connection);
                _command.Parameters.AddWithValue("@PELNOLIA", VPSdbPgFormat.DefaultProducer);

                _dr = _command.ExecuteReader();

                if (_dr != null)
                {
                    // HasRows is enough, so no row is read.
                    returnValue = _dr.HasRows;
                }

                CloseConnection();
                return returnValue;
            }
            catch (Exception)
            {
                CloseConnection();
                // A missing folder or table counts as no pending blocks.
                return false;
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Dispose();
                }
            }
        }
    }
}
