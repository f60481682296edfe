using System;
using System.Collections.ObjectModel;
using System.Linq;

using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.UserManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPManagement.Extension;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes.Enumeration;


namespace Pelnolia.VPSystem.VPObjects.VPData
{
  /// <summary>
  /// Represent an Project complete within Data and Sub Data
  /// </summary>
  public class VPItemDataObjectProject : VPItemDataObject
  {

    /// <summary>
    /// Readonly list of all assigned user workgroups
    /// </summary>
    public ObservableCollection<IVPUser> UserAccessList
    {
      get { return this._users; }
    }
    private ObservableCollection<IVPUser> _users;                                                                       // Internal user object
    private IVPDataAccessor _useraccess;                                                                                // Internal load user access object

    #region Properties

    /// <summary>
    /// Database primary key as Guid
    /// </summary>
    public override Guid DataGuid
    {
      get
      {
        return this.ItemData.GetGuidValue( "id" );
      }
      set
      {
        this.ItemData.SetValue( "id", value );
        // Children of class "item" are tied to the project through the parent keys and are
        // re-parented here; all other children get the owner keys.
        foreach( var item in this.SubObjects.Where( i => i.Status != EVPItemStatus.Deleted ) )
        {
          string name = "ownerid";
          if( item.ItemClass.Value == "item" )
          {
            name = "parentid";
            item.Parent = this;
          }
          item.Data.SetValue( name, value );
        }
      }
    }

