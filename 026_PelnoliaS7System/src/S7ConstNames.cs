using System.Xml;

namespace Pelnolia.S7System;

/// <summary>
/// Klasse mit allen Konstanten für den S7-System InterfaceKomponente
/// </summary>
public static class S7ConstNames
{
    #region Allgemeines

    /// <summary>
    /// Integer mit Wert 2^30.
    /// </summary>
    public const int BIT30 = 1073741824;

    /// <summary>
    /// IEC-Blocknummern Offset.
    /// </summary>
    public const int IEC_BLOCKNUMBER_OFFSET = 60000;

    /// <summary>
    /// Kontante für die Codeeinheit.
    /// </summary>
    public const string CODE_UNIT = "codeUnit";

    /// <summary>
    /// Konstante für die Symboltabelle.
    /// </summary>
    public const string SYMBOL_TABLE = "SymbolTable";

    /// <summary>
    /// Konstante für die Code.
    /// </summary>
    public const string CODE = "code";

    /// <summary>
    /// Konstante für das Netzwerk.
    /// </summary>
    public const string NETWORK = "network";

    /// <summary>
    /// Konstante für AWL.
    /// </summary>
    public const string AWL_CODE = "AWL";

    /// <summary>
    /// Konstante für SCL.
    /// </summary>
    public const string SCL_CODE = "SCL";

    /// <summary>
    /// Xml-Root für den Variablenbereich.
    /// </summary>
    public const string VARIABLES = "variables";

    /// <summary>
    /// XML name used for a library folder node.
    /// </summary>
    public const string LIBRARY_FOLDER_NAME = "libraryFolder";

    /// <summary>
    /// Konstante für eine IEC-Codeeinheit.
    /// </summary>
    public const string IEC_FAMILY_IDENT = "IEC";

    /// <summary>
    /// Konstante für das Attribut Synatx je Konfigurationseinstellung .
    /// </summary>
    public const string CONFIG_SYNTAX_ATTRIB = "active";

    #endregion

    #region Codeeinheitencode

    /// <summary>
    /// Konstante für OB-Baustein.
    /// </summary>
    public const string CODE_UNIT_OB = "OB";

    /// <summary>
    /// Konstante für einen virtuellen OB-Baustein.
    /// </summary>
    public const string CODE_UNIT_VOB = "VOB";

    /// <summary>
    /// Konstante für FB-Baustein.
    /// </summary>
    public const string CODE_UNIT_FB = "FB";

    /// <summary>
    /// Konstante für einen virtuellen FB-Baustein.
    /// </summary>
    public const string CODE_UNIT_VFB = "VFB";

    /// <summary>
    /// Konstante für DB-Baustein.
    /// </summary>
    public const string CODE_UNIT_DB = "DB";

    /// <summary>
    /// Konstante für einen virtuellen DB-Baustein.
    /// </summary>
    public const string CODE_UNIT_VDB = "VDB";

    /// <summary>
    /// Konstante für DI-Baustein.
    /// </summary>
    public const string CODE_UNIT_DI = "DI";

    /// <summary>
    /// Konstante für einen virtuellen DI-Baustein.
    /// </summary>
    public const string CODE_UNIT_VDI = "VDI";

    /// <summary>
    /// Konstante für UDT-Baustein.
    /// </summary>
    public const string CODE_UNIT_UDT = "UDT";

    /// <summary>
    /// Konstante für SDB-Baustein.
    /// </summary>
    public const string CODE_UNIT_SDB = "SDB";

    /// <summary>
    /// Konstante für FC-Baustein.
    /// </summary>
    public const string CODE_UNIT_FC = "FC";

    /// <summary>
    /// Konstante für einen virtuellen FC-Baustein.
    /// </summary>
    public const string CODE_UNIT_VFC = "VFC";

    /// <summary>
    /// Konstante für SFC-Baustein.
    /// </summary>
    public const string CODE_UNIT_SFC = "SFC";

    /// <summary>
    /// Konstante für einen virtuellen SFC-Baustein.
    /// </summary>
    public const string CODE_UNIT_VSFC = "VSFC";

    /// <summary>
    /// Konstante für SFB-Baustein.
    /// </summary>
    public const string CODE_UNIT_SFB = "SFB";

    /// <summary>
    /// Konstante für einen virtuellen SFB-Baustein.
    /// </summary>
    public const string CODE_UNIT_VSFB = "VSFB";

    #endregion

    #region CodeDeklaration

    /// <summary>
    /// Data type keywords for block parameters as they appear in declarations. Comparisons
    /// elsewhere are by exact text.
    /// </summary>
    public const string DT_BLOCK_POINTER = "BLOCK_POINTER";
    public const string DT_BLOCK_OB = "BLOCK_OB";
    public const string DT_BLOCK_FB = "BLOCK_FB";
    public const string DT_BLOCK_FC = "BLOCK_FC";
    public const string DT_BLOCK_DB = "BLOCK_DB";
    public const string DT_BLOCK_UDT = "BLOCK_UDT";
    public const string DT_BLOCK_SDB = "BLOCK_SDB";
    public const string DT_BLOCK_SFB = "BLOCK_SFB";
    public const string DT_BLOCK_SFC = "BLOCK_SFC";

