using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.UserManagement;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPTypes.Extension;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
/// <summary>
    /// Stores information for a one open solution on the current host.
    /// </summary>
    public class VPProjectListEntry : VPObject, IEquatable<VPProjectListEntry>
    {
        #region IVPDataOwner

/// <summary>
        /// Returns the data object hosted by this object.
        /// </summary>
        public IVPItemDataObject DataObject { get; set; }

        #endregion IVPDataOwner

        /// <summary>
        /// For backward compatibility
        /// </summary>
        private bool _markAsDelete;

        private string _context;

        /// <summary>
        /// Returns or sets the name of the user which change
        /// this item to the configuration.
        /// </summary>
        public string AuthorName { get; set; }

        /// <summary>
        /// Cached user for AuthorFullName, filled on first successful lookup.
        /// </summary>
        private IVPUser _user;

        public string AuthorFullName
        {
            get
            {
                // A failed lookup leaves the cache null, so it is retried on every read. Once
                // filled, later changes to AuthorName do not refresh it.
                if(_user == null)
                {
                    _user = VPBindingManager.Instance.UserManagement.GetUser(AuthorName);
                }

                if(_user == null)
                {
                    return string.Empty;
                }

                return _user.FullName;
            }
        }

        /// <summary>
        /// Gets or sets the description for this item.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the path on disc where the solution is store.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the name of this item.
        /// For a solution item this is the name
        /// of the solution.
        /// </summary>
        public string Name { get; set; }

        private string _host;

        /// <summary>
        /// Gets or sets the name of the host where this solution is located.
        /// </summary>
        public string Host
        {
            get => _host;
            set
            {
                // A value starting with ".\" is stored as "local", so ".\abc" reads back as
                // "local". Null, empty and other values are stored as given.
                if(!string.IsNullOrEmpty(value) && value.StartsWith(".\\"))
                {
                    _host = "local";
                }
                else
                {
                    _host = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the id of the solution.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the creation time of this solution.
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Gets or sets the time of last change.
        /// </summary>
        public DateTime AccessTime { get; set; }

        /// <summary>
        /// Gets or sets the path where the solution settings are located.
        /// </summary>
        public FileInfo SolutionSettings { get; set; }

        /// <summary>
        /// Gets or sets connector id form history connection.
        /// </summary>
        public Guid ConnectorId { get; set; }

        /// <summary>
        /// Gets or sets XConnectInfo form history connection.
        /// </summary>
        public XNode XConnectInfo { get; set; }

        /// <summary>
        /// For backward compatibility
        /// </summary>
        public bool MarkAsDelete
        {
            get => _markAsDelete; set
            {
                _markAsDelete = value;
                this.RaisePropertyChanged(p => p.MarkAsDelete);
            }
        }

        public string Context
        {
            get => _context; set
            {
                _context = value;
                this.RaisePropertyChanged(p => p.Context);
            }
        }

        /// <summary>
        /// Returns the source node where the project entry
        /// was taken from.
        /// </summary>
        public XmlNode XmlSourceNode { get; set; }

        /// <summary>
        /// Converts the description of this item to a readable text.
        /// </summary>
        /// <returns>Returns the description of this item as a readable text.</returns>
        public override string ToString()
        {
            // May return null when Name is unset.
            return Name;
        }

        /// <summary>
        /// Only item Ids will be compared.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }

            // Any object that is not a VPProjectListEntry is never equal.
            var itemToCompare = obj as VPProjectListEntry;
            // The cast selects the overloaded operator, which uses ReferenceEquals, so this does
            // not recurse.
            if(itemToCompare == (VPProjectListEntry)null)
            {
                return false;
            }

            return Equals(itemToCompare);
        }

        /// <summary>
        /// Matches Equals, which compares only Id. Because Id is settable, changing it while the
        /// entry is a dictionary key or in a hash set makes it unfindable.
        /// </summary>
        public override int GetHashCode()
        {
            //The Id will be unique so get the hash code for it.
            return Id.GetHashCode();
        }

        /// <summary>
        /// Two entries with the same Id are equal even if Path, Host or Name differ.
        /// </summary>
        public bool Equals(VPProjectListEntry other)
        {
            //Check if the other item has the same id as this
            return other != (VPProjectListEntry)null ? Id.Equals(other.Id) : false;
        }

        public static bool operator ==(VPProjectListEntry a, VPProjectListEntry b)
        {
            // ReferenceEquals is used so the checks do not call this operator again. Two null
            // references are equal.
            if(ReferenceEquals(a, b))
            {
                return true;
            }

            if(ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            // Same rule as Equals: only Id counts.
            return a.Id.Equals(b.Id);
        }

        public static bool operator !=(VPProjectListEntry a, VPProjectListEntry b)
        {
            return !(a == b);
        }
    }
}
