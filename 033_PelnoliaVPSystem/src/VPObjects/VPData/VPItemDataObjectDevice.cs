using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPManagement.Extension;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes.Enumeration;


namespace Pelnolia.VPSystem.VPObjects.VPData
{
  /// <summary>
  /// Represent an Device Element complete within Data and Sub Data
  /// </summary>
  public class VPItemDataObjectDevice : VPItemDataObject
  {

    /// <summary>
    /// Readonly list of all included Datatemplate Items
    /// </summary>
    public List<IVPDataTemplateItem> TemplateItems
    {
      get
      {
        // A missing list yields a fresh empty list each call, so items added to that result are
        // not kept.
        if( this._itemList == null )
          return new List<IVPDataTemplateItem>( );
        return this._itemList;
      }
      set
      {
        // Null is ignored, so the backing list keeps its previous value.
        if( value != null )
          this._itemList = value;
      }
    }
    /// <summary>
    /// private Type of an item list
    /// </summary>
    private List<IVPDataTemplateItem> _itemList = new List<IVPDataTemplateItem>( );


    #region Constructor


    /// <summary>
    /// Initialize Device Item Instance
    /// </summary>
    public VPItemDataObjectDevice( ) : base( ) { }

    /// <summary>
    /// Initialize Device Item Instance
    /// </summary>
    /// <param name="manager" type="VPManagement">DataManager object can be null</param>
    /// <param name="accessor" type="IVPDataAccessor">Deviceitem Accessor from Datamanager</param>
    /// <param name="id" type="int">Database Primary Key</param>
    public VPItemDataObjectDevice( IVPDataManagement manager, IVPDataAccessor accessor, int id ) : base( manager, accessor, id ) { }

    /// <summary>
    /// Initialize Device Item Instance
    /// </summary>
    /// <param name="manager" type="VPManagement">DataManager object can be null</param>
    /// <param name="accessor" type="IVPDataAccessor">Deviceitem Accessor from Datamanager</param>
    /// <param name="id" type="Guid">Database ID</param>
    public VPItemDataObjectDevice( IVPDataManagement manager, IVPDataAccessor accessor, Guid id )
      : base( manager, accessor, id ) { }


    #endregion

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
        // Deleted children keep their old owner key; only live children follow the new Guid.
        foreach( var item in this.SubObjects.Where( i => i.Status != EVPItemStatus.Deleted ) )
        {
          item.Data.SetValue( "ownerid", value );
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
        // Only children not marked Deleted receive the new owner link, so removed rows keep their
        // last link.
        foreach( var item in this.SubObjects.Where( i => i.Status != EVPItemStatus.Deleted ) )
        {
          item.Data.SetValue( "ownerlink", value );
        }
      }
    }


    #endregion

    #region Public Methods

    /// <summary>
    /// Initialize the Method
    /// </summary>
    /// <param name="subObjectLevel"></param>
    /// <returns></returns>
    public override bool Init( int subObjectLevel )
    {
      // Sub data is loaded only after the base Init succeeded; a level of 0 loads the object
      // alone.
      if( this.Init( ) )
      {
        if( subObjectLevel != 0 )
          this.InitSubData( subObjectLevel );
        return true;
      }
      return false;
    }