    public const string DT_BOOL = "BOOL";

    /// <summary>
    /// Konstante für die Variablenart: sichbar.
    /// </summary>
    public const string DT_VIEW = "AT";

    /// <summary>
    /// Konstante für die Variablenart: Eingabevariable.
    /// </summary>
    public const string VAR_GROUP_IN = "IN";

    /// <summary>
    /// Konstante für die Variablenart: Ausgabevariable.
    /// </summary>
    public const string VAR_GROUP_OUT = "OUT";

    /// <summary>
    /// Konstante für die Variablenart: Eingabe-Ausgabe-Variable.
    /// </summary>
    public const string VAR_GROUP_IN_OUT = "IN_OUT";

    /// <summary>
    /// Konstante für die Variablenart: statische Variable.
    /// </summary>
    public const string VAR_GROUP_STATIC = "STAT";

    /// <summary>
    /// Konstante für die Variablenart: temporäre Variable.
    /// </summary>
    public const string VAR_GROUP_TEMP = "TEMP";

    /// <summary>
    /// Konstante für die Variablenart: lokal.
    /// </summary>
    public const string VAR_GROUP_VAR = "VAR";

    /// <summary>
    /// Konstante für die Variablenart: Rückgabewert.
    /// </summary>
    public const string VAR_GROUP_RETURN = "RETURN";

    /// <summary>
    /// Konstante für die Variablenart: Konstante.
    /// </summary>
    public const string VAR_GROUP_CONST = "CONST";

    /// <summary>
    /// Konstante für die Variablenart: Label.
    /// </summary>
    public const string VAR_GROUP_LABEL = "LABEL";

    /// <summary>
    /// Konstante für das Attribut Variablenname.
    /// </summary>
    public const string VAR_GROUP_ATTRIB_NAME = "name";

    /// <summary>
    /// Konstante für das Attribut Datentyp.
    /// </summary>
    public const string VAR_GROUP_ATTRIB_TYPE = "type";

    /// <summary>
    /// Konstante für das Attribut Adresse vorhanden.
    /// </summary>
    public const string VAR_GROUP_ATTRIB_HASADDRESS = "hasaddress";

    /// <summary>
    /// Konstante für das Attribut Reihenfolge.
    /// </summary>
    public const string VAR_GROUP_ATTRIB_SEQUENCE = "sequence";

    /// <summary>
    /// Konstante für das Attribut Kommentar.
    /// </summary>
    public const string VAR_GROUP_ATTRIB_COMMENT = "comment";

    /// <summary>
    /// Konstante für das Attribut Expansion.
    /// </summary>
    public const string VAR_GROUP_ATTRIB_EXPANSION = "expansion";

    /// <summary>
    /// Konstante für das Attribut Variablensichbarkeit in der Visu
    /// </summary>
    public const string VAR_ATTRIB_AVAILABILITY_VISU = "visu";

    /// <summary>
    /// Konstante für das Atrribut Opc-UA-Variablenverfügbarkeit
    /// </summary>
    public const string VAR_ATTRIB_AVAILABILITY_OPCUA = "opcua";

    /// <summary>
    /// Konstante für das Atrribut Opc-UA-NodeId
    /// </summary>
    public const string VAR_ATTRIB_OPCUA_NODEID = "opcuaNodeId";

    #region Variablendeklaration - Einträge

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Codelement für eine Variable.
    /// </summary>
    public const string VAR_ELEMENT_VARIABLE = "variable";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Codelement für einen Datentyp.
    /// </summary>
    public const string VAR_ELEMENT_DATATYPE = "datatype";

