/*
 * Holds the server, database and optional SQL login for one data binding, and builds an SQL Server
 * connection string from them. The constructors either take the database name directly or map an
 * EVPDatabase value to a fixed database name. Connection then chooses SQL login, Windows
 * integrated login or a fixed local default, depending on which fields are filled. IsValid reports
 * whether both server and database are set, but Connection does not consult it.
 */
namespace Pelnolia.VPSystem.VPManagement
{
    public class VPBindingConnectionSettings
    {
        /// <summary>
        /// In the mapping constructors, Project, User and Lock all resolve to the same project
        /// database; only Catalog and Version get a database of their own.
        /// </summary>
        public enum EVPDatabase { Catalog, Project, User, Lock, Version };
        private string _dataSource;
        private string _dataBase;
        /// <summary>
        /// Fallback used by Connection only when no user is given and DataSource is empty. Unlike
        /// the other two connection strings, it does not enable MultipleActiveResultSets.
        /// </summary>
        private readonly string _defaultCon = string.Format("Data Source={0};Initial Catalog={1};Integrated Security=True", 
                                                            @".\SQLEXPRESS", 
                                                            "dbPelnoliaProject");
        public string User { get; set; }
        public string Password { get; set; }

        public VPBindingConnectionSettings()
        {
            // Uses empty strings rather than null so the Length checks in Connection and IsValid
            // work on a default instance. Such an instance yields the fixed default connection and
            // IsValid false.
            _dataSource = "";
            _dataBase = "";
            User = "";
            Password = "";
        }
        public VPBindingConnectionSettings(string dataSource, string dataBase)
        {
            _dataSource = dataSource;
            _dataBase = dataBase;
            User = "";
            Password = "";
        }
        public VPBindingConnectionSettings(string dataSource, string dataBase, string user, string pwd)
        {
            _dataSource = dataSource;
            _dataBase = dataBase;
            User = user;
            Password = pwd;
        }
        public VPBindingConnectionSettings(string dataSource, EVPDatabase dataBase)
        {
            _dataSource = dataSource;
            User = "";
            Password = "";
            // A value outside the five members falls through to default and leaves _dataBase
            // unassigned.
            switch (dataBase)
            {
                case EVPDatabase.Catalog:
                    _dataBase = "dbPelnoliaCatalog";
                    break;
                case EVPDatabase.Project:
                    _dataBase = "dbPelnoliaProject";
                    break;
                case EVPDatabase.User:
                    _dataBase = "dbPelnoliaProject";
                    break;
                case EVPDatabase.Lock:
                    _dataBase = "dbPelnoliaProject";
                    break;
                case EVPDatabase.Version:
                    _dataBase = "dbPelnoliaVersion";
                    break;
                default:
                    break;
            }
        }
        public VPBindingConnectionSettings(string dataSource, EVPDatabase dataBase, string user, string pwd)
        {
            _dataSource = dataSource;
            User = user;
            Password = pwd;
            // Same mapping as the constructor above; both must be changed together when a database
            // is added.
            switch (dataBase)
            {
                case EVPDatabase.Catalog:
                    _dataBase = "dbPelnoliaCatalog";
                    break;
                case EVPDatabase.Project:
                    _dataBase = "dbPelnoliaProject";
                    break;
                case EVPDatabase.User:
                    _dataBase = "dbPelnoliaProject";
                    break;
                case EVPDatabase.Lock:
                    _dataBase = "dbPelnoliaProject";
                    break;
                case EVPDatabase.Version:
                    _dataBase = "dbPelnoliaVersion";
                    break;
                default:
                    break;
            }
        }

        public string DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }
        public string Database
        {
            get { return _dataBase; }
            set { _dataBase = value; }
        }
        public string Connection
        {
            get
            {
                // Branch order: a non-empty DataSource selects Windows integrated security only
                // when User is empty. With both empty, the fixed local default is returned and
                // Database is ignored.
                string s;
                // A non-empty User takes precedence, so SQL login is used even if DataSource is
                // empty. Password is inserted into the string exactly as given.
                if (this.User.Length > 0)
                    s = string.Format("Data Source={0};Initial Catalog={1}; Persist Security Info=True;MultipleActiveResultSets=True;User ID={2};Password={3}", this.DataSource, this.Database, this.User, this.Password);
                else if (this._dataSource.Length > 0)
                    s = string.Format("Data Source={0};Initial Catalog={1};Integrated Security=True;MultipleActiveResultSets=True", this.DataSource, this.Database);
                else
                    s = _defaultCon;

                return s;
            }
        }
        public bool IsValid
        {
            // For example, a default instance gives false, while ("server", EVPDatabase.Catalog)
            // gives true.
            get { return (_dataSource.Length > 0 && _dataBase.Length > 0) ? true : false; }
        }
    }
}
