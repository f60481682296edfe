using System;
using System.Linq;
using System.Windows;
using Pelnolia.VPSystem.VPTypes;
using System.Reflection;
using System.Windows.Interop;

namespace Pelnolia.VPSystem.VPTypes.Constants
{
  /// <summary>
  /// This class contain all constant values for standard item images. 
  /// It is a replacement for the StandardactionItemImages class
  /// 
  /// To avoid a full project rework it contains all the StandardActionItemImages constants
  /// If new items are needed new constants should add here
  /// 
  /// </summary>
  public static class VPStandardActionItemImages
  {
    /// <summary>
    /// Unlike most entries, this one and FOLDER_PELNOLIA point into the Pelnolia.VPSystem.VPGui
    /// assembly rather than Pelnolia.Icons, so that assembly has to be available for the image to
    /// load. Being const, the value is copied into each calling assembly when it is built, so
    /// editing a path here reaches another assembly only after that assembly is rebuilt.
    /// </summary>
    public const string SERVER16 = "/Pelnolia.VPSystem.VPGui;component/Images/Server16.png";

    /// <summary>
    /// FindConstantValue compares names case-sensitively, so "FOLDER" finds this entry but not
    /// FolderClose16 or FolderOpen16, while "Folder" finds those two and never this one.
    /// </summary>
    public const string FOLDER_PELNOLIA = "/Pelnolia.VPSystem.VPGui;component/Images/FolderPELNOLIA16.png";

    //
    // Summary:
    //     The static resource image for a treeview item that is activ as current in the
    //     PLCData. The size is 16x16 pixels in png format.
    public const string TREEITEM_ACTIVE = "/Pelnolia.Icons;component/Environment/Active_16.png";

    /// <summary>
    /// Return the related const for the given name (since keys in boss are dynamic)
    /// </summary>
    /// <param name="name">Name of the field to search</param>
    /// <returns>Constant value</returns>
    public static string FindConstantValue(string name)
    {
      // GetFields() with no binding flags returns the public fields, which here are all the const
      // entries, and FirstOrDefault keeps the first whose name begins with the given text. This is
      // a prefix test, not equality: "WARNING" matches WARNING_16, WARNING_48 and WARNING_128, and
      // which of them comes first depends on the order reflection reports them in, so pass the
      // full name, such as "WARNING_48", when one size is needed. A null name makes StartsWith
      // throw ArgumentNullException before any result is produced.
      FieldInfo fi = typeof(VPStandardActionItemImages)
      .GetFields()
      .FirstOrDefault(f => f.Name.StartsWith(name));
      // When no field name begins with the text, for example "Warning_16" under the case-sensitive
      // comparison, fi stays null and control falls through to the string.Empty return.
      if (fi != null)
      {
        // GetRawConstantValue reads the literal stored for a const field and throws
        // InvalidOperationException for a field that has none. It succeeds here because every
        // public field in the class is a const string, so any public non-const field added later
        // would make lookups that land on it throw. ToString on the returned string gives the path
        // unchanged.
        return fi.GetRawConstantValue().ToString();
      }

      // Callers get string.Empty rather than null when nothing matches, so an unknown name has to
      // be detected by testing for an empty result, not for null.
      return string.Empty;

    }

    /// <summary>
    /// The default framework icon in small format (16 pixel). 
    /// </summary>
    public const string FrameworkIconSmall = "/Pelnolia.VPSystem.VPGui;component/Images/PelnoliaSuiteLogo16";

    /// <summary>
    /// The default framework icon in large format (48 pixel). 
    /// </summary>
    public const string FrameworkIconLarge = "/Pelnolia.VPSystem.VPGui;component/Images/PelnoliaSuiteLogo16";
    /// <summary>
    /// The default framework icon in startpage. 
    /// </summary>
    public const string FrameworkStartpageImage = "/Pelnolia.Icons;component/Images/PELNOLIA_STARTSCREEN.png";

    /// <summary>
    /// Static resource image for the selected grid row.
    /// </summary>
    public const string GRIDROW_SELECTION_IMAGE = "/Pelnolia.Icons;component/Basic/GridRowSelection_16.png";

    /// <summary>
    /// Static resource image for grid items (SFB Parameter, or DB values) that are changed by user.
    /// </summary>
    public const string GRIDROW_EDITING_IMAGE = "/Pelnolia.Icons;component/Environment/Changed_16.png";

    /// <summary>
    /// Static resource image for add array index row in Hwconfig value grids
    /// </summary>
    public const string GRIDROW_ADD_16 = "/Pelnolia.Icons;component/Basic/Add_16.png";

    #region Dialogbox ICONs

    /// <summary>
    /// Dialog icons come in sets of 16, 48 and 128, and the number in each constant name matches
    /// the number in its file name. A lookup for the bare prefix "CRITICAL_ERROR" can return any of
    /// the three sizes.
    /// </summary>
    public const string CRITICAL_ERROR_16 = "/Pelnolia.Icons;component/Basic/CriticalError_16.png";

    public const string CRITICAL_ERROR_48 = "/Pelnolia.Icons;component/Basic/CriticalError_48.png";

    public const string CRITICAL_ERROR_128 = "/Pelnolia.Icons;component/Basic/CriticalError_128.png";

    /// <summary>
    /// A prefix lookup for "ERROR" reaches only ERROR_16, ERROR_48 and ERROR_128, because the
    /// CRITICAL_ERROR names start with other text and StartsWith only tests the beginning.
    /// </summary>
    public const string ERROR_16 = "/Pelnolia.Icons;component/Basic/Error_16.png";

    public const string ERROR_48 = "/Pelnolia.Icons;component/Basic/Error_48.png";

    public const string ERROR_128 = "/Pelnolia.Icons;component/Basic/Error_128.png";

    /// <summary>
    /// The question entries reuse the Help image files, so the constant name and file name differ.
    /// Only constant names are searched, so FindConstantValue("HELP") finds nothing.
    /// </summary>
    public const string QUESTION_16 = "/Pelnolia.Icons;component/Basic/Help_16.png";

    public const string QUESTION_48 = "/Pelnolia.Icons;component/Basic/Help_48.png";

    public const string QUESTION_128 = "/Pelnolia.Icons;component/Basic/Help_128.png";

    /// <summary>
    /// These are separate from TREEITEM_WARNING, which points to the Inconsistence image in the
    /// Environment folder. A lookup for "WARNING" never returns that entry, since its name starts
    /// with TREEITEM.
    /// </summary>
    public const string WARNING_16 = "/Pelnolia.Icons;component/Basic/Warning_16.png";

    public const string WARNING_48 = "/Pelnolia.Icons;component/Basic/Warning_48.png";

    public const string WARNING_128 = "/Pelnolia.Icons;component/Basic/Warning_128.png";

    /// <summary>
    /// Info icons follow the same 16/48/128 pattern and all three live in the Basic folder, like
    /// most dialog icons.
    /// </summary>
    public const string INFO_16 = "/Pelnolia.Icons;component/Basic/Info_16.png";

    public const string INFO_48 = "/Pelnolia.Icons;component/Basic/Info_48.png";

    public const string INFO_128 = "/Pelnolia.Icons;component/Basic/Info_128.png";

    /// <summary>
    /// ABORT_16 and ABORT_48 share their files with NO_16 and NO_48. Changing one of these paths
    /// leaves the other pair pointing at the old image unless both are edited.
    /// </summary>
    public const string ABORT_16 = "/Pelnolia.Icons;component/Basic/Abort_16.png";

    public const string ABORT_48 = "/Pelnolia.Icons;component/Basic/Abort_48.png";

    public const string ABORT_128 = "/Pelnolia.Icons;component/Basic/Abort_128.png";

    /// <summary>
    /// Cancel icons have their own files in all three sizes and are not shared with ABORT or NO.
    /// </summary>
    public const string CANCEL_16 = "/Pelnolia.Icons;component/Basic/Cancel_16.png";