    #region AttributVariablenangaben Hover-Variablentabelle u.Debugger

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für eine Variablen-Id.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_ID = "guid";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für einen Variablennamen.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_NAME = "name";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den ORIGINALEN Variablennamen.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_ORIGINAL_NAME = "orgname";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Variablentyp.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_TYPE = "varType";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die Variablenadresse.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_ADDRESS = "adress";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für das Variablenadressenprefix.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_ADDRESS_PREFIX = "operandPrefix";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die ID des Variablenadresssenprefixes.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_ADDRESS_PREFIX_ID = "operandPrefixId";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Adressenoffset.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_ADDRESS_OFFSET = "adressOffset";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für ein enferhbares Element
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_REMOVEABLE = "isRemoveable";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Operandentyp.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_OPERANDTYPE = "operandType";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für einen Kommentar.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_COMMENT = "comment";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Intiialwert.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_VALUE = "initValue";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Attributattribut für den Sichtbarkeitsbereich.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_SCOPE = "scope";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die ID des Sichtbarkeitsbereiches.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_SCOPE_ID = "scope_id";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Aktualwert.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_ACTUAL_VALUE = "actualValue";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die Darstellung des Aktualwertes.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_DISPLAY = "exposition";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Lesezugriffzustand.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_READ_ACTIVE = "reading";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Schreibzugriffzustand.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_WRITE_ACTIVE = "writing";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Lesezugriffzustand.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_LAST_READ = "isReading";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Schreibzugriffzustand.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_LAST_WRITE = "isWriting";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Operandtyp.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_OPERAND_TYPE = "operandtype";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Expanistionszustand.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_EXPANDED = "expanded";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den technischen Namen.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_TECH_NAME = "technicalName";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Index der PDO's.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_PDO_INDEX = "pdoIndex";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Subindex der PDO's.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_PDO_SUBINDEX = "pdoSubIndex";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Hexwert des Initialwertes.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_CHAR_HEX = "valueAsHex";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den HexWert des Aktualwertes.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_CHAR_HEX_ACT = "actualValueAsHex";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die Bezugs-Id des Datentypen.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_DATATYPE = "dataType";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die Aktualwerte der Instanz.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_DATATYPE_INSTANCE = "instance";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die Länge des Datentypen.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_DATATYPE_COUNT = "count";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die Rank-Anzahl der Daten.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_DATATYPE_RANKCOUNT = "rankcount";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die untere Grenze der Indexe der Datentypenliste.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_DATATYPE_LBOUND = "lbound";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die obere Grenze der Indexe der Datentypenliste.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_DATATYPE_UBOUND = "ubound";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die Variablen-Bezugs-Id.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_DATATYPE_REFERENCEDVARIABLE = "referencedVariable";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die Hardware-Bezugs-Id.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_HW_VAR_REFERENCE_ID = "hardwareVariableRefId";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die Bezugs-Id der Zielvariablentabellen.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_TARGET_TABLE_ID = "targetTableRefId";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für die Variablen-Bezugs-Id.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_VARIABLE_REFERENCE_ID = "variableRefId";

    /// <summary>
    /// Attribute naming the reference id of a data block's symbol in a variable declaration.
    /// </summary>
    public const string VAR_ATTRIB_DATABLOCK_SYMBOL_REFERENCE_ID = "datablockSymbolRefId";

    /// <summary>
    /// Konstante bezogen auf die Variablendeklaration. Attribut für den Zugriffszustand.
    /// Bezug: Hover-Variablentabelle u.Debugger
    /// </summary>
    public const string VAR_ATTRIB_DIRTY_ACCESS = "dirtyAccess";

    #endregion

    #endregion

    #endregion

    #region CodePlatzhalterAttribute

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Tag für den Knoten.
    /// </summary>
    public const string CODENOTE_ELEMENT = "notes";

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Tag für den Elementknoten.
    /// </summary>
    public const string CODENOTE_ELEMENT_NOTE = "note";

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Attribut für den Autor.
    /// </summary>
    public const string CODENOTE_ATTRIB_AUTOR = "autor";

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Attribut für die Startzeile im Code.
    /// </summary>
    public const string CODENOTE_ATTRIB_STARTLINE = "startline";

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Attribut für die Endzeile im Code.
    /// </summary>
    public const string CODENOTE_ATTRIB_ENDLINE = "endline";

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Attribut für die Erstellungsteisen im Code.
    /// </summary>
    public const string CODENOTE_ATTRIB_CREATED = "created";

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Attribut für  eine Nachricht.
    /// </summary>
    public const string CODENOTE_ATTRIB_MESSAGE = "msg";

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Attribut für die Breite.
    /// </summary>
    public const string CODENOTE_ATTRIB_SIZE_W = "width";

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Attribut für die Höhe.
    /// </summary>
    public const string CODENOTE_ATTRIB_SIZE_H = "heigth";

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Attribut für den Status.
    /// </summary>
    public const string CODENOTE_ATTRIB_STATUS = "status";

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Attribut für den Startoffset im Code.
    /// </summary>
    public const string CODENOTE_ATTRIB_START_OFFSET = "startoffs";

    /// <summary>
    /// Konstante bezogen auf den Codeplatzhalter. Attribut für den Endoffset im Code.
    /// </summary>
    public const string CODENOTE_ATTRIB_END_OFFSET = "endoffs";

    #endregion

    /// <summary>
    /// Konstante für den Zustand nicht definiert (z.B. im Dialog-/Konfigurationsmanager).
    /// </summary>
    public const string UNDEFINE = "";

    #region Blockcodekonstanten

    /// <summary>
    /// Konstante für einen Organisationsbaustein.
    /// </summary>
    public const string OB_CODE_DEF = "ORGANIZATION_BLOCK";

    /// <summary>
    /// Konstante für einen virtuellen Organisationsbaustein.
    /// </summary>
    public const string VOB_CODE_DEF = "V_ORGANIZATION_BLOCK";

    /// <summary>
    /// Konstante für einen Funktionsbaustein.
    /// </summary>
    public const string FB_CODE_DEF = "FUNCTION_BLOCK";