    /// <summary>
    /// Initialize the subdata inside the Objecttree
    /// </summary>
    /// <param name="subObjectLevel"></param>
    internal override void InitSubData( int subObjectLevel )
    {
      // Clearing first means a repeated Init rebuilds the children instead of appending
      // duplicates.
      this.SubObjects.Clear( );                                             // Clear the Subobject list to remove outdated objects
      // The level is lowered once here and handed unchanged to every child, so each tree level
      // uses one less; a start of 3 gives children 2 and grandchildren 1.
      subObjectLevel--;                                                     // Decrement the subObjectLevel to declare which sub level should be initialized

      // Without a manager or accessor the list stays empty after the clear above.
      if( this.DataManager == null || this.Accessor == null )
        return;
      IVPDataAccessor nextAccessorLevel;                                         // Create and Assign Variables to acces the Child tables
      int myId = this.DataLink;                                             // get my own Item Id

      switch( this.Accessor.Context )                                            // switch the next Data Selection Level based on the Accesor Context
      {
        case VPAccessorDataContext.EVPDataSourceBaseContext.Modul:          // get the Component Data for the DeviceItems
          nextAccessorLevel = this.Accessor.DataSource.CreateAccessor( VPAccessorDataContext.EVPDataSourceBaseContext.Component );    // Create the Accessor for the DeviceItem Component level

          // A link of 0 skips both the component and the element lookups, because the method
          // returns here.
          if( myId == 0 )                                                   // if the Item is marked as from Template do not search the database
            return;

          List<IVPResultChildSelection> deviceComponentList = this.DataManager.GetSubObjectList( nextAccessorLevel, myId, null, null, this );         // get all its child components
          if( deviceComponentList.Count > 0 )                                                                                   // if any Childs than ...
          {
            IVPDataAccessor deviceComponentAccessor = nextAccessorLevel;                                                       // add each to the SubObject Lists
            deviceComponentList.ForEach( child => this.AddSubItem( child, subObjectLevel, deviceComponentAccessor ) );
          }
          break;
        case VPAccessorDataContext.EVPDataSourceBaseContext.Template:       // get the Component  by the DataTemplate with DeviceItem
          nextAccessorLevel = this.Accessor.DataSource.CreateAccessor( VPAccessorDataContext.EVPDataSourceBaseContext.Component );  // Create the Accessor for the DeviceItem Component level

          // Template children are built from each template item's component link, not from this
          // object's own key.
          foreach( var item in this.TemplateItems )   // get all items within DataTemplate
          {
            this.SubObjects.Add( VPItemDataObjectFactory.Instance.CreateDataObject( this.DataManager, nextAccessorLevel, item.ComponentDataLink ) ); // add it to the SubObjects
            this.SubObjects[ this.SubObjects.Count - 1 ].Parent = this;                                                                          // asign objects a new parent
            this.SubObjects[ this.SubObjects.Count - 1 ].TemplateItemLink = item.DataLink;                                                       // assign the TemplateItem
            // Template components always load two further levels, whatever level the caller asked
            // for.
            this.SubObjects[ this.SubObjects.Count - 1 ].Init( 2 );                                                                              // initialize data objects
            // Status is set after Init so that Init cannot override the Copy marking.
            this.SubObjects[ this.SubObjects.Count - 1 ].Status = EVPItemStatus.Copy;                                                            // assign as copy from template
          }
          break;
      }

      // This check guards the element lookup for the Template context, which did not return early
      // above.
      if( myId == 0 )   // If the Item is a Template Item (Id = 0) do not search the database
        return;

      List<IVPResultChildSelection> subList;
      nextAccessorLevel = this.Accessor.DataSource.CreateAccessor( VPAccessorDataContext.EVPDataSourceBaseContext.Element );   // get the Element Data for the DeviceItems

      // The element query depends on the binding type: project data goes through the
      // device-element lookup, everything else through the plain child list.
      if( this.Accessor.DataSource.TypeOfBinding == VPAccessorDataContext.EVPBindingType.Projectmanagement ) // if the DataSource is from Project ...
        subList = this.DataManager.GetSubObjectListDeviceElements( nextAccessorLevel, myId, this );                           //   all Elements are linked to the Device not to the Project
      else  // Else if Template import
        subList = this.DataManager.GetSubObjectList( nextAccessorLevel, myId, null, null, this );                                   //   all Deviceitem Elements are linked directly

      if( subList.Count > 0 )   // if any Childs than ...
      {
        IVPDataAccessor deviceElementAccessor = nextAccessorLevel;                                                  // add each to the SubObject Lists
        subList.ForEach( child => this.AddSubItem( child, subObjectLevel, deviceElementAccessor ) );
      }
    }

    /// <summary>
    /// Add an new SubItem to the Object
    /// </summary>
    /// <param name="child">ID of this child</param>
    /// <param name="subObjectLevel">the actualy SubObjectLevel to go for</param>
    /// <param name="nextAccessorLevel">DataSource Context to connect to database</param>
    private void AddSubItem( IVPResultChildSelection child, int subObjectLevel, IVPDataAccessor nextAccessorLevel )
    {
      this.SubObjects.Add( VPItemDataObjectFactory.Instance.CreateDataObject( this.DataManager, nextAccessorLevel, child.Id ) );
      // Children share the top-level OwnerItem rather than pointing at this device, so deeper
      // levels still reach the same owner.
      this.SubObjects[ this.SubObjects.Count - 1 ].OwnerItem = this.OwnerItem;   // assign the OwnerItem from top Item
      this.SubObjects[ this.SubObjects.Count - 1 ].Parent = this;                // assign a new parent
      if( child is IVPResultTreeChildSelection )                                 // if an Tree Child assign a new tag
        this.SubObjects[ this.SubObjects.Count - 1 ].Tag = ( child as IVPResultTreeChildSelection ).Tag;
      // Children inherit this device's template link, not one of their own.
      this.SubObjects[ this.SubObjects.Count - 1 ].TemplateItemLink = this.TemplateItemLink;     // assign the TemplateItemlink to copied childs
      this.SubObjects[ this.SubObjects.Count - 1 ].DataLink = child.Link;        // assign the database link of the child
      // Init runs after DataLink is set, so the child loads its own sub data with the database
      // link it was given.
      this.SubObjects[ this.SubObjects.Count - 1 ].Init( subObjectLevel );       // initialize data objects
      this.SubObjects[ this.SubObjects.Count - 1 ].Status = EVPItemStatus.Copy;  // and asign as copy from database
    }

    /// <summary>
    /// Copy the Data Object to a new instace and return it.
    /// </summary>
    /// <returns>returns an new instance of this object</returns>
    public override VPItemDataObject Clone( )
    {
      VPItemDataObject item = base.Clone( );

      if( item is VPItemDataObjectDevice )
        ( item as VPItemDataObjectDevice ).TemplateItems = new List<IVPDataTemplateItem>( this.TemplateItems );

      return item;
    }

    #endregion
  }
}