    public const string CANCEL_48 = "/Pelnolia.Icons;component/Basic/Cancel_48.png";

    public const string CANCEL_128 = "/Pelnolia.Icons;component/Basic/Cancel_128.png";

    /// <summary>
    /// No NO_128 entry exists, so a lookup for "NO_128" returns an empty string, while "NO" alone
    /// can match NO_16 or NO_48.
    /// </summary>
    public const string NO_16 = "/Pelnolia.Icons;component/Basic/Abort_16.png";

    public const string NO_48 = "/Pelnolia.Icons;component/Basic/Abort_48.png";

    /// <summary>
    /// YES_16 and YES_48 hold the same paths as OK_16 and OK_48, and no YES_128 entry exists.
    /// </summary>
    public const string YES_16 = "/Pelnolia.Icons;component/Basic/OK_16.png";

    public const string YES_48 = "/Pelnolia.Icons;component/Basic/OK_48.png";

    /// <summary>
    /// A prefix lookup for "OK" matches only OK_16, OK_48 and OK_128. Names that merely contain OK,
    /// such as OutputConsistencyOK16, do not begin with it.
    /// </summary>
    public const string OK_16 = "/Pelnolia.Icons;component/Basic/OK_16.png";

    public const string OK_48 = "/Pelnolia.Icons;component/Basic/OK_48.png";

    public const string OK_128 = "/Pelnolia.Icons;component/Basic/OK_128.png";

    /// <summary>
    /// Login icons come in the full 16/48/128 set from the Basic folder.
    /// </summary>
    public const string LOGIN_16 = "/Pelnolia.Icons;component/Basic/Login_16.png";

    public const string LOGIN_48 = "/Pelnolia.Icons;component/Basic/Login_48.png";

    public const string LOGIN_128 = "/Pelnolia.Icons;component/Basic/Login_128.png";

    /// <summary>
    /// Import images sit in the Environment folder under the ProjectImport file names, not in Basic
    /// like most dialog icons, and exist only in 16 and 48.
    /// </summary>
    public const string IMPORT_16 = "/Pelnolia.Icons;component/Environment/ProjectImport_16.png";

    public const string IMPORT_48 = "/Pelnolia.Icons;component/Environment/ProjectImport_48.png";

    /// <summary>
    /// Left and right arrows exist only in 16 and 48. "LEFT" as a lookup name can return either
    /// size, and so can "RIGHT".
    /// </summary>
    public const string LEFT_16 = "/Pelnolia.Icons;component/Basic/LEFT_16.png";
    public const string LEFT_48 = "/Pelnolia.Icons;component/Basic/LEFT_48.png";
    public const string RIGHT_16 = "/Pelnolia.Icons;component/Basic/RIGHT_16.png";
    public const string RIGHT_48 = "/Pelnolia.Icons;component/Basic/RIGHT_48.png";

    /// <summary>
    /// The constant name uses SAVE_AS while the file is SaveAs. Lookup compares only field names,
    /// so "SAVEAS" finds nothing.
    /// </summary>
    public const string SAVE_AS_16 = "/Pelnolia.Icons;component/Basic/SaveAs_16.png";

    public const string SAVE_AS_48 = "/Pelnolia.Icons;component/Basic/SaveAs_48.png";
    /// <summary>
    /// ADDED_16 shares its file with TREEITEM_NEW and TREEITEM_SUB_CHANGED_ADD, and CHANGE_16 below
    /// shares its file with GRIDROW_EDITING_IMAGE and TREEITEM_BUSY. Editing one of these paths
    /// does not carry over to the others.
    /// </summary>
    public const string ADDED_16 = "/Pelnolia.Icons;component/Environment/Added_16.png";
    public const string ADDED_48 = "/Pelnolia.Icons;component/Environment/Added_48.png";
    public const string CHANGE_16 = "/Pelnolia.Icons;component/Environment/Changed_16.png";
    public const string CHANGE_48 = "/Pelnolia.Icons;component/Environment/Changed_48.png";
    /// <summary>
    /// Paste images live in Basic and come only in 16 and 48.
    /// </summary>
    public const string PASTE_16 = "/Pelnolia.Icons;component/Basic/Paste_16.png";
    public const string PASTE_48 = "/Pelnolia.Icons;component/Basic/Paste_48.png";
    /// <summary>
    /// Reset images come from the S7Code/Monitoring folder, the same folder TREEITEM_STANDBY uses
    /// for its Pause image.
    /// </summary>
    public const string RESET_16 = "/Pelnolia.Icons;component/S7Code/Monitoring/Reset_16.png";
    public const string RESET_48 = "/Pelnolia.Icons;component/S7Code/Monitoring/Reset_48.png";

    #endregion

    #region devices images

    /// <summary>
    /// Each device image in this region is an absolute pack URI with the application authority.
    /// Such a string can be passed to new Uri without a UriKind, whereas the leading-slash paths
    /// elsewhere are relative references that have to be built as relative URIs or resolved against
    /// a base.
    /// </summary>
    public const string SlioDeviceImage = "pack://application:,,,/Pelnolia.Icons;component/Images/slio.png";
    public const string SlioCompactCpuDeviceImage = "pack://application:,,,/Pelnolia.Icons;component/Images/slioCompactCpu.png";
    public const string SlioCpuDeviceImage = "pack://application:,,,/Pelnolia.Icons;component/Images/slioCpu.png";
    /// <summary>
    /// The CPU 300 and CPU 200 images have no size in their names or file names, unlike most
    /// entries in the class.
    /// </summary>
    public const string Cpu300DeviceImage = "pack://application:,,,/Pelnolia.Icons;component/Images/cpu300.png";
    public const string Cpu200DeviceImage = "pack://application:,,,/Pelnolia.Icons;component/Images/cpu200.png";
    /// <summary>
    /// The file name couplerPb200V differs from the constant name, so when swapping images the
    /// path, not the name, has to be checked.
    /// </summary>
    public const string Coupler200DeviceImage = "pack://application:,,,/Pelnolia.Icons;component/Images/couplerPb200V.png";

    #endregion

    #region graphic catalog images