    /// <summary>
    /// Konstante für einen virtuellen Funktionsbaustein.
    /// </summary>
    public const string VFB_CODE_DEF = "V_FUNCTION_BLOCK";

    /// <summary>
    /// Konstante für einen Datenbaustein.
    /// </summary>
    public const string DB_CODE_DEF = "DATA_BLOCK";

    /// <summary>
    /// Konstante für einen virtuellen Datenbaustein.
    /// </summary>
    public const string VDB_CODE_DEF = "V_DATA_BLOCK";

    /// <summary>
    /// Konstante für eine Funktion.
    /// </summary>
    public const string FC_CODE_DEF = "FUNCTION";

    /// <summary>
    /// Konstante für eine virtuelle Funktion.
    /// </summary>
    public const string VFC_CODE_DEF = "V_FUNCTION";

    /// <summary>
    /// Konstante für einen Datentyp.
    /// </summary>
    public const string UDT_CODE_DEF = "TYPE";

    /// <summary>
    /// Konstante für lokale Variablen
    /// </summary>
    public const string LOCAL_VARIABLE_TOKEN = "#";

    /// <summary>
    /// Konstante für den Blockanfang
    /// </summary>
    public const string BEGIN_OF_CODEBLOCKS = "BEGIN";


    /// <summary>
    /// Konstante fÜr den Beginn des Netzwerkes; "NETWORK"
    /// </summary>
    public const string BEGIN_OF_NETWORK = "NETWORK";

    /// <summary>
    /// Konstante BEGIN_OF_NETWORK_CODE für Kommentar //{{nwc:{0}}}
    /// </summary>
    public const string BEGIN_OF_NETWORK_CODE = "//{{nwc:{0}}}";

    /// <summary>
    /// Konstante ASCII_TITLE
    /// </summary>
    public const string ASCII_TITLE = "TITLE";

    /// <summary>
    /// Konstante ASCII_AUTHOR
    /// </summary>
    public const string ASCII_AUTHOR = "AUTHOR";

    /// <summary>
    /// Konstante ASCII_FAMILY
    /// </summary>
    public const string ASCII_FAMILY = "FAMILY";

    /// <summary>
    /// Konstante ASCII_NAME
    /// </summary>
    public const string ASCII_NAME = "NAME";

    /// <summary>
    /// Konstante ASCII_VERSION
    /// </summary>
    public const string ASCII_VERSION = "VERSION";

    /// <summary>
    /// Konstante ASCII_KNOW_HOW_PROTECT
    /// </summary>
    public const string ASCII_KNOW_HOW_PROTECT = "KNOW_HOW_PROTECT";

    /// <summary>
    /// Konstante ASCII_KNOW_HOW_WINSPSPROTECT
    /// </summary>
    public const string ASCII_KNOW_HOW_WINSPSPROTECT = "//{{WINSPSPROTECT";

    /// <summary>
    /// Konstante ASCII_WINSPS_S7_DISASS_ERROR
    /// </summary>
    public const string ASCII_WINSPS_S7_DISASS_ERROR = "//$WINSPS_S7_DISASS_FEHLER";

    /// <summary>
    /// Konstante ASCII_WINSPS_S7_DISASS_ERROR_SEQ
    /// </summary>
    public const string ASCII_WINSPS_S7_DISASS_ERROR_SEQ = "DISASSEMBLIERER=#ERROR";

    /// <summary>
    /// Konstante ASCII_WINSPS_S7_DISASS_ERROR_IDENT_SEQ
    /// </summary>
    public const string ASCII_WINSPS_S7_DISASS_ERROR_IDENT_SEQ = "#ERROR";

    /// <summary>
    /// Konstante COMMENT
    /// </summary>
    public const string ASCII_COMMENT = "//";

    /// <summary>
    /// Konstante ASCII_ASSIGNMENT
    /// </summary>
    public const string ASCII_ASSIGNMENT = ":=";

    /// <summary>
    /// Konstante für VOID im Block
    /// </summary>
    public const string ASCII_VOID = "VOID";

    /// <summary>
    /// Konstante für nb im Block
    /// </summary>
    public const string ASCII_NB = "nb";

    /// <summary>
    /// Konstante ASCII_FORMAT_SYMBOL
    /// </summary>
    public const string ASCII_FORMAT_SYMBOL = "//{";

    /// <summary>
    /// Konstante ASCII_SYMBOLIC_SEQUENCE_START
    /// </summary>
    public const string ASCII_SYMBOLIC_SEQUENCE_START = "//{{sd}";

    /// <summary>
    /// Konstante ASCII_SYMBOLIC_SEQUENCE_START_REPLACE
    /// </summary>
    public const string ASCII_SYMBOLIC_SEQUENCE_START_REPLACE = "__{{sd}";

    /// <summary>
    /// Konstante ASCII_SYMBOLIC_SEQUENCE_END
    /// </summary>
    public const string ASCII_SYMBOLIC_SEQUENCE_END = "{/sd}}";

