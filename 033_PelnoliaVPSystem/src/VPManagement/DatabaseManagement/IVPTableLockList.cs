using System;
namespace Pelnolia.VPSystem.VPManagement.DatabaseManagement
{
    /// <summary>
    /// Interface for locklist entry database table.
    /// </summary>
    public interface IVPTableLockList : IVPCreatableMappingObject, IVPWriteableObject, IVPReadableObject
    {
        #region table data
        /// <summary>
        /// Lock list row that records who locks which object: computer, session, user, and the
        /// object's Guid, class, type and base type.
        /// </summary>
        string Computer
        {
            get;
            set;
        }

        int Id
        {
            get;
            set;
        }

        /// <summary>
        /// Lock mode stored as a short.
        /// </summary>
        short LockMode
        {
            get;
            set;
        }

        /// <summary>
        /// Lock time stored as an int, not a DateTime.
        /// </summary>
        int LockTime
        {
            get;
            set;
        }

        string ObjBaseType
        {
            get;
            set;
        }

        string ObjClass
        {
            get;
            set;
        }

        Guid ObjGuid
        {
            get;
            set;
        }

        string ObjType
        {
            get;
            set;
        }

        string Session
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the last modified.
        /// </summary>
        /// <value>
        /// The last modified.
        /// </value>
        long LastModified
        {
            get;
            set;
        }

        string User
        {
            get;
            set;
        }

        /// <summary>
        /// Integer link to the user row. User holds the name as text.
        /// </summary>
        int UserLink
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the rc.
        /// </summary>
        /// <value>
        /// The rc.
        /// </value>
        int Rc
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the rc MSG.
        /// </summary>
        /// <value>
        /// The rc MSG.
        /// </value>
        string RcMsg
        {
            get;
            set;
        }

        #endregion
    }
}