    /// <summary>
    /// Graphic catalog entries follow one scheme: a kind (FolderClosed, Element or FolderOpen), a
    /// size of 16 or 32, then a category word that also starts the file name. For example,
    /// GraphicCatElement32Zeiten maps to ZeitenElement_32.png. Because the size comes before the
    /// category, a lookup for "GraphicCatElement16" can match the 16 element of any category, and
    /// only the full name picks one.
    /// </summary>
    public const string GraphicCatFolderClosed16Allgemein = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AllgemeinClosed_16.png";
    public const string GraphicCatFolderClosed32Allgemein = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AllgemeinClosed_32.png";
    public const string GraphicCatElement16Allgemein = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AllgemeinElement_16.png";
    public const string GraphicCatElement32Allgemein = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AllgemeinElement_32.png";
    public const string GraphicCatFolderOpen16Allgemein = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AllgemeinOpen_16.png";
    public const string GraphicCatFolderOpen32Allgemein = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AllgemeinOpen_32.png";
    /// <summary>
    /// Statusbit entries repeat the same six-entry block of closed folder, element and open folder
    /// at 16 and 32, as every category in this region does.
    /// </summary>
    public const string GraphicCatFolderClosed16Statusbit = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/StatusbitClosed_16.png";
    public const string GraphicCatFolderClosed32Statusbit = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/StatusbitClosed_32.png";
    public const string GraphicCatElement16Statusbit = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/StatusbitElement_16.png";
    public const string GraphicCatElement32Statusbit = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/StatusbitElement_32.png";
    public const string GraphicCatFolderOpen16Statusbit = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/StatusbitOpen_16.png";
    public const string GraphicCatFolderOpen32Statusbit = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/StatusbitOpen_32.png";
    /// <summary>
    /// The prefix "GraphicCatFolderClosed16" alone matches the closed folder of every category,
    /// Allgemein, Statusbit, Anweisungen and the rest, so the category word is what makes a lookup
    /// specific.
    /// </summary>
    public const string GraphicCatFolderClosed16Anweisungen = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AnweisungenClosed_16.png";
    public const string GraphicCatFolderClosed32Anweisungen = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AnweisungenClosed_32.png";
    public const string GraphicCatElement16Anweisungen = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AnweisungenElement_16.png";
    public const string GraphicCatElement32Anweisungen = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AnweisungenElement_32.png";
    public const string GraphicCatFolderOpen16Anweisungen = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AnweisungenOpen_16.png";
    public const string GraphicCatFolderOpen32Anweisungen = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/AnweisungenOpen_32.png";
    /// <summary>
    /// The category name is abbreviated, Bitverkn, both in the constant and in the file name, and
    /// lookups must use it exactly in that form.
    /// </summary>
    public const string GraphicCatFolderClosed16Bitverkn = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/BitverknClosed_16.png";
    public const string GraphicCatFolderClosed32Bitverkn = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/BitverknClosed_32.png";
    public const string GraphicCatElement16Bitverkn = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/BitverknElement_16.png";
    public const string GraphicCatElement32Bitverkn = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/BitverknElement_32.png";
    public const string GraphicCatFolderOpen16Bitverkn = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/BitverknOpen_16.png";
    public const string GraphicCatFolderOpen32Bitverkn = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/BitverknOpen_32.png";
    public const string GraphicCatFolderClosed16Mathefunktion = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/MathefunktionClosed_16.png";
    public const string GraphicCatFolderClosed32Mathefunktion = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/MathefunktionClosed_32.png";
    public const string GraphicCatElement16Mathefunktion = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/MathefunktionElement_16.png";
    public const string GraphicCatElement32Mathefunktion = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/MathefunktionElement_32.png";
    public const string GraphicCatFolderOpen16Mathefunktion = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/MathefunktionOpen_16.png";
    public const string GraphicCatFolderOpen32Mathefunktion = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/MathefunktionOpen_32.png";
    /// <summary>
    /// Category words are German and written as single capitalised words, such as Programmsteuerung
    /// and SchiebenRotieren. The case-sensitive comparison means "programmsteuerung" finds nothing.
    /// </summary>
    public const string GraphicCatFolderClosed16Programmsteuerung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ProgrammsteuerungClosed_16.png";
    public const string GraphicCatFolderClosed32Programmsteuerung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ProgrammsteuerungClosed_32.png";
    public const string GraphicCatElement16Programmsteuerung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ProgrammsteuerungElement_16.png";
    public const string GraphicCatElement32Programmsteuerung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ProgrammsteuerungElement_32.png";
    public const string GraphicCatFolderOpen16Programmsteuerung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ProgrammsteuerungOpen_16.png";
    public const string GraphicCatFolderOpen32Programmsteuerung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ProgrammsteuerungOpen_32.png";
    public const string GraphicCatFolderClosed16SchiebenRotieren = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/SchiebenRotierenClosed_16.png";
    public const string GraphicCatFolderClosed32SchiebenRotieren = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/SchiebenRotierenClosed_32.png";
    public const string GraphicCatElement16SchiebenRotieren = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/SchiebenRotierenElement_16.png";
    public const string GraphicCatElement32SchiebenRotieren = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/SchiebenRotierenElement_32.png";
    public const string GraphicCatFolderOpen16SchiebenRotieren = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/SchiebenRotierenOpen_16.png";
    public const string GraphicCatFolderOpen32SchiebenRotieren = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/SchiebenRotierenOpen_32.png";
    /// <summary>
    /// Umwandler, Vergleicher and Verschieben follow the same block layout. No category name here
    /// is a prefix of another, so a full constant name selects exactly one entry.
    /// </summary>
    public const string GraphicCatFolderClosed16Umwandler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/UmwandlerClosed_16.png";
    public const string GraphicCatFolderClosed32Umwandler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/UmwandlerClosed_32.png";
    public const string GraphicCatElement16Umwandler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/UmwandlerElement_16.png";
    public const string GraphicCatElement32Umwandler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/UmwandlerElement_32.png";
    public const string GraphicCatFolderOpen16Umwandler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/UmwandlerOpen_16.png";
    public const string GraphicCatFolderOpen32Umwandler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/UmwandlerOpen_32.png";
    public const string GraphicCatFolderClosed16Vergleicher = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VergleicherClosed_16.png";
    public const string GraphicCatFolderClosed32Vergleicher = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VergleicherClosed_32.png";
    public const string GraphicCatElement16Vergleicher = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VergleicherElement_16.png";
    public const string GraphicCatElement32Vergleicher = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VergleicherElement_32.png";
    public const string GraphicCatFolderOpen16Vergleicher = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VergleicherOpen_16.png";
    public const string GraphicCatFolderOpen32Vergleicher = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VergleicherOpen_32.png";
    public const string GraphicCatFolderClosed16Verschieben = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VerschiebenClosed_16.png";
    public const string GraphicCatFolderClosed32Verschieben = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VerschiebenClosed_32.png";
    public const string GraphicCatElement16Verschieben = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VerschiebenElement_16.png";
    public const string GraphicCatElement32Verschieben = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VerschiebenElement_32.png";
    public const string GraphicCatFolderOpen16Verschieben = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VerschiebenOpen_16.png";
    public const string GraphicCatFolderOpen32Verschieben = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/VerschiebenOpen_32.png";
    /// <summary>
    /// The umlaut is spelled out as ue in both the constant and the file name, so lookups must use
    /// Wortverknuepfung.
    /// </summary>
    public const string GraphicCatFolderClosed16Wortverknuepfung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/WortverknuepfungClosed_16.png";
    public const string GraphicCatFolderClosed32Wortverknuepfung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/WortverknuepfungClosed_32.png";
    public const string GraphicCatElement16Wortverknuepfung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/WortverknuepfungElement_16.png";
    public const string GraphicCatElement32Wortverknuepfung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/WortverknuepfungElement_32.png";
    public const string GraphicCatFolderOpen16Wortverknuepfung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/WortverknuepfungOpen_16.png";
    public const string GraphicCatFolderOpen32Wortverknuepfung = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/WortverknuepfungOpen_32.png";
    /// <summary>
    /// Zaehler likewise spells out the umlaut. Zeiten is the last category that follows the 16/32
    /// block pattern.
    /// </summary>
    public const string GraphicCatFolderClosed16Zaehler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZaehlerClosed_16.png";
    public const string GraphicCatFolderClosed32Zaehler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZaehlerClosed_32.png";
    public const string GraphicCatElement16Zaehler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZaehlerElement_16.png";
    public const string GraphicCatElement32Zaehler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZaehlerElement_32.png";
    public const string GraphicCatFolderOpen16Zaehler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZaehlerOpen_16.png";
    public const string GraphicCatFolderOpen32Zaehler = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZaehlerOpen_32.png";
    public const string GraphicCatFolderClosed16Zeiten = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZeitenClosed_16.png";
    public const string GraphicCatFolderClosed32Zeiten = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZeitenClosed_32.png";
    public const string GraphicCatElement16Zeiten = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZeitenElement_16.png";
    public const string GraphicCatElement32Zeiten = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZeitenElement_32.png";
    public const string GraphicCatFolderOpen16Zeiten = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZeitenOpen_16.png";
    public const string GraphicCatFolderOpen32Zeiten = "/Pelnolia.Icons;component/S7Code/S7GraphicCatalog/ZeitenOpen_32.png";
    /// <summary>
    /// The motion control entries break the pattern: they sit in the MotionControl folder, have
    /// only an Element kind and use sizes 16 and 48 instead of 16 and 32.
    /// </summary>
    public const string GraphicCatElement16MotionControl = "/Pelnolia.Icons;component/MotionControl/motioncontrol_achse_16.png";
    public const string GraphicCatElement48MotionControl = "/Pelnolia.Icons;component/MotionControl/motioncontrol_achse_48.png";

    #endregion

    #region project tree images