    /// <summary>
    /// Konstante ASCII_SYMBOLIC_PERIPHERIE_TAG
    /// </summary>
    public const string ASCII_SYMBOLIC_PERIPHERIE_TAG = ":P";

    /// <summary>
    /// Konstante ASCII_MNEMONIC_SEQUENCE_START
    /// </summary>
    public const string ASCII_MNEMONIC_SEQUENCE_START = "//{{mt}";

    /// <summary>
    /// Konstante ASCII_MNEMONIC_SEQUENCE_START_Replace
    /// </summary>
    public const string ASCII_MNEMONIC_SEQUENCE_START_Replace = "__{{mt}";

    /// <summary>
    /// Konstante ASCII_MNEMONIC_SEQUENCE_END
    /// </summary>
    public const string ASCII_MNEMONIC_SEQUENCE_END = "{/mt}}";

    /// <summary>
    /// Konstante ASCII_SYMBOLIC_SEQ_SEP
    /// </summary>
    public const string ASCII_SYMBOLIC_SEQ_SEP = "|;";

    #endregion

    #region Variablengehalte

    /// <summary>
    /// Konstante ASCII_INPUT
    /// </summary>
    public const string ASCII_VAR_GROUP_IN = "VAR_INPUT";

    /// <summary>
    /// Konstante ASCII_OUTPUT
    /// </summary>
    public const string ASCII_VAR_GROUP_OUT = "VAR_OUTPUT";

    /// <summary>
    /// Konstante ASCII_IN_OUT
    /// </summary>
    public const string ASCII_VAR_GROUP_IN_OUT = "VAR_IN_OUT";

    /// <summary>
    /// Konstante ASCII_STATIC
    /// </summary>
    public const string ASCII_VAR_GROUP_STATIC = "STAT";

    /// <summary>
    /// Konstante ASCII_TEMP
    /// </summary>
    public const string ASCII_VAR_GROUP_TEMP = "VAR_TEMP";

    /// <summary>
    /// Konstante ASCII_VAR
    /// </summary>
    public const string ASCII_VAR_GROUP_VAR = "VAR";

    /// <summary>
    /// Konstante ASCII_RETURN
    /// </summary>
    public const string ASCII_VAR_GROUP_RETURN = "RETURN";

    /// <summary>
    /// Konstante ASCII_ENDVAR
    /// </summary>
    public const string ASCII_ENDVAR = "END_VAR";

    /// <summary>
    /// Konstante ASCII_STRUCT
    /// </summary>
    public const string ASCII_VAR_GROUP_STRUCT = "STRUCT";

    /// <summary>
    /// Konstante ASCII_END_STRUCT
    /// </summary>
    public const string ASCII_END_STRUCT = "END_STRUCT";

    /// <summary>
    /// Konstante ASCII_END
    /// </summary>
    public const string ASCII_END = "END_";

    /// <summary>
    /// Konstante ASCII_RETURN_VAR
    /// </summary>
    public const string ASCII_VAR_GROUP_RETURN_VAR_NAME = "RET_VAL";

    /// <summary>
    /// Konstante ASCII_VAR_ARRAY
    /// </summary>
    public const string ASCII_VAR_ARRAY = "ARRAY";

    /// <summary>
    /// Konstante ASCII_VAR_STRING Datentyp String.
    /// </summary>
    public const string ASCII_VAR_STRING = "STRING";

    #endregion

    #region CodeFragment

    /// <summary>
    /// Konstante für einen AWL Aufruf.
    /// </summary>
    public const string ASCII_CODE_CALL = "CALL ";

    /// <summary>
    /// Konstante für einen AWL bedingten Aufruf.
    /// </summary>
    public const string ASCII_CODE_CC = "CC ";

    /// <summary>
    /// Konstante für einen AWL unbedingten Aufruf.
    /// </summary>
    public const string ASCII_CODE_UC = "UC ";

    /// <summary>
    /// Konstante für einen AWL Aufruf.
    /// </summary>
    public const string ASCII_CODE_CALL_WHITESPACE = " CALL ";

    /// <summary>
    /// Konstante für einen AWL bedingten Aufruf.
    /// </summary>
    public const string ASCII_CODE_CC_WHITESPACE = " CC ";

    /// <summary>
    /// Konstante für einen AWL unbedingten Aufruf.
    /// </summary>
    public const string ASCII_CODE_UC_WHITESPACE = " UC ";

    #endregion

    #region FileSystemBrowser-Kommandos

    /// <summary>
    /// Kommandonamenkonstante für die Blocksynchronisation.
    /// </summary>
    public const string Cmd_BlockSync = "blockSync";

    /// <summary>
    /// Kommandonamenkonstante für die Blocksynchronisation.
    /// </summary>
    public const string Cmd_BlockSyncIF = "blockIFSync";

    /// <summary>
    /// Kommandonamenkonstante für das Löschen eines Blockes.
    /// </summary>
    public const string Cmd_DeleteBlock = "deleteBlock";

    /// <summary>
    /// Kommandonamenkonstante für das Kopieren eines Blockes.
    /// </summary>
    public const string Cmd_ChangeToCopy = "changeToCopy";

