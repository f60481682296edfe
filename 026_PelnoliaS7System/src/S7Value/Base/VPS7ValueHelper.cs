/*
 * Maps S7 data types to editor style names and checks whether a given name is one of the known
 * styles. The class holds no instance state, so the shared Instance and any new instance behave
 * the same.
 */
using System;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Value.Base
  {
  public class VPS7ValueHelper
    {
    public static readonly VPS7ValueHelper Instance = new VPS7ValueHelper();

    public const String VALUE_EDIT_STYLE_NONE = "";
    public const String VALUE_EDIT_STYLE_TEXT = "text";
    public const String VALUE_EDIT_STYLE_BOOL = "bool";
    public const String VALUE_EDIT_STYLE_NUMERIC = "numeric"; 
    public const String VALUE_EDIT_STYLE_OBJECT = "object"; 

    /// <summary>
    /// Returns true only when the name exactly matches one of the style constants; C# string
    /// switches compare ordinally and case-sensitively, so "Bool" or "NUMERIC" return false.
    /// </summary>
    public Boolean IsValidValueEditorStyleName(String newStyle)
      {
      // A null or empty name returns false without reaching the switch.
      if (!String.IsNullOrEmpty(newStyle))
        {
        switch (newStyle)
          {
          case VALUE_EDIT_STYLE_NONE:
          case VALUE_EDIT_STYLE_BOOL:
          case VALUE_EDIT_STYLE_TEXT:
          case VALUE_EDIT_STYLE_NUMERIC:
          case VALUE_EDIT_STYLE_OBJECT:
            return true;
          }
        }
      return false;
      }

    /// <summary>
    /// Reads typeSpec.Type directly, so a null typeSpec throws NullReferenceException instead of
    /// returning a style.
    /// </summary>
    public String SubstituateValueEditorStyleName(S7DataTypeBaseDefinition typeSpec)
      {
      switch (typeSpec.Type)
        {
          // Integer, real, date and time types all share the numeric editor; for example WORD and
          // S5TIME both give "numeric".
          case S7DataTypeBaseDefinition.EVPS7DataTypes.BOOL: return VALUE_EDIT_STYLE_BOOL;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE: return VALUE_EDIT_STYLE_NUMERIC;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.WORD: return VALUE_EDIT_STYLE_NUMERIC;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD: return VALUE_EDIT_STYLE_NUMERIC;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.INT: return VALUE_EDIT_STYLE_NUMERIC;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.DINT: return VALUE_EDIT_STYLE_NUMERIC;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.REAL: return VALUE_EDIT_STYLE_NUMERIC;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME_OF_DAY: return VALUE_EDIT_STYLE_NUMERIC;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE: return VALUE_EDIT_STYLE_NUMERIC;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME: return VALUE_EDIT_STYLE_NUMERIC;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME: return VALUE_EDIT_STYLE_NUMERIC;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME: return VALUE_EDIT_STYLE_NUMERIC;
          // Character and string types are edited as text.
          case S7DataTypeBaseDefinition.EVPS7DataTypes.CHAR: return VALUE_EDIT_STYLE_TEXT;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.STRING: return VALUE_EDIT_STYLE_TEXT;
          // Composite and block types such as arrays, structures, UDT and FB get the object
          // editor.
          case S7DataTypeBaseDefinition.EVPS7DataTypes.ANY: return VALUE_EDIT_STYLE_OBJECT;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE: return VALUE_EDIT_STYLE_OBJECT;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE: return VALUE_EDIT_STYLE_OBJECT;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.UDT: return VALUE_EDIT_STYLE_OBJECT;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.FB: return VALUE_EDIT_STYLE_OBJECT;
          case S7DataTypeBaseDefinition.EVPS7DataTypes.SFB: return VALUE_EDIT_STYLE_OBJECT;
          }
      // Any data type not listed above falls back to the none style.
      return VALUE_EDIT_STYLE_NONE;
      }
    }
  }