    /// <summary>
    /// FolderClose16 and FolderOpen16 use different files. ProjectClose16 and ProjectOpen16 below
    /// both hold Project_16.png, so both project states resolve to the same image.
    /// </summary>
    public const string FolderClose16 = "/Pelnolia.Icons;component/Basic/FolderClosed_16.png";
    public const string FolderOpen16 = "/Pelnolia.Icons;component/Basic/FolderOpen_16.png";
    public const string ProjectClose16 = "/Pelnolia.Icons;component/Basic/Project_16.png";
    public const string ProjectOpen16 = "/Pelnolia.Icons;component/Basic/Project_16.png";
    public const string DataBase16 = "/Pelnolia.Icons;component/Basic/Database_16.png";
    public const string Window16 = "/Pelnolia.Icons;component/Basic/Window_16.png";
    /// <summary>
    /// PanelDevice holds the same path as HmiPanel128, and DriveDevice the same path as
    /// DriveDevice48. Neither carries a size in its name.
    /// </summary>
    public const string PanelDevice = "/Pelnolia.Icons;component/Images/hmi_panel.png";
    public const string DriveDevice = "/Pelnolia.Icons;component/Basic/DriveDevice_48.png";
    /// <summary>
    /// Drive images use Name_Size with sizes 16, 48 and 128 in MotionControl/Drives.
    /// A1000Device_128 appears further down the list, and a lookup for "A1000Device" can return any
    /// of the three sizes.
    /// </summary>
    public const string A1000Device_16 = "/Pelnolia.Icons;component/MotionControl/Drives/a1000_16.png";
    public const string A1000Device_48 = "/Pelnolia.Icons;component/MotionControl/Drives/a1000_48.png";
    public const string U1000Device_16 = "/Pelnolia.Icons;component/MotionControl/Drives/u1000_16.png";
    public const string U1000Device_48 = "/Pelnolia.Icons;component/MotionControl/Drives/u1000_48.png";
    public const string U1000Device_128 = "/Pelnolia.Icons;component/MotionControl/Drives/u1000_128.png";
    public const string D1000Device_16 = "/Pelnolia.Icons;component/MotionControl/Drives/d1000_16.png";
    public const string D1000Device_48 = "/Pelnolia.Icons;component/MotionControl/Drives/d1000_48.png";
    public const string D1000Device_128 = "/Pelnolia.Icons;component/MotionControl/Drives/d1000_128.png";
    /// <summary>
    /// Only the GA700 files use upper case letters in their file names; the other drive files are
    /// lower case.
    /// </summary>
    public const string GA700Device_16 = "/Pelnolia.Icons;component/MotionControl/Drives/GA700_16.png";
    public const string GA700Device_48 = "/Pelnolia.Icons;component/MotionControl/Drives/GA700_48.png";
    public const string GA700Device_128 = "/Pelnolia.Icons;component/MotionControl/Drives/GA700_128.png";
    public const string R1000Device_16 = "/Pelnolia.Icons;component/MotionControl/Drives/r1000_16.png";
    public const string R1000Device_48 = "/Pelnolia.Icons;component/MotionControl/Drives/r1000_48.png";
    public const string R1000Device_128 = "/Pelnolia.Icons;component/MotionControl/Drives/r1000_128.png";
    public const string A1000Device_128 = "/Pelnolia.Icons;component/MotionControl/Drives/a1000_128.png";
    public const string V1000Device_16 = "/Pelnolia.Icons;component/MotionControl/Drives/v1000_16.png";
    public const string V1000Device_48 = "/Pelnolia.Icons;component/MotionControl/Drives/v1000_48.png";
    public const string V1000Device_128 = "/Pelnolia.Icons;component/MotionControl/Drives/v1000_128.png";
    /// <summary>
    /// Sigma5LinearDevice and Sigma5RotDevice differ after Sigma5. "Sigma5" alone can match six
    /// entries, while "Sigma5Rot" narrows the match to three, and "Sigma7" has its own three.
    /// </summary>
    public const string Sigma5LinearDevice_16 = "/Pelnolia.Icons;component/MotionControl/Drives/sigma5-linear_16.png";
    public const string Sigma5LinearDevice_48 = "/Pelnolia.Icons;component/MotionControl/Drives/sigma5-linear_48.png";
    public const string Sigma5LinearDevice_128 = "/Pelnolia.Icons;component/MotionControl/Drives/sigma5-linear_128.png";
    public const string Sigma5RotDevice_16 = "/Pelnolia.Icons;component/MotionControl/Drives/sigma5-rot_16.png";
    public const string Sigma5RotDevice_48 = "/Pelnolia.Icons;component/MotionControl/Drives/sigma5-rot_48.png";
    public const string Sigma5RotDevice_128 = "/Pelnolia.Icons;component/MotionControl/Drives/sigma5-rot_128.png";
    public const string Sigma7Device_16 = "/Pelnolia.Icons;component/MotionControl/Drives/sigma7_16.png";
    public const string Sigma7Device_48 = "/Pelnolia.Icons;component/MotionControl/Drives/sigma7_48.png";
    public const string Sigma7Device_128 = "/Pelnolia.Icons;component/MotionControl/Drives/sigma7_128.png";
    /// <summary>
    /// These three name the same files as SlioDeviceImage, SlioCpuDeviceImage and
    /// SlioCompactCpuDeviceImage, but in relative form. A lookup for "SlioCpu" can return
    /// SlioCpuDeviceImage or SlioCpuDevice, which differ only in that URI form.
    /// </summary>
    public const string SlioCouplerDevice = "/Pelnolia.Icons;component/Images/slio.png";
    public const string SlioCpuDevice = "/Pelnolia.Icons;component/Images/slioCpu.png";
    public const string SlioCompactCpuDevice = "/Pelnolia.Icons;component/Images/slioCompactCpu.png";
    /// <summary>
    /// The CPU component image exists only at 16, while the IO component has both 16 and 48.
    /// </summary>
    public const string CpuComponent16 = "/Pelnolia.Icons;component/Basic/CpuComponent_16.png";
    public const string IoComponent16 = "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
    public const string IoComponent48 = "/Pelnolia.Icons;component/Basic/IoComponent_48.png";
    public const string IoFolder16 = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
    public const string IoFolder48 = "/Pelnolia.Icons;component/Basic/IoFolder_48.png";
    public const string CpuFolder16 = "/Pelnolia.Icons;component/Basic/CpuFolder_16.png";
    public const string CpuFolder48 = "/Pelnolia.Icons;component/Basic/CpuFolder_48.png";
    /// <summary>
    /// The word order in the constant name (CpuSlio) is reversed in the file name (SlioCpuFolder),
    /// and CouplerSlioFolder below is reversed the same way, so searching paths by constant name
    /// can miss them.
    /// </summary>
    public const string CpuSlioFolder16 = "/Pelnolia.Icons;component/Basic/SlioCpuFolder_16.png";
    public const string CpuSlioFolder48 = "/Pelnolia.Icons;component/Basic/SlioCpuFolder_48.png";
    public const string CouplerSlioFolder16 = "/Pelnolia.Icons;component/Basic/SlioCouplerFolder_16.png";
    public const string CouplerSlioFolder48 = "/Pelnolia.Icons;component/Basic/SlioCouplerFolder_48.png";
    public const string Cpu200DeviceFolder16 = "/Pelnolia.Icons;component/Basic/cpuDevice200Folder_16.png";
    public const string Cpu200DeviceFolder48 = "/Pelnolia.Icons;component/Basic/cpuDevice200Folder_48.png";
    /// <summary>
    /// A lookup for "CpuDevice" can land on CpuDevice16, CpuDevice48, CpuDeviceSlio16/48,
    /// CpuDevice200V16/48 or any CpuDeviceMicro entry, since all share that prefix. The full name
    /// is needed to pick one.
    /// </summary>
    public const string CpuDevice16 = "/Pelnolia.Icons;component/Basic/CpuDevice_16.png";
    public const string CpuDevice48 = "/Pelnolia.Icons;component/Basic/CpuDevice_48.png";
    public const string CpuDeviceSlio16 = "/Pelnolia.Icons;component/Basic/CpuDeviceSlio_16.png";
    public const string CpuDeviceSlio48 = "/Pelnolia.Icons;component/Basic/CpuDeviceSlio_48.png";
    public const string CpuDevice200V16 = "/Pelnolia.Icons;component/Basic/CpuDevice200V_16.png";
    public const string CpuDevice200V48 = "/Pelnolia.Icons;component/Basic/CpuDevice200V_48.png";
    /// <summary>
    /// Micro PLC images are the only tree entries in the microPLC subfolder, and the micro CPU is
    /// the only tree set that also has a 32 size.
    /// </summary>
    public const string CpuDeviceMicro16 = "/Pelnolia.Icons;component/Basic/microPLC/MicroCpu_16.png";
    public const string CpuDeviceMicro32 = "/Pelnolia.Icons;component/Basic/microPLC/MicroCpu_32.png";
    public const string CpuDeviceMicro48 = "/Pelnolia.Icons;component/Basic/microPLC/MicroCpu_48.png";
    public const string CpuDeviceMicro128 = "/Pelnolia.Icons;component/Basic/microPLC/MicroCpu_128.png";
    public const string CpuMicroFolder16 = "/Pelnolia.Icons;component/Basic/microPLC/MicroCpuFolder_16.png";
    public const string CpuMicroFolder48 = "/Pelnolia.Icons;component/Basic/microPLC/MicroCpuFolder_48.png";
    public const string CpuMicroIo16 = "/Pelnolia.Icons;component/Basic/microPLC/MicroIo_16.png";
    public const string CpuMicroIo48 = "/Pelnolia.Icons;component/Basic/microPLC/MicroIo_48.png";
    public const string CpuMicroIoFolder16 = "/Pelnolia.Icons;component/Basic/microPLC/MicroIoFolder_16.png";
    public const string CpuMicroIoFolder48 = "/Pelnolia.Icons;component/Basic/microPLC/MicroIoFolder_48.png";
    public const string CpuMicroSerial16 = "/Pelnolia.Icons;component/Basic/microPLC/MicroSerial_16.png";
    public const string CpuMicroSerial48 = "/Pelnolia.Icons;component/Basic/microPLC/MicroSerial_48.png";
    public const string CpuMicroSerialFolder16 = "/Pelnolia.Icons;component/Basic/microPLC/MicroSerialFolder_16.png";
    public const string CpuMicroSerialFolder48 = "/Pelnolia.Icons;component/Basic/microPLC/MicroSerialFolder_48.png";
    /// <summary>
    /// DriveDevice16 and DriveDevice48 are the sized forms of the device image, and DriveDevice48
    /// repeats the path held by DriveDevice.
    /// </summary>
    public const string DriveDevice16 = "/Pelnolia.Icons;component/Basic/DriveDevice_16.png";
    public const string DriveDevice48 = "/Pelnolia.Icons;component/Basic/DriveDevice_48.png";
    public const string DriveFolder16 = "/Pelnolia.Icons;component/Basic/DriveFolder_16.png";
    public const string DriveFolder48 = "/Pelnolia.Icons;component/Basic/DriveFolder_48.png";
    /// <summary>
    /// Each fieldbus family has a folder at 16 and 48, and EtherCAT, Profibus and Profinet each add
    /// a 16 Configuration entry whose file name uses the short forms Ec, Dp and Pn.
    /// </summary>
    public const string GeneralFieldbusFolder16 = "/Pelnolia.Icons;component/Basic/GeneralFieldbusFolder_16.png";
    public const string GeneralFieldbusFolder48 = "/Pelnolia.Icons;component/Basic/GeneralFieldbusFolder_48.png";
    public const string EtherCATFolder16 = "/Pelnolia.Icons;component/Basic/EtherCATFolder_16.png";
    public const string EtherCATFolder48 = "/Pelnolia.Icons;component/Basic/EtherCATFolder_48.png";
    public const string EtherCATConfiguration16 = "/Pelnolia.Icons;component/Basic/EcConfiguration_16.png";
    public const string ProfibusFolder16 = "/Pelnolia.Icons;component/Basic/ProfibusFolder_16.png";
    public const string ProfibusFolder48 = "/Pelnolia.Icons;component/Basic/ProfibusFolder_48.png";
    public const string ProfibusConfiguration16 = "/Pelnolia.Icons;component/Basic/DpConfiguration_16.png";
    public const string ProfinetFolder16 = "/Pelnolia.Icons;component/Basic/ProfinetFolder_16.png";
    public const string ProfinetConfiguration16 = "/Pelnolia.Icons;component/Basic/PnConfiguration_16.png";
    public const string ProfinetFolder48 = "/Pelnolia.Icons;component/Basic/ProfinetFolder_48.png";
    /// <summary>
    /// "Gsd" as a lookup prefix matches the GsdDevice and GsdFolder entries and also the
    /// GsdmlDevice and GsdmlFolder entries, because Gsdml begins with Gsd. "GsdDevice" is the
    /// shortest prefix that excludes the GSDML ones.
    /// </summary>
    public const string GsdDevice16 = "/Pelnolia.Icons;component/Basic/GSD16.png";
    public const string GsdDevice48 = "/Pelnolia.Icons;component/Basic/GSD48.png";
    public const string GsdFolder16 = "/Pelnolia.Icons;component/Basic/GsdFolder_16.png";
    public const string GsdFolder48 = "/Pelnolia.Icons;component/Basic/GsdFolder_48.png";
    /// <summary>
    /// ESI device files, ESI16.png and ESI48.png, carry the size with no underscore, like the GSD
    /// and GSDML device files. Their folder files use _16 and _48.
    /// </summary>
    public const string EsiDevice16 = "/Pelnolia.Icons;component/Basic/ESI16.png";
    public const string EsiDevice48 = "/Pelnolia.Icons;component/Basic/ESI48.png";
    public const string EsiFolder16 = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
    public const string EsiFolder48 = "/Pelnolia.Icons;component/Basic/EsiFolder_48.png";
    public const string GsdmlDevice16 = "/Pelnolia.Icons;component/Basic/GSDML16.png";
    public const string GsdmlDevice48 = "/Pelnolia.Icons;component/Basic/GSDML48.png";
    public const string GsdmlFolder16 = "/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
    public const string GsdmlFolder48 = "/Pelnolia.Icons;component/Basic/GsdmlFolder_48.png";
    /// <summary>
    /// Library folder images come from the S7Code folder rather than Basic, although they sit among
    /// the tree images.
    /// </summary>
    public const string LibraryFolder16 = "/Pelnolia.Icons;component/S7Code/Folder_Library_16.png";
    public const string LibraryFolder48 = "/Pelnolia.Icons;component/S7Code/Folder_Library_48.png";
    public const string CouplerSlio16 = "/Pelnolia.Icons;component/Basic/CouplerSlio_16.png";
    public const string CouplerSlio48 = "/Pelnolia.Icons;component/Basic/CouplerSlio_48.png";
    /// <summary>
    /// The 200V coupler images are in their own Basic/200V subfolder, with a file name,
    /// CouplerDevice200V, that differs from the constant name.
    /// </summary>
    public const string Coupler200V16 = "/Pelnolia.Icons;component/Basic/200V/CouplerDevice200V_16.png";
    public const string Coupler200V48 = "/Pelnolia.Icons;component/Basic/200V/CouplerDevice200V_48.png";
    public const string Port16 = "/Pelnolia.Icons;component/Basic/Port_16.png";
    public const string Port48 = "/Pelnolia.Icons;component/Basic/Port_48.png";
    /// <summary>
    /// The constant names say Cpu while the files say Plc, so
    /// FindConstantValue("PlcAddressOverview") does not find these two.
    /// </summary>
    public const string CpuAddressOverview16 = "/Pelnolia.Icons;component/Basic/PlcAddressOverview_16.png";
    public const string CpuAddressOverview48 = "/Pelnolia.Icons;component/Basic/PlcAddressOverview_48.png";