    /// <summary>
    /// Kommandonamenkonstante für das Löschen eines Ordners.
    /// </summary>
    public const string Cmd_DeleteFolder = "deleteFolder";

    /// <summary>
    /// Kommandonamenkonstante für den Blockvergleich.
    /// </summary>
    public const string Cmd_CompareBlock = "compareBlock";

    /// <summary>
    /// Kommandonamenkonstante für die Suche im Block.
    /// </summary>
    public const string Cmd_SearchInBlock = "searchInBlock";

    /// <summary>
    /// Kommandonamenkonstante für das Suchen und Ersetzen im Block
    /// </summary>
    public const string Cmd_ReplaceInBlock = "replaceInBlock";

    /// <summary>
    /// Kommandonamenkonstante für den Vergleich von Blöcken.
    /// </summary>
    public const string Cmd_CompareBlocks = "compareBlocks";

    /// <summary>
    /// Kommandonamenkonstante Systembibliothek hinzugügen.
    /// </summary>
    public const string Cmd_AddSystemLibrary = "addSystemLibrary";

    /// <summary>
    /// Kommandonamenkonstante Exportieren einer Bibliothek.
    /// </summary>
    public const string Cmd_ExportLibrary = "exportLibrary";

    /// <summary>
    /// Kommandonamenkonstante Importieren einer Bibliothek.
    /// </summary>
    public const string Cmd_ImportLibrary = "importLibrary";

    /// <summary>
    /// Kommandonamenkonstante Neue SPS-Bibliothek installieren.
    /// </summary>
    public const string Cmd_InstallNewS7Library = "installNewS7Library";

    /// <summary>
    /// Kommandonamenkonstante zum öffnen eines Code-Fensters.
    /// </summary>
    public const string Cmd_OpenCode = "openCode";

    /// <summary>
    /// Kommandonamenkonstante PasteClipboard
    /// </summary>
    public const string Cmd_PasteFromClipboard = "pasteClipboard";

    /// <summary>
    /// Kommandonamenkonstante CopyClipboard
    /// </summary>
    public const string Cmd_CopyClipboard = "copyClipboard";

    /// <summary>
    /// Kommandonamenkonstante Rename
    /// </summary>
    public const string Cmd_Rename = "rename";

    /// <summary>
    /// Kommandonamenkonstante Ordner hinzufügen.
    /// </summary>
    public const string Cmd_AddFolder = "addFolder";

    /// <summary>
    /// Kommandonamenkonstante zum öffnen der Beobachtungstabelle.
    /// </summary>
    public const string Cmd_Open_Watch_Table = "openWatchTable";


    /// <summary>
    /// Kommandonamenkonstante zum Delete der Symboltabelle.
    /// </summary>
    public const string Cmd_Delete_Symbol_Table = "deleteSymbolTable";


    /// <summary>
    /// Kommandonamenkonstante zum öffnen der Symboltabelle.
    /// </summary>
    public const string Cmd_Open_Symbol_Table = "openSymbolTable";

    #endregion

    #region Online-Kommandos

    /// <summary>
    /// Kommandonamenkonstante auf die Block-
    /// downloadfunktionalität.
    /// </summary>
    public const string Cmd_BlockDownload = "blockDownload";

    /// <summary>
    /// Kommandonamenkonstante zum AUSLÖSEN EINES BLOCK INTERFACE UPDATE.
    /// </summary>
    public const string Cmd_AddBlockDI = "addBlockDI";


    /// <summary>
    /// Kommandonamenkonstante auf das Iktualisieren der Startwerte.
    /// </summary>
    public const string Cmd_ValueSyncToInitial = "valueSyncToInitial";

    /// <summary>
    /// Kommandonamenkonstante auf das Aktualisieren der Aktualwerte.
    /// </summary>
    public const string Cmd_ValueSyncToActual = "valueSyncToActual";

    /// <summary>
    /// Kommandonamenkonstante auf direkt Online schalten.
    /// </summary>
    public const string Cmd_GoOnline = "goOnline";

    /// <summary>
    /// Kommandonamenkonstante auf direkt Online schalten.
    /// </summary>
    public const string Cmd_GoOnlineWithEnvironment = "goOnlineWithPath";

    /// <summary>
    /// Kommandonamenkonstante um zu öffnen und auf Online zu schalten.
    /// </summary>
    public const string Cmd_OpenAndGoOnline = "hiddenOpenAndGoOnline";

    /// <summary>
    /// Kommandonamenkonstante auf Online-Schalten im Symboltabellenfenster
    /// </summary>
    public const string Cmd_PlayOnline = "playOnline";

    /// <summary>
    /// Kommandonamenkonstante zum Öffnen der Onlineconfigurationen.
    /// </summary>
    public const string Cmd_OpenOnlineConfig = "openOnlineConfig";

    #endregion

    #region Projekt-Kommandos

