/*
 * Variable-table extensions that read and write an owner's display and permission flags, delete
 * variables in bulk, look variables up, and serialise variable groups to XML. Most members go
 * through GetPropertyValue, SetPropertyValue or InvokeMethod with a member name, so the owner must
 * expose members with exactly those names. CreateXmlStream starts from a container root parsed
 * from a resource. GenerateStreamByGroup then appends, for each group, a group element followed by
 * that group's variable elements, all as siblings in the same stream.
 */
namespace Pelnolia.S7System.Extension.VariableTable
{
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Pelnolia.S7System.Extension.Element;
  using Pelnolia.S7System.Interfaces;
  using Pelnolia.S7System.Properties;
  using Pelnolia.S7System.S7Variable;
  using Pelnolia.VPSystem.VPFunctions;
  using Pelnolia.VPSystem.VPObjects.VPElements;

  #endregion


  public static class VPS7VariableOwnerExtension
  {
    #region Methods

    public static bool ShowValue(this IVPS7VariableOwner owner)
    {
      return owner.GetPropertyValue<bool>(nameof(ShowValue));
    }

    public static bool ShowValue(this IVPS7VariableOwner owner, bool boolValue)
    {
      // Each setter writes the value and then returns a fresh read, so the result shows what was
      // stored rather than echoing the argument; the other two-argument overloads below follow the
      // same pattern.
      owner.SetPropertyValue(nameof(ShowValue), boolValue);
      return owner.GetPropertyValue<bool>(nameof(ShowValue));
    }

    public static bool ShowOnlineValue(this IVPS7VariableOwner owner)
    {
      return owner.GetPropertyValue<bool>(nameof(ShowOnlineValue));
    }

    public static bool ShowOnlineValue(this IVPS7VariableOwner owner, bool boolValue)
    {
      owner.SetPropertyValue(nameof(ShowOnlineValue), boolValue);
      return owner.GetPropertyValue<bool>(nameof(ShowOnlineValue));
    }

    public static bool AllowAddVariable(this IVPS7VariableOwner owner)
    {
      // AllowAddVariable maps onto the property named "AllowNew"; the remove and edit variants
      // below map to "AllowRemove" and "AllowEdit".
      return owner.GetPropertyValue<bool>("AllowNew");
    }

    public static bool AllowAddVariable(this IVPS7VariableOwner owner, bool boolValue)
    {
      owner.SetPropertyValue("AllowNew", boolValue);
      return owner.GetPropertyValue<bool>("AllowNew");
    }

    public static bool AllowRemoveVariable(this IVPS7VariableOwner owner)
    {
      return owner.GetPropertyValue<bool>("AllowRemove");
    }

    public static bool AllowRemoveVariable(this IVPS7VariableOwner owner, bool boolValue)
    {
      owner.SetPropertyValue("AllowRemove", boolValue);
      return owner.GetPropertyValue<bool>("AllowRemove");
    }

    public static bool AllowEditVariable(this IVPS7VariableOwner owner)
    {
      return owner.GetPropertyValue<bool>("AllowEdit");
    }

    public static bool AllowEditVariable(this IVPS7VariableOwner owner, bool boolValue)
    {
      owner.SetPropertyValue("AllowEdit", boolValue);
      return owner.GetPropertyValue<bool>("AllowEdit");
    }

    public static bool VariableDeletionList<TVar>(this IVPS7VariableOwner owner, IList<TVar> deletionList) where TVar : VPS7VariableBase, new()
    {
      var retVal = true;

      // A null list counts as success and removes nothing.
      if (deletionList != null)
      {
        // The whole list is checked before anything is removed: if any entry is null or not
        // removable, nothing is removed and false is returned.
        retVal = deletionList.All(v => v != null && v.IsRemoveable);

        if (retVal)
        {
          // The non-short-circuit & calls RemoveVariable for every entry, even after one fails,
          // and gives true only if every removal succeeded; for example, results true, false, true
          // give false with all three removals attempted.
          retVal = deletionList.Aggregate(true, (current, s7Variable) => current & owner.RemoveVariable(s7Variable));
        }
      }

      return retVal;
    }

    public static bool IsActive(this IVPS7VariableOwner owner)
    {
      return owner.GetPropertyValue<bool>(nameof(IsActive));
    }

    public static bool IsActive(this IVPS7VariableOwner owner, bool boolValue)
    {
      owner.SetPropertyValue(nameof(IsActive), boolValue);
      return owner.GetPropertyValue<bool>(nameof(IsActive));
    }

    public static IEnumerable<TVar> VariableDeletionListGet<TVar>(this IVPS7VariableOwner owner) where TVar : VPS7VariableBase, new()
    {
      return owner.GetPropertyValue<IEnumerable<TVar>>("DeletionList");
    }

    public static bool IsSummaryEnabled(this IVPS7VariableOwner owner)
    {
      return owner.GetPropertyValue<bool>(nameof(IsSummaryEnabled));
    }

    /// <summary>
    ///   gets the root of the S7Variablesstream 
    /// </summary>
    /// <returns></returns>
    public static System.Xml.Linq.XElement GetVariablesContainerXmlRoot()
    {
      //create the S7Variablesstream root container
      return System.Xml.Linq.XElement.Parse(Resource.S7VariablesContainer);
    }

