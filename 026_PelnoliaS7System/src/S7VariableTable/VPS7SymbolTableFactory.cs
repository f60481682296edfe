/*
 * Builds a new S7 symbol table from a template data object and places it under a context item.
 * Each overload clones the template and writes the table name and a "type" definition value; the
 * longer overload also stores a sub-category attribute and takes the type from its enum argument.
 * The clone is handed to the context itself when it is a table container, or to the shared item
 * factory otherwise. The result is then initialized and flagged as new. Null is returned when the
 * context is null or the created item is not a TInstance.
 */
namespace Pelnolia.S7System.S7VariableTable {

	using Pelnolia.VPSystem.VPFunctions;
	using Pelnolia.VPSystem.VPObjects;
	using Pelnolia.VPSystem.VPObjects.VPData;
	using Pelnolia.VPSystem.VPObjects.VPFactories;

	using Pelnolia.S7System.Enumeration;
	using Pelnolia.S7System.Interfaces;
	using Pelnolia.S7System.S7Variable;

	public static class VPS7SymbolTableFactory {
		public static TInstance CreateTableInstance<TInstance, TVariable>(VPItem context, IVPItemDataObject tableTemplate, string subCategory,  string name, EVDVariableTableType type = EVDVariableTableType.System) where TInstance : S7SymbolTable<TVariable> where TVariable : VPS7VariableBase, new() {
			if (context == null)
				return null;
			// The template is cloned so that the name and type written below change only the new
			// table, not the shared template.
			var item = tableTemplate.Clone();
			item.Data.Attributs.SetValue("subCategory", "value",  subCategory);
			item.Configurations.Name = name;
			item.Definitions.SetValue("type", "value", (ushort)@type);


			// A container context adds the item itself; any other context goes through the item
			// factory with its owner project. Either result is cast with "as", so a wrong type
			// gives null.
			var varTable = context is IVPVarTableContainer container
				? container.AddItem(item) as TInstance
				: VPItemFactory.Instance.CreateItem(context, item, context.OwnerProject) as TInstance;

			if (varTable == null)
				return null;

			varTable.Initialize();
			varTable.SetObjectAsNew(true);

			return varTable;
		}

		public static TInstance CreateTableInstance<TInstance, TVariable>(VPItem context, IVPItemDataObject tableTemplate, string name) where TInstance : S7SymbolTable<TVariable> where TVariable : VPS7VariableBase, new() {
			if (context == null)
				return null;
			var item = tableTemplate.Clone();
			item.Configurations.Name = name;
			item.Definitions.SetValue("type", "value", 0x00000001U);

			var varTable = context is IVPVarTableContainer container
				? container.AddItem(item) as TInstance
				: VPItemFactory.Instance.CreateItem(context, item, context.OwnerProject) as TInstance;

			if (varTable == null)
				return null;

			varTable.Initialize();
			varTable.SetObjectAsNew(true);

			return varTable;
		}
	}
}