    /// <summary>
    /// Kommandonamenkonstante zum setzen des Adressierungstyps auf "Symbolisch".
    /// </summary>
    public const string Cmd_AddressingTypeSymbolic = "addressingTypeSymbolic";

    /// <summary>
    /// Kommandonamenkonstante zum setzen des Adressierungstyps auf "Absolute".
    /// </summary>
    public const string Cmd_AddressingTypeAbsolute = "addressingTypeAbsolute";

    /// <summary>
    /// Kommandonamenkonstante zum Ändern des Adressierungstyps.
    /// </summary>
    public const string Cmd_ChangeAddressingType = "changeAddressingType";

    #endregion

    #region Editorkommandos

    /// <summary>
    /// Kommandonamenkonstante für das Öfnnen des Statusdialoges.
    /// </summary>
    public const string Cmd_ShowProjectBlockStatusSettings = "showProjectBlockStatusSettings";

    /// <summary>
    /// Kommandonamenkonstante für das klappen des Interfaces.
    /// </summary>
    public const string Cmd_ExpandBlockInterface = "expandBlockInterface";

    /// <summary>
    /// Kommandonamenkonstante für das klappen des Blockkopfes.
    /// </summary>
    public const string Cmd_ExpandBlockHeader = "expandBlockHeader";

    /// <summary>
    /// Kommandonamenkonstante für das klappen der Netzwerke.
    /// </summary>
    public const string Cmd_ExpandBlockNetwork = "expandBlockNetwork";

    /// <summary>
    /// Kommandonamenkonstante für das umschalten der Netzwerksicht.
    /// </summary>
    public const string Cmd_SwitchNetworkView = "switchNetworkView";

    /// <summary>
    /// Kommandonamenkonstante für das Anzeigen des Debuggers.
    /// </summary>
    public const string Cmd_SclDebugger = "showSclDebugger";

    /// <summary>
    /// Kommandonamenkonstante für das Codekompilieren.
    /// </summary>
    public const string Cmd_CompileBlock = "compileBlock";

    /// <summary>
    /// Kommandonamenkonstante für das Registrieren des Codes am Netzwerkmanager.
    /// </summary>
    public const string Cmd_RegisterBlock = "registerBlock";

    /// <summary>
    /// Kommandonamenkonstante zum Gehe zu Code
    /// </summary>
    public const string Cmd_JumpToCode = "jumpToCode";

    /// <summary>
    /// Kommandonamenkonstante zum Öffnen des Objektgraphen.
    /// </summary>
    public const string Cmd_ObjectGraphDebugger = "showObjectGraph";

    #endregion

    #region Codeeinheitssicht

    /// <summary>
    /// Syntaxkommandonamenkonstante für AWL.
    /// </summary>
    public const string Cmd_Syntax_Awl = "viewAWL";

    /// <summary>
    /// Syntaxkommandonamenkonstante für FUP.
    /// </summary>
    public const string Cmd_Syntax_Fup = "viewFUP";

    /// <summary>
    /// Syntaxkommandonamenkonstante für KOP.
    /// </summary>
    public const string Cmd_Syntax_Kop = "viewKOP";

    /// <summary>
    /// Syntaxkommandonamenkonstante für SCL.
    /// </summary>
    public const string Cmd_Syntax_Scl = "viewSCL";

    /// <summary>
    /// Syntaxkommandonamenkonstante für CFC.
    /// </summary>
    public const string Cmd_Syntax_Cfc = "viewCFC";

    /// <summary>
    /// Syntaxkommandonamenkonstante für GRAPH.
    /// </summary>
    public const string Cmd_Syntax_Graph = "viewGRAPH";

    #endregion

    /// <summary>
    /// Kommandonamenkonstante Drucken.
    /// </summary>
    public const string Cmd_Print = "print";

    /// <summary>
    /// Kommandonamenkonstante GruppiereTabellenzeile.
    /// </summary>
    public const string Cmd_Group_Table = "groupTable";

    /// <summary>
    /// Kommandonamenkonstante ZurSymbolikMigrieren.
    /// </summary>
    public const string Cmd_MigrateToSymbolic = "migrateToSymbolic";

    /// <summary>
    /// Kommandonamenkonstante für Operandeninfo anzeigen.
    /// </summary>
    public const string Cmd_OperandenInfo = "showOperandInfo";

    /// <summary>
    /// Kommandonamenkonstante für aktualisieren Querverweisliste.
    /// </summary>
    public const string CMD_UpdateReferenceList = "updateReferenceList";

    // für Instancedatablock ändern
    public const string CMD_ChangeBlockInstance = "changeBlockInstance";

    // für Instance hinzufügen
    public const string CMD_AddBlockInstance = "addBlockInstance";

    /// <summary>
    /// Kommandonamenkonstante zum öffnen der Aktuelle-Werte-Tabelle.
    /// </summary>
    public const string Cmd_Open_Multi_Selection = "openMultiSelection";

    /// <summary>
    /// Kommandonamenkonstante zum Löschen in der Aktuelle-Werte-Tabelle.
    /// </summary>
    public const string Cmd_Delete_Multi_Selection = "deleteMultiSelection";

