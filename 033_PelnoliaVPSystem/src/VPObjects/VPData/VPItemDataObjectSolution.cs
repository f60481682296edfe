using System;
using System.Collections.Generic;
using System.Linq;

using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPManagement.Extension;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPData
{

  /// <summary>
  /// Represent an Solution Item complete within Data and Sub Data
  /// </summary>
  public class VPItemDataObjectSolution : VPItemDataObject
  {

    #region Properties

    /// <summary>
    /// Database primary key as Guid (Not used)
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
    /// Initialize an new Instance
    /// </summary>
    public VPItemDataObjectSolution( )
      : base( )
    {
    }

    /// <summary>
    /// Initialize an new Instance
    /// </summary>
    /// <param name="manager">DatamanagementObject</param>
    /// <param name="accessor">DataAccessorObject</param>
    /// <param name="id">primary key</param>
    public VPItemDataObjectSolution( IVPDataManagement manager, IVPDataAccessor accessor, int id )
      : base( manager, accessor, id )
    {
    }
    /// <summary>
    /// Initialize an new Instance
    /// </summary>
    /// <param name="manager">DatamanagementObject</param>
    /// <param name="accessor">DataAccessorObject</param>
    /// <param name="id">primary key</param>
    public VPItemDataObjectSolution( IVPDataManagement manager, IVPDataAccessor accessor, Guid id )
      : base( manager, accessor, id )
    {
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Overwritable Init method for initialize all data assosiated to this instance
    /// </summary>
    /// <param name="subObjectLevel">subsequential levels</param>
    public override bool Init( int subObjectLevel )
    {
      if( this.Init( ) )
      {
        if( subObjectLevel != 0 )
        {
          // Subelements laden
          this.SubObjects.Clear( );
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
      int myId = this.Data.GetValue<int>( "link" );          // Database Primary Key
      // A link of 0 means the solution is not yet stored, so there are no projects to load.
      if( myId == 0 )
        return;

      if( this.DataManager == null || this.Accessor == null )
        return;

      IVPDataAccessor itemProjectAccessor = this.Accessor.DataSource.CreateAccessor( VPAccessorDataContext.EVPDataSourceBaseContext.ItemProject );
      List<IVPResultChildSelection> list = VPDataManagementExtension.GetSubObjectList( DataManager, itemProjectAccessor, null, myId, null, this );        // Load Elements (not Children)
      if( list != null && list.Count > 0 )
      {
        // The level is lowered only when projects exist; each project receives one less than the
        // solution's level.
        subObjectLevel--;
        foreach( var item in list )
        {
          this.SubObjects.Add( VPItemDataObjectFactory.Instance.CreateDataObject( this.DataManager, itemProjectAccessor, item.Id ) ); // Add Item with id of database
          this.SubObjects[ this.SubObjects.Count - 1 ].Parent = this;
          if( item is IVPResultTreeChildSelection )                                                                             // if Treeobject with Tag object
          {
            this.SubObjects[ this.SubObjects.Count - 1 ].Tag = ( item as IVPResultTreeChildSelection ).Tag;
          }
          // Each project's Init sees the reduced level; a project given 0 loads no sub data.
          this.SubObjects[ this.SubObjects.Count - 1 ].Init( subObjectLevel );                                                    // initialize the object
        }
      }
    }

    #endregion

  }
}