    #endregion

    #region code unit images

    /// <summary>
    /// Code unit images use CodeUnit plus a kind plus a size, with a V-prefixed kind (VOB, VFB,
    /// VFC, VDB, VDI, VSFB, VSFC) beside most plain kinds, and UDT has no V partner. Because the V
    /// sits before the kind, "CodeUnitFB" never matches CodeUnitVFB16. "CodeUnitF" matches the
    /// Folder, FB and FC entries, and "CodeUnitSF" matches both SFB and SFC.
    /// </summary>
    public const string CodeUnitFolder16 = "/Pelnolia.Icons;component/S7Code/FolderCodeUnits_16.png";
    public const string CodeUnitSysFolder16 = "/Pelnolia.Icons;component/S7Code/Folder_S_Library_16.png";
    public const string CodeUnitOB16 = "/Pelnolia.Icons;component/S7Code/CodeUnitOB_16.png";
    public const string CodeUnitVOB16 = "/Pelnolia.Icons;component/S7Code/CodeUnitVOB_16.png";
    public const string CodeUnitFB16 = "/Pelnolia.Icons;component/S7Code/CodeUnitFB_16.png";
    public const string CodeUnitVFB16 = "/Pelnolia.Icons;component/S7Code/CodeUnitVFB_16.png";
    public const string CodeUnitFC16 = "/Pelnolia.Icons;component/S7Code/CodeUnitFC_16.png";
    public const string CodeUnitVFC16 = "/Pelnolia.Icons;component/S7Code/CodeUnitVFC_16.png";
    public const string CodeUnitDB16 = "/Pelnolia.Icons;component/S7Code/CodeUnitDB_16.png";
    public const string CodeUnitVDB16 = "/Pelnolia.Icons;component/S7Code/CodeUnitVDB_16.png";
    public const string CodeUnitDI16 = "/Pelnolia.Icons;component/S7Code/CodeUnitDI_16.png";
    public const string CodeUnitVDI16 = "/Pelnolia.Icons;component/S7Code/CodeUnitVDI_16.png";
    public const string CodeUnitUDT16 = "/Pelnolia.Icons;component/S7Code/CodeUnitUDT_16.png";
    public const string CodeUnitSFB16 = "/Pelnolia.Icons;component/S7Code/CodeUnitSFB_16.png";
    public const string CodeUnitVSFB16 = "/Pelnolia.Icons;component/S7Code/CodeUnitVSFB_16.png";
    public const string CodeUnitSFC16 = "/Pelnolia.Icons;component/S7Code/CodeUnitSFC_16.png";
    public const string CodeUnitVSFC16 = "/Pelnolia.Icons;component/S7Code/CodeUnitVSFC_16.png";
    /// <summary>
    /// Linked variants put Linked before the kind in the constant name but after it in the file
    /// name, as in CodeUnitSFB_Linked_16.png.
    /// </summary>
    public const string CodeUnitLinkedSFB16 = "/Pelnolia.Icons;component/S7Code/CodeUnitSFB_Linked_16.png";
    public const string CodeUnitLinkedSFC16 = "/Pelnolia.Icons;component/S7Code/CodeUnitSFC_Linked_16.png";
    /// <summary>
    /// The 48 set repeats the 16 set entry for entry, except that there is no 48 counterpart for
    /// CodeUnitSysFolder16.
    /// </summary>
    public const string CodeUnitFolder48 = "/Pelnolia.Icons;component/S7Code/FolderCodeUnits_48.png";
    public const string CodeUnitOB48 = "/Pelnolia.Icons;component/S7Code/CodeUnitOB_48.png";
    public const string CodeUnitVOB48 = "/Pelnolia.Icons;component/S7Code/CodeUnitVOB_48.png";
    public const string CodeUnitFB48 = "/Pelnolia.Icons;component/S7Code/CodeUnitFB_48.png";
    public const string CodeUnitVFB48 = "/Pelnolia.Icons;component/S7Code/CodeUnitVFB_48.png";
    public const string CodeUnitFC48 = "/Pelnolia.Icons;component/S7Code/CodeUnitFC_48.png";
    public const string CodeUnitVFC48 = "/Pelnolia.Icons;component/S7Code/CodeUnitVFC_48.png";
    public const string CodeUnitDB48 = "/Pelnolia.Icons;component/S7Code/CodeUnitDB_48.png";
    public const string CodeUnitVDB48 = "/Pelnolia.Icons;component/S7Code/CodeUnitVDB_48.png";
    public const string CodeUnitDI48 = "/Pelnolia.Icons;component/S7Code/CodeUnitDI_48.png";
    public const string CodeUnitVDI48 = "/Pelnolia.Icons;component/S7Code/CodeUnitVDI_48.png";
    public const string CodeUnitUDT48 = "/Pelnolia.Icons;component/S7Code/CodeUnitUDT_48.png";
    public const string CodeUnitSFB48 = "/Pelnolia.Icons;component/S7Code/CodeUnitSFB_48.png";
    public const string CodeUnitVSFB48 = "/Pelnolia.Icons;component/S7Code/CodeUnitVSFB_48.png";
    public const string CodeUnitSFC48 = "/Pelnolia.Icons;component/S7Code/CodeUnitSFC_48.png";
    public const string CodeUnitVSFC48 = "/Pelnolia.Icons;component/S7Code/CodeUnitVSFC_48.png";
    public const string CodeUnitLinkedSFB48 = "/Pelnolia.Icons;component/S7Code/CodeUnitSFB_Linked_48.png";
    public const string CodeUnitLinkedSFC48 = "/Pelnolia.Icons;component/S7Code/CodeUnitSFC_Linked_48.png";
    /// <summary>
    /// SymbolTable16 and SystemSymbolTable16 differ in prefix, so "SymbolTable" does not reach the
    /// system table entries. FolderSymbolTables likewise starts with Folder and is found only by
    /// its own prefix.
    /// </summary>
    public const string SymbolTable16 = "/Pelnolia.Icons;component/S7Code/SymbolTable_16.png";
    public const string SymbolTable48 = "/Pelnolia.Icons;component/S7Code/SymbolTable_48.png";
    public const string AllVariablesView16 = "/Pelnolia.Icons;component/S7Code/AllVariablesView_16.png";
    public const string AllVariablesView48 = "/Pelnolia.Icons;component/S7Code/AllVariablesView_48.png";
    public const string SystemSymbolTable16 = "/Pelnolia.Icons;component/S7Code/SystemSymbolTable_16.png";
    public const string SystemSymbolTable48 = "/Pelnolia.Icons;component/S7Code/SystemSymbolTable_48.png";
    public const string FolderSymbolTables16 = "/Pelnolia.Icons;component/S7Code/FolderSymbolTables_16.png";
    public const string FolderSymbolTables48 = "/Pelnolia.Icons;component/S7Code/FolderSymbolTables_48.png";
    /// <summary>
    /// "WatchTable" matches WatchTable16 and WatchTable48 only, since the folder entries begin with
    /// FolderWatchTables.
    /// </summary>
    public const string WatchTable16 = "/Pelnolia.Icons;component/S7Code/WatchTable_16.png";
    public const string WatchTable48 = "/Pelnolia.Icons;component/S7Code/WatchTable_48.png";
    public const string FolderWatchTables16 = "/Pelnolia.Icons;component/S7Code/FolderWatchTables_16.png";
    public const string FolderWatchTables48 = "/Pelnolia.Icons;component/S7Code/FolderWatchTables_48.png";