    /// <summary>
    /// Database primary key
    /// </summary>
    public override int DataLink
    {
      get
      {
        return this.ItemData.GetValue<int>( "link" );
      }
      set
      {
        this.ItemData.SetValue( "link", value );
        foreach( var item in this.SubObjects.Where( i => i.Status != EVPItemStatus.Deleted ) )
        {
          string name = "ownerlink";
          if( item.ItemClass.Value == "item" )
          {
            name = "parentlink";
            item.Parent = this;
          }
          item.Data.SetValue( name, value );
        }
      }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Initialize the instance of project object
    /// </summary>
    public VPItemDataObjectProject( ) : base( )
    {
      this.Initialize( );
    }

    /// <summary>
    /// Initialize an new instance of project object
    /// </summary>
    /// <param name="manager">DatamanagementObject</param>
    /// <param name="accessor">DataAccessorObject</param>
    /// <param name="id">primary key</param>
    public VPItemDataObjectProject( IVPDataManagement manager, IVPDataAccessor accessor, int id ) : base( manager, accessor, id )
    {
      this.Initialize( );
    }

    /// <summary>
    /// Initialize an new instance of project object
    /// </summary>
    /// <param name="manager">DatamanagementObject</param>
    /// <param name="accessor">DataAccessorObject</param>
    /// <param name="id">primary key</param>
    public VPItemDataObjectProject( IVPDataManagement manager, IVPDataAccessor accessor, Guid id ) : base( manager, accessor, id )
    {
      this.Initialize( );
    }

    /// <summary>
    /// Dispose the instance of VPItemDataObjectProject
    /// </summary>
    ~VPItemDataObjectProject( )
    {
      // The finalizer only drops references. It runs on the finalizer thread, so the user list,
      // which the UI may still bind, is not cleared: that would raise its change events there.
      this._users = null;
      this._useraccess = null;
    }

    /// <summary>
    /// Set initial Properties for the instance 
    /// </summary>
    private void Initialize( )
    {
      this._users = new ObservableCollection<IVPUser>( );                               // initialize function object list
    }

    private bool SaveUserRelations( )
    {
      if( this._users != null )
      {
        int countUser = this._users.Count;
      }

      return true;
    }

    /// <summary>
    /// Overwritable Init Method for check and correct class members
    /// </summary>
    /// <returns></returns>
    public override bool Init( )
    {
      if( base.Init( ) )
      {
        if( this.DataManager != null && this.Accessor != null )
        {
          // The user accessor is always fetched again from the manager on each Init, so a changed
          // data source connector is picked up.
          this._useraccess = null;
          if( this._useraccess == null )
          {
            this._useraccess = this.DataManager.GetAccessor( this.Accessor.DataSource.ConnectorBase, VPAccessorDataContext.EVPBindingType.Usermanagement );
            if( this._useraccess != null )
              this._useraccess.Context = VPAccessorDataContext.EVPDataSourceBaseContext.UserManagement;
          }
          // The user list is emptied on every Init while a manager and accessor are present;
          // nothing here fills it again.
          if( this._users != null )
            this._users.Clear( );
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Overwritable Init method for initialize all data assosiated to this instance
    /// </summary>
    /// <param name="subObjectLevel">subsequential levels</param>
    /// <returns></returns>
    public override bool Init( int subObjectLevel )
    {
      if( this.Init( ) )
      {
        if( subObjectLevel != 0 )
        {
          // Subelements laden
          this.SubObjects.Clear( );
          // The level is passed undecremented; items get the full level, and only the module
          // children below get one less.
          this.InitSubData( subObjectLevel );
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Initialize the subdata objects for the object tree structure
    /// </summary>
    /// <param name="subObjectLevel"></param>
    internal override void InitSubData( int subObjectLevel )
    {
      if( this.DataManager == null || this.Accessor == null )
        return;

      IVPDataAccessor itemAccessor = this.Accessor.DataSource.CreateAccessor( VPAccessorDataContext.EVPDataSourceBaseContext.Item );
      int myId = this.Data.GetValue<int>( "link" );          // Database Primary Key
      // An unsaved project (link 0) has no database children to load.
      if( myId == 0 )
        return;

      var list = this.DataManager.GetSubObjectList( itemAccessor, null, myId, null, this );    // Load Elements (not Children)
      if( list != null && list.Count > 0 )
      {
        foreach( var item in list )
        {
          this.SubObjects.Add( VPItemDataObjectFactory.Instance.CreateDataObject( this.DataManager, itemAccessor, item.Id ) ); // Add Item with id of database
          this.SubObjects[ this.SubObjects.Count - 1 ].Parent = this;
          if( item is IVPResultTreeChildSelection )                                                                             // if Treeobject with Tag object
          {
            this.SubObjects[ this.SubObjects.Count - 1 ].Tag = ( item as IVPResultTreeChildSelection ).Tag;
          }
          this.SubObjects[ this.SubObjects.Count - 1 ].Init( subObjectLevel );                                                   // initialize the object
        }
      }

      itemAccessor = this.Accessor.DataSource.CreateAccessor( VPAccessorDataContext.EVPDataSourceBaseContext.Modul ); // Create Child Relations
      // Module children are filled from the tree row itself, so name, icon and type values are set
      // before Init.
      var sublist = this.DataManager.GetTreeSubObjectList( itemAccessor, myId, 0, 0, this );                                // Load Elements (not Children)
      if( sublist != null && sublist.Count > 0 )
      {
        subObjectLevel--;

        foreach( var item in sublist )
        {
          VPItemDataObject tmpItem = VPItemDataObjectFactory.Instance.CreateDataObject( this.DataManager, itemAccessor, item.Id );    // Add Item with id of database
          tmpItem.Tag = item.Tag;
          tmpItem.DataLink = item.Link;
          tmpItem.Name = item.Name;
          if( item.Icon != null )
            tmpItem.Image = VPDataConvertFunction.ConvertToString( item.Icon.ToArray( ) );
          tmpItem.Tag = item.Tag;

          tmpItem.ItemClass.Value = item.Class;
          tmpItem.ItemBaseType.Value = item.BaseType;
          tmpItem.ItemType.Value = item.Type;
          tmpItem.ItemCategory.Value = item.Category;
          tmpItem.ItemGroup.Value = item.Group;

          // Status Copy is set before Init here, unlike the device children, where it is set after
          // Init.
          tmpItem.Status = EVPItemStatus.Copy;
          this.SubObjects.Add( tmpItem );
          this.SubObjects[ this.SubObjects.Count - 1 ].Parent = this;
          this.SubObjects[ this.SubObjects.Count - 1 ].Init( subObjectLevel );                                                    // initialize the object
        }
      }
    }

    /// <summary>
    /// Override the Method for the saveroutine
    /// </summary>
    /// <returns></returns>
    [Obsolete( "Use save over strategy provider!" )]
    public override bool Save( )
    {
      bool ret = false;
      bool special = false;
      try
      {
        // A transaction is opened only when none is running; special records whether this call
        // opened it and so must end it.
        if( !this.Accessor.DataSource.IsTransactionUsed( ) )              // if a datatransaction is not active
          special = this.Accessor.DataSource.BeginTransaction( );         // start a new datatransaction

        ret = base.Save( );
        if( ret )
          ret = this.SaveUserRelations( );
      }
      finally
      {
        // Only the opener commits or rolls back; when the call joined an outer transaction, that
        // transaction is left to its owner.
        if( special )                                                     // if active and be the opener
        {
          if( this.Accessor.DataSource.IsTransactionUsed( ) )
          {
            // Commit happens only when the save succeeded and no accessor exception was recorded;
            // otherwise the whole transaction is rolled back.
            if( this.Accessor.AccessorException == null && ret )          //   if an accessorException is set not save over new Datacontext ...
              this.Accessor.DataSource.CommitTransaction( );              //   commit the transaction
            else                                                          //   else ...
              this.Accessor.DataSource.RollbackTransaction( );            //   raise error and break
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// Transaction handling is left to the strategy caller; this override only adds the user
    /// relations after a successful base save.
    /// </summary>
    public override bool SaveFromStrategy( )
    {
      bool ret = base.SaveFromStrategy( );
      if( ret )
        ret = this.SaveUserRelations( );

      return ret;
    }

    #endregion

  }
}