    /// <summary>
    /// Command names for copying and pasting in the multi-selection table, next to the open and
    /// delete entries above.
    /// </summary>
    public const string Cmd_Copy_Multi_Selection = "copyMultiSelection";

    public const string Cmd_Paste_Multi_Selection = "pasteMultiSelection";

    /// <summary>
    /// Kommandonamenkonstante blockreferenzen anzeigen.
    /// </summary>
    public const string Cmd_Check_Block_Dependencies = "checkBlockDependencies";

    #region "Konstanten für Replace"

    // Konstanten für die Ersetzen Funktion
    public const string REPLACING_ACTIVE = "ISREPLACING_ACTIVE";

    #endregion

    #region InitalizationVariableSynchron initialisation

    /// <summary>
    /// Konstant für Startup- und Reload- Reihenfolgeparameter.
    /// </summary>
    public const string ASCII_IMPORT_SYNCRON = "initializeVariableSynchron";

    #endregion

    #region  QUERVERWEISREPORT

    //Wurzle
    public const string REPORT_ASSIG_ROOT= "assignments";
    //Elemente
    public const string REPORT_ASSIG_ELEMENT = "assignment";
    //Elementattribute
    public const string REPORT_ASSIG_ATTRIB_NAME = "name";
    /// <summary>
    /// These attribute names belong to the assignment element of the cross-reference report.
    /// Readers match them by exact text.
    /// </summary>
    public const string REPORT_ASSIG_ATTRIB_OP   = "operand";
    public const string REPORT_ASSIG_ATTRIB_DT   = "datatype";
    public const string REPORT_ASSIG_ATTRIB_TYPE = "type";
    public const string REPORT_ASSIG_ATTRIB_COMMENT = "comment";
    public const string REPORT_ASSIG_ATTRIB_SCOPE = "scope";
    //Wurzle
    public const string REPORT_ASSIGLIST_ROOT = "assignmentlist";
    //Elemente
    public const string REPORT_ASSIGLIST_ELEMENT= "entry";
    //Elementattribute
    public const string REPORT_ASSIGLIST_ATTRIB_OP = "op";
    /// <summary>
    /// Attributes b0 to b7 are one per bit of a byte operand in an assignment list entry, in bit
    /// order.
    /// </summary>
    public const string REPORT_ASSIGLIST_ATTRIB_B0 = "b0";
    public const string REPORT_ASSIGLIST_ATTRIB_B1 = "b1";
    public const string REPORT_ASSIGLIST_ATTRIB_B2 = "b2";
    public const string REPORT_ASSIGLIST_ATTRIB_B3 = "b3";
    public const string REPORT_ASSIGLIST_ATTRIB_B4 = "b4";
    public const string REPORT_ASSIGLIST_ATTRIB_B5 = "b5";
    public const string REPORT_ASSIGLIST_ATTRIB_B6 = "b6";
    public const string REPORT_ASSIGLIST_ATTRIB_B7 = "b7";
    /// <summary>
    /// Attributes for byte, word and double-word size entries, then the symbol attribute. "sb"
    /// differs from "sB" only in case, and XML names are case-sensitive.
    /// </summary>
    public const string REPORT_ASSIGLIST_ATTRIB_BYTE  = "sB";
    public const string REPORT_ASSIGLIST_ATTRIB_WORD  = "sW";
    public const string REPORT_ASSIGLIST_ATTRIB_DWORD = "sD";
    public const string REPORT_ASSIGLIST_ATTRIB_SYMBOL= "sb";

    /// <summary>
    /// Symbol identifiers, kept as strings and compared as text.
    /// </summary>
    public const string SymbolIdentSimatic = "126";
    public const string SymbolIdentYeu = "700";

    #endregion

    /// <summary>
    /// Button command names. BtnGroup has the same value as Cmd_Group_Table, and
    /// BtnOpenOnlineConfig has the same value as Cmd_OpenOnlineConfig, so both pairs trigger the
    /// same handler name.
    /// </summary>
    public const string BtnWriteSingle      = "writeSingle";
    public const string BtnWriteCyclic      = "writeCyclic";
    public const string BtnReadSingle       = "readSingle";
    public const string BtnReadCyclic       = "readCyclic";
    public const string BtnPlotter          = "showPlotter";
    public const string BtnGroup            = "groupTable";
    public const string BtnGoOffline        = "disconnect";
    public const string BtnActionCancel     = "CANCELED";
    public const string BtnIncrementVariable = "incrementVariable";
    public const string BtnDecrementVariable = "decrementVariable";
    public const string BtnExportTable   = "exportTable";
    public const string BtnImportTable   = "importTable";
    public const string BtnOpenOnlineConfig   = "openOnlineConfig";

    /// <summary>
    /// Declared static, not const, so its value is read at run time and can be reassigned.
    /// </summary>
    public static string VAR_ATTRIB_INTERMEDIATETAG = "intermediate";
}