    #endregion

    #region output and environment images

    /// <summary>
    /// "Output" as a lookup prefix matches these two and also OutputProgramEnvironment16 and every
    /// OutputConsistency entry, so the size suffix is needed to get one of the plain output images.
    /// </summary>
    public const string Output16 = "/Pelnolia.Icons;component/Basic/Output_16.png";
    public const string Output48 = "/Pelnolia.Icons;component/Basic/Output_48.png";
    /// <summary>
    /// Preferences files carry an extra _1 in their names (preferences_1_16.png), which does not
    /// appear in the constant name.
    /// </summary>
    public const string Preferences16 = "/Pelnolia.Icons;component/Basic/preferences_1_16.png";
    public const string Preferences48 = "/Pelnolia.Icons;component/Basic/preferences_1_48.png";
    public const string Picture16 = "/Pelnolia.Icons;component/Basic/picture_16.png";
    public const string Picture48 = "/Pelnolia.Icons;component/Basic/picture_48.png";
    public const string ColorChooser16 = "/Pelnolia.Icons;component/Basic/Color_chooser_16.png";
    public const string ColorChooser48 = "/Pelnolia.Icons;component/Basic/Color_chooser_48.png";
    /// <summary>
    /// The program environment entry exists only at 16, and its file name, Programmierfehler, is
    /// unrelated to the constant name.
    /// </summary>
    public const string OutputProgramEnvironment16 = "/Pelnolia.Icons;component/Basic/Programmierfehler_16.png";
    /// <summary>
    /// Consistency state images share the Environment folder with suffixes Error, Warning, OK, New,
    /// Run and AutoCorrect. The Auto entries map to the AutoCorrect files.
    /// </summary>
    public const string OutputConsistency16 = "/Pelnolia.Icons;component/Environment/Consistency_16.png";
    public const string OutputConsistency48 = "/Pelnolia.Icons;component/Environment/Consistency_48.png";
    public const string OutputConsistencyError16 = "/Pelnolia.Icons;component/Environment/Consistency_Error_16.png";
    public const string OutputConsistencError48 = "/Pelnolia.Icons;component/Environment/Consistency_Error_48.png";
    public const string OutputConsistencyWarning16 = "/Pelnolia.Icons;component/Environment/Consistency_Warning_16.png";
    public const string OutputConsistencyWarning48 = "/Pelnolia.Icons;component/Environment/Consistency_Warning_48.png";
    public const string OutputConsistencyOK16 = "/Pelnolia.Icons;component/Environment/Consistency_OK_16.png";
    public const string OutputConsistencyOK48 = "/Pelnolia.Icons;component/Environment/Consistency_OK_48.png";
    public const string OutputConsistencyNew16 = "/Pelnolia.Icons;component/Environment/Consistency_New_16.png";
    public const string OutputConsistencyNew48 = "/Pelnolia.Icons;component/Environment/Consistency_New_48.png";
    public const string OutputConsistencyRun16 = "/Pelnolia.Icons;component/Environment/Consistency_Run_16.png";
    public const string OutputConsistencyRun48 = "/Pelnolia.Icons;component/Environment/Consistency_Run_48.png";
    public const string OutputConsistencyAuto16 = "/Pelnolia.Icons;component/Environment/Consistency_AutoCorrect_16.png";
    public const string OutputConsistencyAuto48 = "/Pelnolia.Icons;component/Environment/Consistency_AutoCorrect_48.png";
    /// <summary>
    /// FilterAll has no size in its name. Its file, ActiveItemGray16.png, carries the size without
    /// an underscore.
    /// </summary>
    public const string FilterAll = "/Pelnolia.Icons;component/Basic/ActiveItemGray16.png";
    /// <summary>
    /// GoTo images are in Environment. Wizard images below are in Basic, both at 16 and 48.
    /// </summary>
    public const string GoTo16 = "/Pelnolia.Icons;component/Environment/GoTo_16.png";
    public const string GoTo48 = "/Pelnolia.Icons;component/Environment/GoTo_48.png";
    public const string Wizard16 = "/Pelnolia.Icons;component/Basic/Wizard_16.png";
    public const string Wizard48 = "/Pelnolia.Icons;component/Basic/Wizard_48.png";
    /// <summary>
    /// Document entries use Dokument, DokumentClosed and DokumentOpen files in Environment.
    /// "Dokument" as a lookup prefix reaches only Dokument16 and Dokument48, because the folder
    /// variants begin with FolderDokument.
    /// </summary>
    public const string Dokument16 = "/Pelnolia.Icons;component/Environment/Dokument_16.png";
    public const string Dokument48 = "/Pelnolia.Icons;component/Environment/Dokument_48.png";
    public const string FolderDokumentClosed16 = "/Pelnolia.Icons;component/Environment/DokumentClosed_16.png";
    public const string FolderDokumentClosed48 = "/Pelnolia.Icons;component/Environment/DokumentClosed_48.png";
    public const string FolderDokumentOpen16 = "/Pelnolia.Icons;component/Environment/DokumentOpen_16.png";
    public const string FolderDokumentOpen48 = "/Pelnolia.Icons;component/Environment/DokumentOpen_48.png";