    public static System.Xml.Linq.XElement CreateXmlStream<TVar>(this IVPS7VariableOwner owner) where TVar : VPS7VariableBase, new()
    {
      // Parsing the resource on each call gives a new root, so streams from separate calls share
      // no nodes.
      var varStream = GetVariablesContainerXmlRoot();

      // Groups are written in collection order; within each group, variables are sorted by
      // Sequence.
      foreach (var varGroup in owner.VariableGroups<TVar>())
      {
        GenerateStreamByGroup(varGroup, varStream);
      }

      return varStream;
    }

    public static void GenerateStreamByGroup<TVar>(this IVPS7VariableGroup<TVar> variableGroup, System.Xml.Linq.XElement stream) where TVar : VPS7VariableBase, new()
    {
      // A fresh group element is parsed from the template resource for each group, and its
      // attributes are then set from the group.
      var varGroupStream = System.Xml.Linq.XElement.Parse(Resource.S7VariableGroupDefinitionTemplate);

      varGroupStream.SetAttributeValue("name", variableGroup.Name);
      varGroupStream.SetAttributeValue("type", (int) variableGroup.GroupType);
      varGroupStream.SetAttributeValue("hasaddress", variableGroup.HasAddress);
      varGroupStream.SetAttributeValue("sequence", variableGroup.Sequence);
      varGroupStream.SetAttributeValue("comment", variableGroup.Comment);
      varGroupStream.SetAttributeValue("expansion", variableGroup.IsExpanded);
      // When AvailabilityVisu is null, the attribute falls back to
      // S7ConstNames.VAR_ATTRIB_INTERMEDIATETAG.
      varGroupStream.SetAttributeValue("visu",
                                       (variableGroup.AvailabilityVisu)?.ToString() ??
                                       S7ConstNames.VAR_ATTRIB_INTERMEDIATETAG);

      // The group element is added before its variables, and the variable elements go into the
      // same stream rather than inside the group element, so a reader tells which group they
      // belong to by their order.
      stream.Add(varGroupStream);

      // Empty placeholder variables are skipped. OrderBy is stable, so variables with equal
      // Sequence values keep their collection order.
      foreach (var variable in variableGroup.Variables.Where(v => !v.IsEmptyVariable).OrderBy(variable => variable.Sequence))
      {
        // Serialising also overwrites GroupName with this group's name for every variable type
        // except VPS7StatusVariable.
        if (typeof(TVar) != typeof(VPS7StatusVariable))
        {
          variable.GroupName = variableGroup.Name;
        }

        stream.Add(variable.CreateXmlStream());
      }
    }

    /// <summary>
    /// Unions the of variables.
    /// </summary>
    /// <typeparam name="TVar">The type of the variable.</typeparam>
    /// <param name="owner">The owner.</param>
    /// <returns></returns>
    public static IEnumerable<TVar> UnionOfVariables<TVar>(this IVPS7VariableOwner owner) where TVar : VPS7VariableBase, new()
    {
      // OfType filters the owner's untyped union, so variables of other types are dropped rather
      // than cast.
      return owner.UnionOfVariables().OfType<TVar>();
    }

    /// <summary>
    ///   Gets the groups of variables.
    /// </summary>
    /// <typeparam name="TVar">The type of the variable.</typeparam>
    /// <param name="owner">The owner.</param>
    /// <returns></returns>
    public static IEnumerable<S7VariableGroup<TVar>> VariableGroups<TVar>(this IVPS7VariableOwner owner) where TVar : VPS7VariableBase, new()
    {
      // The value is read as a VPS7VariableGroupCollection of the matching group type, under the
      // property name "VariableGroups".
      return owner.GetPropertyValue<VPS7VariableGroupCollection<S7VariableGroup<TVar>>>(nameof(VariableGroups));
    }

    public static TVar VariableByName<TVar>(this IVPS7VariableOwner owner, string name) where TVar : VPS7VariableBase, new()
    {
      // A null owner or an empty name gives null. The stored name is upper-cased and trimmed, but
      // the query is only upper-cased, so a query of "motor" finds a variable named "Motor ",
      // while a query of " motor" does not.
      return owner == null || string.IsNullOrEmpty(name) ? null : owner.UnionOfVariables<TVar>().FirstOrDefault(v => v.Name.ToUpper().Trim() == name.ToUpper());
    }

    public static bool ExistsVariableInstance<TVar>(this IVPS7VariableOwner owner, TVar instance) where TVar : VPS7VariableBase, new()
    {
      // A null owner or a null instance gives false without enumerating the variables.
      return owner != null && instance != null && owner.UnionOfVariables<TVar>().Contains(instance);
    }

    public static void RecalcAddress(this IVPS7VariableOwner owner)
    {
      // Calls the owner's "RecalcVariableAddress" method; the empty type array picks its
      // parameterless overload.
      owner.InvokeMethod("RecalcVariableAddress", new Type[0], new object[0]);
    }

    #endregion
  }
}