    #endregion

    #region tree item state images

    /// <summary>
    /// Tree item state images exist only at 16, and several reuse files from elsewhere:
    /// TREEITEM_BUSY is the Changed image, TREEITEM_NEW the Added image and TREEITEM_STANDBY the
    /// monitoring Pause image.
    /// </summary>
    public const string TREEITEM_ONLINE = "/Pelnolia.Icons;component/Connectivity/Online_16.png";
    public const string TREEITEM_STANDBY = "/Pelnolia.Icons;component/S7Code/Monitoring/Pause_16.png";
    /// <summary>
    /// Run and stop use the PLCStart and PLCStop files from Connectivity. "TREEITEM_ST" matches
    /// both TREEITEM_STANDBY and TREEITEM_STOP, so full names are needed.
    /// </summary>
    public const string TREEITEM_RUN = "/Pelnolia.Icons;component/Connectivity/PLCStart_16.png";
    public const string TREEITEM_STOP = "/Pelnolia.Icons;component/Connectivity/PLCStop_16.png";
    public const string TREEITEM_BUSY = "/Pelnolia.Icons;component/Environment/Changed_16.png";
    public const string TREEITEM_NEW = "/Pelnolia.Icons;component/Environment/Added_16.png";
    public const string TREEITEM_DELETE = "/Pelnolia.Icons;component/Environment/Removed_16.png";
    public const string TREEITEM_ERROR = "/Pelnolia.Icons;component/Environment/ConfigError_16.png";
    public const string TREEITEM_WARNING = "/Pelnolia.Icons;component/Environment/Inconsistence_16.png";
    /// <summary>
    /// Compare results use the green and red status images from Basic. "TREEITEM_CO" matches these
    /// and also the two CONSISTENCY entries.
    /// </summary>
    public const string TREEITEM_COMPARE_EQUAL = "/Pelnolia.Icons;component/Basic/Status_Green_16.png";
    public const string TREEITEM_COMPARE_DIFFERENT = "/Pelnolia.Icons;component/Basic/Status_Red_16.png";
    /// <summary>
    /// TREEITEM_SUB_CHANGED_ADD, _ALERT and _ERROR hold the same paths as TREEITEM_NEW,
    /// TREEITEM_WARNING and TREEITEM_ERROR, and only _LOCKED has its own file. A lookup for
    /// "TREEITEM_SUB" may return any of the four.
    /// </summary>
    public const string TREEITEM_SUB_CHANGED_ADD = "/Pelnolia.Icons;component/Environment/Added_16.png";
    public const string TREEITEM_SUB_CHANGED_ALERT = "/Pelnolia.Icons;component/Environment/Inconsistence_16.png";
    public const string TREEITEM_SUB_CHANGED_LOCKED = "/Pelnolia.Icons;component/Environment/Locked_16.png";
    public const string TREEITEM_SUB_CHANGED_ERROR = "/Pelnolia.Icons;component/Environment/ConfigError_16.png";
    /// <summary>
    /// BT and CU entries alternate, with one of each for STANDBY, RUN, STOP and ERR, all in S7Code.
    /// "TREEITEM_BT" matches the four BT entries and never TREEITEM_BUSY.
    /// </summary>
    public const string TREEITEM_BT_STANDBY = "/Pelnolia.Icons;component/S7Code/BTOnlineStandby_16.png";
    public const string TREEITEM_CU_STANDBY = "/Pelnolia.Icons;component/S7Code/CodeUnitOnlineStandby_16.png";
    public const string TREEITEM_BT_RUN = "/Pelnolia.Icons;component/S7Code/BTOnlineRun_16.png";
    public const string TREEITEM_CU_RUN = "/Pelnolia.Icons;component/S7Code/CodeUnitOnlineRun_16.png";
    public const string TREEITEM_BT_STOP = "/Pelnolia.Icons;component/S7Code/BTOnlineStop_16.png";
    public const string TREEITEM_CU_STOP = "/Pelnolia.Icons;component/S7Code/CodeUnitOnlineStop_16.png";
    public const string TREEITEM_BT_ERR = "/Pelnolia.Icons;component/S7Code/BTOnlineError_16.png";
    public const string TREEITEM_CU_ERR = "/Pelnolia.Icons;component/S7Code/CodeUnitOnlineError_16.png";
    /// <summary>
    /// These two hold the same paths as OutputConsistencyError16 and OutputConsistencyWarning16, so
    /// all four resolve to two files.
    /// </summary>
    public const string TREEITEM_CONSISTENCY_ERROR = "/Pelnolia.Icons;component/Environment/Consistency_Error_16.png";
    public const string TREEITEM_CONSISTENCY_WARNING = "/Pelnolia.Icons;component/Environment/Consistency_Warning_16.png";

    #endregion

    #region datatype images

    /// <summary>
    /// Data type images exist only at 16 and have no size in their constant names. A lookup for
    /// "DATATYPE_" can return any of the five.
    /// </summary>
    public const string DATATYPE_UNKNOWN = "/Pelnolia.Icons;component/S7Code/S7Datatypes/Unknown_16.png";
    public const string DATATYPE_ELEMENTAR = "/Pelnolia.Icons;component/S7Code/S7Datatypes/Elementar_16.png";
    public const string DATATYPE_COMBINE = "/Pelnolia.Icons;component/S7Code/S7Datatypes/Combine_16.png";
    public const string DATATYPE_PARAMETER = "/Pelnolia.Icons;component/S7Code/S7Datatypes/Parameter_16.png";
    public const string DATATYPE_TIME = "/Pelnolia.Icons;component/S7Code/S7Datatypes/Time_16.png";

    #endregion

    #region hmi images

    /// <summary>
    /// HMI panel images come in plain and Movicon variants. The 16 and 48 sizes live under
    /// HMI/Device, while the 128 sizes live in Images, and HmiPanel128 uses hmi_panel.png, the same
    /// file as PanelDevice.
    /// </summary>
    public const string HmiPanel16 = "/Pelnolia.Icons;component/HMI/Device/Device_Panel_16.png";
    public const string HmiMoviconPanel16 = "/Pelnolia.Icons;component/HMI/Device/Movicon_Device_Panel_16.png";
    public const string HmiPanel48 = "/Pelnolia.Icons;component/HMI/Device/Device_Panel_48.png";
    public const string HmiMoviconPanel48 = "/Pelnolia.Icons;component/HMI/Device/Movicon_Device_Panel_48.png";
    public const string HmiMoviconPanel128 = "/Pelnolia.Icons;component/Images/Movicon_Device_Panel_128.png";
    public const string HmiPanel128 = "/Pelnolia.Icons;component/Images/hmi_panel.png";
    /// <summary>
    /// Resource actions are joined by an underscore, so "HmiResource_" matches only the five action
    /// variants, while "HmiResource" also matches HmiResource16.
    /// </summary>
    public const string HmiResource16 = "/Pelnolia.Icons;component/HMI/Resource/Resource_16.png";
    public const string HmiResource_Add16 = "/Pelnolia.Icons;component/HMI/Resource/Resource_Add_16.png";
    public const string HmiResource_Delete16 = "/Pelnolia.Icons;component/HMI/Resource/Resource_Delete_16.png";
    public const string HmiResource_Export16 = "/Pelnolia.Icons;component/HMI/Resource/Resource_Export_16.png";
    public const string HmiResource_Image16 = "/Pelnolia.Icons;component/HMI/Resource/Resource_Image_16.png";
    public const string HmiResource_SVG16 = "/Pelnolia.Icons;component/HMI/Resource/Resource_SVG_16.png";
    public const string HmiTranslations16 = "/Pelnolia.Icons;component/HMI/Translations/Translations_16.png";
    /// <summary>
    /// "HmiEnum" matches both HmiEnum16 and HmiEnumList16, because the list entry's name begins
    /// with the single entry's prefix.
    /// </summary>
    public const string HmiEnumList16 = "/Pelnolia.Icons;component/HMI/Enums/Enumlist_16.png";
    public const string HmiEnum16 = "/Pelnolia.Icons;component/HMI/Enums/Enum_16.png";
    /// <summary>
    /// "HmiDisplay" matches Display16, the Export, Import and Start variants, and also
    /// HmiDisplayFolder16 and HmiDisplayFolder48.
    /// </summary>
    public const string HmiDisplay16 = "/Pelnolia.Icons;component/HMI/Display/Display_16.png";
    public const string HmiDisplay_Export16 = "/Pelnolia.Icons;component/HMI/Display/Display_Export_16.png";
    public const string HmiDisplay_Import16 = "/Pelnolia.Icons;component/HMI/Display/Display_Import_16.png";
    public const string HmiDisplay_Start16 = "/Pelnolia.Icons;component/HMI/Display/Display_Start_16.png";
    /// <summary>
    /// The rotation toolbar icons cover 0 to 360 in steps of 90, with 0 and 360 as separate files.
    /// Each full name is unique, while "HmiRotate" matches all five.
    /// </summary>
    public const string HmiRotate0_16 = "/Pelnolia.Icons;component/HMI/Display/ToolBar/ToolBar_Rotate_0_16.png";
    public const string HmiRotate90_16 = "/Pelnolia.Icons;component/HMI/Display/ToolBar/ToolBar_Rotate_90_16.png";
    public const string HmiRotate180_16 = "/Pelnolia.Icons;component/HMI/Display/ToolBar/ToolBar_Rotate_180_16.png";
    public const string HmiRotate270_16 = "/Pelnolia.Icons;component/HMI/Display/ToolBar/ToolBar_Rotate_270_16.png";
    public const string HmiRotate360_16 = "/Pelnolia.Icons;component/HMI/Display/ToolBar/ToolBar_Rotate_360_16.png";
    public const string HmiDisplayFolder16 = "/Pelnolia.Icons;component/HMI/DisplayFolder/DisplayFolder_16.png";
    public const string HmiDisplayFolder48 = "/Pelnolia.Icons;component/HMI/DisplayFolder/DisplayFolder_48.png";
    /// <summary>
    /// HmiLibraryItem48 is the only HMI entry written as an absolute pack URI, and it has no 16
    /// counterpart.
    /// </summary>
    public const string HmiLibraryItem48 = "pack://application:,,,/Pelnolia.Icons;component/HMI/Library/HmiLibrary_48.png";
    /// <summary>
    /// The HMI project images come from HMI/Project and are separate from ProjectClose16 and
    /// ProjectOpen16, which come from Basic.
    /// </summary>
    public const string HmiProject16 = "/Pelnolia.Icons;component/HMI/Project/Project_16.png";
    public const string HmiMoviconProject16 = "/Pelnolia.Icons;component/HMI/Project/Movicon_Project_16.png";

    #endregion

    /// <summary>
    /// PlcAnalyzer sits outside any region and has no size in its name, though its file carries
    /// _16. A lookup for "PlcAnalyzer" reaches only this entry, because the only other Plc text, in
    /// the address overview entries, appears in file names, not constant names.
    /// </summary>
    public const string PlcAnalyzer = "/Pelnolia.Icons;component/PlcAnalyzer/PlcAnalyzerTool_16.png";
  }
}
