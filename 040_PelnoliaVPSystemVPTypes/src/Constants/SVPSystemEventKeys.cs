/*
 * Defines a fixed catalogue of string keys, each a GUID written in braces, that other code can use
 * to name system-wide events. All keys live as members of one struct, and callers reach them
 * through the type name rather than through an instance. Regions group the keys by feature area,
 * but regions only fold text in the editor and have no effect on the compiled values. Most keys
 * are const, so their values are copied into every assembly that uses them at compile time. A
 * small block of keys near the symbols area is static instead, so callers read those values at run
 * time.
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
	/// <summary>
	/// The struct has no instance fields and is only used as a holder for named values. Because
	/// const fields are copied into calling assemblies at build time, changing one of these values
	/// means rebuilding every assembly that reads it, or the old value stays in use there.
	/// </summary>
	public struct SVPSystemEventKeys
	{
		/// <summary>
		/// Each value is a brace-wrapped GUID string, so plain string equality with the ordinal
		/// default matches only an identical string. The same GUID written without braces, or with
		/// different letter case, is a different string. The compiler does not check that the
		/// values differ from each other, so two names given the same value would compare as equal
		/// keys.
		/// </summary>
		public const string APPLICATION_SUSPENSION_CHANGED = "{9EFD83ED-53C7-4A32-9173-995060230DC6}";
		public const string REGISTER_ACCESSOR_FACTORY = "{C00AD855-A6AC-4ED1-90FA-1E35931300D2}";
		public const string PROVIDER_TRACE_OUTPUT = "{825466FB-4EC5-4187-9999-811FA947C336}";
		public const string NOTIFICATE_LANGUAGE_CHANGE = "{A1CB98A5-A7D9-4AEE-AC4E-A0CA18FB91E7}";
		public const string LANGUAGE_CHANGE_DONE = "{6C4ED2A3-3299-4D65-98D5-C13877347063}";
		public const string PROGRESSBAR_VALUE_CHANGED = "{1E33B79E-EE0D-4A84-A329-4EA9FDF8CC16}";
		public const string UI_REFRESH = "{623F17FA-52C8-4CBF-8EC3-3254FF6AF6AC}";
		/// <summary>
		/// These keys follow the same brace-wrapped form as their neighbours, and the compiler
		/// applies no check to the digits, so the exact text written here is the value every user
		/// of the key receives.
		/// </summary>
		public const string THEME_CHANGED = "{731AC4F5-7946-AB1F-7D67-79D31B82A46C}";
		public const string LOGGING_MESSAGE = "{314FAC1B-1337-7420-9D5C-AC13075FD9B7}";
		public const string BEGIN_MNEMONIC_CHANGE = "{3A93DFFA-BAF0-476A-833A-AEBF7A56426C}";
		public const string MNEMONIC_CHANGE_DONE = "{7C66C459-D46D-4AB2-A649-614BD425B2E1}";
		public const string MOVE_TO_WATCH = "{3560730F-DD31-48F6-A211-72005F175165}";
		public const string ZOOM_CHANGED = "{62C0AE69-6B6C-470D-8EBA-DC7EAD80CE56}";

        #region dialogs
		#region errordlg
		/// <summary>
		/// The three error-dialog keys are separate strings, so code that acts on one of them does
		/// not react to the other two unless it checks each one.
		/// </summary>
		public const string DLG_ERROR_EXCEPTION_INSTANCE = "{875091E4-5CFC-4857-B6A5-82DDC07D8410}";
		public const string DLG_ERROR_USER_REQUEST = "{DF6B3E7E-3783-40B9-9113-2704E04D7A18}";
		public const string DLG_ERROR_USER_DEFINED = "{8862966B-3ED1-4A29-8A96-C5FDA5F9EE67}";
		#endregion errordlg

        #region userlogin
        /// <summary>
        /// A region may hold a single key; this one and the dialog region around it only group
        /// entries for the reader.
        /// </summary>
        public const string DLG_USER_LOGIN = "{75AA1906-1CD7-4D49-86D5-A45AC5B0033C}";
        #endregion userlogin
        #endregion dialogs

        #region environment
		/// <summary>
		/// The progress keys are four separate strings. Code that reacts to one of them does not
		/// react to another, even where the names differ by one word.
		/// </summary>
		public const string ENVIRONMENT_PROGRESS_SHOW = "{A50F4E66-69D5-4AF9-9A13-AF1B55FCF07F}";
		public const string ENVIRONMENT_PROGRESS_HIDE = "{97CB3A3D-F290-4774-8F45-81E54722C0BB}";
		public const string ENVIRONMENT_PROGRESS_VISIBILITY = "{7EDD8307-D479-4799-ACF5-BE0E19036933}";
		public const string ENVIRONMENT_PROGRESS_ACTIVE = "{558BC787-0617-4063-A780-DC369EFFE5BA}";
		public const string ENVIRONMENT_HELP_ACTIVATE = "{1E8EB185-B3C0-4C94-8F92-8D4D25076294}";
        /// <summary>
        /// These dialog-opening keys are declared inside the environment region rather than the
        /// dialogs region above. Where a key sits among the regions does not change how it is
        /// referenced: the field name alone is used, as in SVPSystemEventKeys.DLG_OPEN_FRAME.
        /// </summary>
        public const string DLG_OPEN_FRAME = "{4833EC61-8E5F-4B07-88DB-3C7CC6BE8262}";
        public const string DLG_OPEN_STANDARD = "{0040859F-2F57-45F0-8E4E-5BCF0E9D0D17}";
        public const string DLG_OPEN_GROUPED = "{CD3BA07B-1762-4943-8936-F585889D69C5}";
        public const string DLG_OPEN_WIZZARD = "{5AA1C7AC-C428-4739-8891-2F5A0E21E7FE}";
        public const string DLG_REFERENCES_VARIABLES = "{05FB7B86-7EB0-42F8-9911-97D921E7DD6C}";
		#endregion environment

        #region catalog
        /// <summary>
        /// Only some catalog names end in _KEY. The suffix is part of the identifier only and has
        /// no bearing on the value, so callers must use each name exactly as declared.
        /// </summary>
        public const string CATALOG_SELECTED_ITEM_CHANGED_KEY = "{7AF8B5E7-70C5-44F7-B706-E7741B2F3DA7}";
        public const string CATALOG_SELECTED_ITEM_EXECUTED = "{73F5D5A9-5DA7-405D-A5E4-7ACB64A7E9D7}";
        public const string CATALOG_VISIBILITY_CHANGED = "{EA497AE3-D240-45AC-8265-A90F7B8E0079}";
        public const string CATALOG_FILTER_REQUEST_CHANGE = "{35C5F001-8999-440A-A887-1CA75DCF7F70}";
        public const string CATALOG_UPDATE_CONTENT = "{DA9E9210-4DA1-4CB6-8FC1-F236348080E2}";
        public const string CATALOG_USER_LIBRARY_CHANGED = "{58781615-D22F-4394-AE83-3A076E01FEDB}";
        /// <summary>
        /// The three NETWORK_VIEW_CREATE_IMAGE names share a prefix but hold three different
        /// strings. Code matching on the base name therefore does not match the two longer
        /// variants.
        /// </summary>
        public const string NETWORK_VIEW_CREATE_IMAGE_FOR_PLC = "{7195C59C-78B1-4553-A357-A0C2749566C9}";
        public const string NETWORK_VIEW_CREATE_IMAGE = "{AE690580-450B-4510-A116-BF3374B78A0E}";
        public const string NETWORK_VIEW_CREATE_IMAGE_FOR_CONNECTION = "{3AB446E1-5B31-4130-A557-C3DCEF0E4942}";
        /// <summary>
        /// This is the last entry of the catalog region. Its very long identifier is still an
        /// ordinary const string and is read like every other key here.
        /// </summary>
        public const string CATALOG_CREATE_LIBRARY_ELEMENT_FROM_CATALOG_ELEMENT = "{0A9C35B2-B1A7-455D-B34C-6AE808E51D99}";
        #endregion catalog

        #region variablemanagement

		#region variablemanagement => variables
		/// <summary>
		/// The variable keys begin the nested variablemanagement regions. The region labels use an
		/// arrow in their text, which the compiler treats as free text and ignores.
		/// </summary>
		public const string VARIABLE_CHANGED_KEY = "{04CE85AC-FE63-48E2-8FE1-54EDE6A08FDF}";
		public const string VARIABLE_TABLE_UPDATE_KEY = "{E2AE038F-BDAE-44F5-9296-A09A642854E8}";
		public const string VARIABLE_TABLE_STATUS_UPDATE_KEY = "{99CB7075-4D4C-4260-87DB-A326129FD303}";//fire if table in status use is created or deleted
		public const string VARIABLE_TABLE_CHANGED_KEY = "{02948E1A-ED10-4446-9556-3E45540CA667}";//fire if table in any kind changed
		/// <summary>
		/// This key and the two table keys above it with existing remarks are separate values. Code
		/// that acts on one of these changes does not act on another unless it checks both keys.
		/// </summary>
		public const string STATUS_VARIABLE_CHANGED_KEY = "{2DFD1B7F-8E71-46A5-A5A4-63937CCC8FFF}";
		public const string VARIABLE_TABLE_VISUFLAG_CHANGED_KEY = "{E18E698B-5BFF-4838-8E5B-3FE2F17142D7}";
		public const string VARIABLE_TABLE_OPCUAFLAG_CHANGED_KEY = "{91610C9A-BEB7-4EC1-BF6C-0F4073D963F0}";
		public const string VARIABLE_TABLE_OPCUANODEID_CHANGED_KEY = "{303E4706-897C-43F8-9312-AF43FAC433E4}";
		#endregion variablemanagement => variables

		#region variablemanagement => opcuaclient
		/// <summary>
		/// The three OPC UA client keys are grouped in their own nested region inside
		/// variablemanagement and follow the same brace-wrapped format.
		/// </summary>
		public const string OPCUA_CLIENT_CONNECTIONSTATE_CHANGED_KEY = "{2859183D-E345-4171-A33F-DA063BB860AB}";
		public const string OPCUA_CLIENT_ENDPOINTS_CHANGED_KEY = "{C54A8E4F-BFBA-40FD-A260-956465AC4484}";
		public const string OPCUA_CLIENT_UPDATEDOPCUAVALUES_KEY = "{BEB73DD1-ECCE-482A-B2F0-12D9CD7CB27C}";
		#endregion variablemanagement => opcuaclient


        /// <summary>
        /// These four keys sit inside the outer variablemanagement region but outside any of its
        /// nested regions, which affects only how the editor folds them.
        /// </summary>
        public const string PROGRAM_CODE_VALIDATION_REQUIRED = "{B69D0572-EEAC-47B0-BA47-78B262255F8C}";
        public const string DATATYPE_CHANGED_KEY = "{88F305CC-06A4-4B93-A63C-190E72FD0FBC}";
		public const string CALLBACK_BLOCK_REQUEST = "{C7039F42-ED0D-4CBF-8CFF-EC190DC719B0}";
		public const string VARIABLE_TABLE_CHANGED_BYCODE_KEY = "{D9B78EBC-234B-4EA9-96B1-AC6E1F3C4CB4}";

		#region variablemanagement => variable tables
		/// <summary>
		/// The table keys for deleted and removed are two different strings. Code that checks one
		/// of them by string equality does not see the other, so each key has to be handled on its
		/// own.
		/// </summary>
		public const string VARIABLE_TABLE_REFRESH = "{3C584208-DDC2-4E70-8E0A-8E089B49AB0B}";
		public const string VARIABLE_VALUE_CHANGED = "{A112BA70-9CF6-4DC6-9493-1E40040C4ED2}";
		public const string VARIABLE_TABLE_DELETED = "{89674686-2729-4A0D-93A5-D46787B38048}";
		public const string VARIABLE_TABLE_REMOVED = "{23B4168C-C4B4-48E0-B549-C4AAD882B6FD}";
		public const string VARIABLE_TABLE_RENAMED = "{46A797A9-7B1E-4A00-A37F-C5028954CF8C}";
		public const string VARIABLE_TABLE_CREATED = "{7594D91F-82E5-404D-9B2C-8F89A2F214DB}";
		#endregion variablemanagement => variable tables

		#region variablemanagement => symbols
		/// <summary>
		/// The hex digits of this value are written in lowercase. String equality is case-sensitive
		/// by default, so code that builds or compares this key must keep the same casing.
		/// </summary>
		public const string ACTIVE_PLUGIN_CHANGED = "{9f6662ca-8697-47ff-b2de-c02f30b16c59}";
		public const string SYMBOL_CHANGED = "{2001F9C5-07E9-4F9F-927E-0F04CF1D837D}";
		public const string UPDATE_SYMBOL_USED_COLLECTION = "{A38C45AB-C56B-40A6-8684-630698360D14}";
		public const string NOTIFY_TABLES_SYMBOL_USED_COLLECTION = "{0B66EC13-A972-43EC-84D6-D08A554F2748}";
		public const string UPDATE_LOCAL_VARIABLE_USED_COLLECTION = "{E2B57572-AA24-4D1F-9AD3-6976D4F435EE}";
		public const string UPDATE_INSTANCE_VARIABLE_USED_COLLECTION = "{3BC5BB68-8149-43B8-82E2-FBC72E9D662E}";
		public const string UPDATE_SYMBOL_VARIABLE_USED_COLLECTION = "{C620EA1C-F77F-40C3-A39B-1DE848D1717F}";
		/// <summary>
		/// Unlike the const keys around them, these five are static fields. Their values are read
		/// from this type at run time instead of being copied into callers at compile time. As
		/// non-constant values, they cannot appear in switch case labels or attribute arguments,
		/// where C# requires constants.
		/// </summary>
		public static string HMI_ENUMS_CHANGED = "{1AF9D0D7-A8B4-4799-A6DA-6CC1EB01133F}";
		public static string HMI_LIBRARY_ITEM_CONTENT_CHANGED = "{36E7BD0C-B19E-4E62-A6C5-128A7BBADF4B}";
		public static string HMI_LIBRARY_ITEMS_REMOVED = "{3BCA19A2-B179-477B-86FD-5A97A77F31FA}";
		public static string HMI_LIBRARY_UPDATE_RESOURCES_FROM_ITEMS = "{C43A538A-1BE7-4CD5-AEBC-A17B3C60742A}";
		public static string SYMBOL_NAME_CHANGED = "{0860A614-54C1-48AF-BF6A-D135EAAD8D49}";
		#endregion variablemanagement => symbols

		#region variablemanagement => code editor
		/// <summary>
		/// The two code-editor keys close the variablemanagement area. They are declared const
		/// again, unlike the static block just above.
		/// </summary>
		public const string CODE_EDITOR_RAISE_ERRORTAGGER_UPDATE = "{DF52DE79-4EA1-4916-9273-588C473B8A0F}";
		public const string CODE_EDITOR_NOTE_CHANGED = "{CBBEB13A-1683-4706-AE27-5BB9C6D72E46}";
		#endregion variablemanagement => code editor
		#endregion variablemanagement

		#region codeunit
		/// <summary>
		/// The codeunit region mixes CODEUNIT_ names with two MONITORING_ names that carry their
		/// own remarks. All of them are reached through this struct in the same way.
		/// </summary>
		public const string CODEUNIT_CHANGED = "{061F72C1-2109-4064-BD3D-55C26FE533FE}";
        public const string CODEUNIT_MONITORING_DATACHANGED = "{2C8F101A-91EE-4C39-85BF-E41EDAB7784E}";
        public const string CODEUNIT_MONITORING_COLUMNCHANGED = "{44C8769B-EC4E-4359-927A-AF4359DB0BA4}";
        public const string CODEUNIT_MONITORING_ONLINECHANGED = "{AA403921-7701-4307-8192-B1E62424EBFB}";
        //-- Monitoring margin notify position changes
        public const string MONITORING_MARGIN_POSITION_CHANGED = "{631E5335-82E5-4CF7-8660-AE0C87E72A31}";
        //-- Monitoring margin notify(recalc of all objects after resize, diagrambounds changed) 
        public const string MONITORING_MARGIN_LOADED = "{9A043431-C084-4EF0-AF10-72DC0B10FD46}";
		/// <summary>
		/// The block added, removed and content-changed keys are three separate strings, so code
		/// that reacts to block changes has to check each key it cares about.
		/// </summary>
		public const string CODEUNIT_MONITORING_STARTING = "{EAF8765C-0A25-408B-A329-8F3DF91C153E}";
		public const string CODEUNIT_BLOCK_ADDED = "{4D46979A-7DD7-46C6-B7E8-2C897E228552}";
		public const string CODEUNIT_BLOCK_REMOVED = "{FB069FD8-0D70-4046-99B0-C8B864F2955A}";
		public const string CODEUNIT_BLOCK_CONTENT_CHANGED = "{874BA177-F3C0-493F-95B6-95EED2C9905E}";
		public const string CODEUNIT_RENAMED = "{8B2C7035-855E-4F91-9D2D-B0556562D45D}";
		public const string CODEUNIT_OPERANDEN_INFO_STATE = "{F0222017-C8B4-4EE1-B9B9-EC696699FB2D}";
		#endregion codeunit

		#region network
		/// <summary>
		/// The network region is the largest group here. Besides NETWORK_ keys, it holds editor and
		/// validation keys and one CODE_ key, which are grouped here only by placement.
		/// </summary>
		public const string NETWORK_SELECTION_CHANGED = "{88572BA7-7D7E-49CA-8427-AEFCBA0E16C5}";
		public const string NETWORK_VIEW_CHANGED = "{BA5DF364-7F76-4039-A273-6907B74E8194}";
		public const string NETWORK_LIST_CHANGED = "{C0F81569-DCDD-40E2-8EF8-164CE8808A8F}";
		public const string NETWORK_CHANGED = "{5D2F1294-106D-4C65-853A-B0DE1D720704}";
		public const string NETWORK_REGISTER = "{DF24FA56-24E1-4548-A91C-DDA1EFB4A363}";
		public const string NETWORK_CREATE = "{F84D30AD-C5BD-408F-9DF5-FBB74C80BC0D}";
		public const string NETWORK_DOCUMENT_SELECTION_CHANGED = "{8A3800CC-802F-477E-8C7A-057ABB6BF15E}";
		public const string NETWORK_DOCUMENT_FORMAT_CALL = "{CE065E52-4C35-4D21-8931-755815326510}";
		public const string NETWORK_EXPAND_CHANGED = "{4F890052-B01D-4283-9C25-BFEFB4671250}";
		public const string NETWORK_SIZECHANGED = "{5F964A82-E599-4EF6-AD7B-F79EA799E360}";
		public const string NETWORK_SCROLL = "{D85C65E3-1860-49AA-BBF2-38802971F405}";
		public const string NETWORK_SET_ACTIVE_AFTER_USER_ACTION = "{39DEE9C8-B203-4D8D-B234-A5E7343D75A3}";
		public const string NETWORK_ZOOMCHANGED = "{4F6BA2CD-7322-43F3-A2D9-454EEE5C8846}";
		public const string NETWORK_CONTEXTMENU_CANEXECUTE = "{F644958E-21A3-4A34-953C-089AA3EA7215}";
		public const string NETWORK_CONTEXTMENU_EXECUTE = "{9342F4C2-346B-441A-8001-BE209053C41A}";
		public const string NETWORK_DOCUMENT_SYMBOL_CHANGED = "{D41307BC-EA1E-4011-B4D2-1101315D0C61}";
		/// <summary>
		/// Both EDITOR_MOUSE keys are declared in the network region. The region has no effect on
		/// their use, so they are referenced exactly like keys from any other region.
		/// </summary>
		public const string EDITOR_MOUSE_ENTER = "{CC79D6E4-C747-442B-AE34-36523E171141}";
		public const string EDITOR_MOUSE_HIT_TEST = "{589E4DC8-9749-431A-9294-E2F6946BD971}";
		public const string NETWORK_OPERANDINFO_VISIBILITY_CHANGED = "{BA6ED807-6170-49C9-9F32-43E6EDB4D1C1}";
		public const string NETWORK_VALIDATE_JUMPMARKS = "{D8BBBD0C-6D73-4064-9B91-2E22475E238C}";
		public const string VALIDATE_DIAGRAM_AND_CREATE_SOURCE_CODE = "{9AFDF085-C518-404C-8476-4FF3E339444B}";
		public const string EDITOR_SCROLL = "{6154AA0C-05C3-4834-A806-2B173394BA5F}";
		/// <summary>
		/// These last two keys of the network region keep the uppercase, brace-wrapped form used by
		/// most entries above them.
		/// </summary>
		public const string DISPOSE_NETWORK_CONTAINER = "{58B9D511-E3E3-41E1-9288-1F903987D864}";
		public const string CODE_SOURCECODE_CHANGED = "{0917FA0E-8756-47AE-BC4B-4CAB88A5C49A}";
		#endregion network

		#region debugger
		/// <summary>
		/// The debugger region holds one key ending in _KEY. Like the other suffixed names, the
		/// suffix is part of the identifier only.
		/// </summary>
		public const string ITEM_CHANGE_INFO_CHANGED_KEY = "{69DF43D8-A76B-423A-8983-57332962BC02}";
		#endregion debugger

		#region search
		/// <summary>
		/// This value uses lowercase hex digits. Any comparison against it must keep that exact
		/// casing, because an uppercase copy would be a different string.
		/// </summary>
		public const string BLOCKSEARCH_GET_SEARCHABLE_BLOCK_FOR_BLOCK = "{0809527f-90e7-42de-a5cc-7fe43ee4c837}";
		#endregion search

		#region reference management
		/// <summary>
		/// The reference management region holds a single key, declared const like the others.
		/// </summary>
		public const string REFERENCE_LIST_FILTER = "{26FEE0CE-6784-4F86-97EB-8B58C6DCB702}";
		#endregion reference management

		#region graphical
		/// <summary>
		/// The first three graphical keys are written in lowercase hex, while the focus key below
		/// is uppercase. Each value is compared exactly as it is written.
		/// </summary>
		public const string CODEUNIT_GRAPHICAL_REMOVE_FROM_SELECTION = "{fcef6c1f-1fa7-43a8-bc96-ada0baa00c79}";
		public const string CODEUNIT_GRAPHICAL_ADD_TO_SELECTION = "{63c3e084-0663-4c0f-8071-0584bff1ee95}";
		public const string CODEUNIT_GRAPHICAL_SELECT_ITEM = "{702897c3-4255-4de9-826e-3407cba4854b}";
		public const string CODEUNIT_GRAPHICAL_FOCUS_CHANGED = "{8D2DAE45-BA45-415B-8DFE-07C8692B5452}";
		#endregion graphical

		#region contextmenu
		/// <summary>
		/// The context-menu region holds one key under its own region, even though its name shares
		/// the CODEUNIT_GRAPHICAL_ prefix with the graphical keys above.
		/// </summary>
		public const string CODEUNIT_GRAPHICAL_CONTEXTMENU_OPENING = "{0C7237CD-9551-49EA-9724-158BA16BF574}";
		#endregion contextmenu

		#region symbols
		/// <summary>
		/// The symbols region here is separate from the symbols part of variablemanagement above,
		/// and it also holds a wizard-request key. The region name does not change how these keys
		/// are referenced.
		/// </summary>
		public const string ADRESSING_TYPE_CHANGED = "{32B33AEA-FD4D-411D-AD35-C2963D8EC2F4}";
		public const string TYPE_SAFETY_FOR_OPERANDS_CHANGED = "{2F35C96A-ECF9-4ACF-8EA9-B555D835553A}";
		public const string CODEUNIT_GRAPHICAL_REQUEST_WIZARD = "{D4CF6A73-E5C6-4BC0-9518-866CFB476941}";
		#endregion symbols

		#region selection
		/// <summary>
		/// All three selection keys use lowercase hex digits. Any code that writes one of these
		/// values out and reads it back must keep the lowercase form for equality to hold.
		/// </summary>
		public const string CODEUNIT_GRAPHICAL_CLEAR_SELECTION = "{d3ea0d3a-3613-40a3-9ac5-135755997b8b}";
		public const string CODEUNIT_GRAPHICAL_CLEAR_SELECTION_OTHERS = "{f9e4c863-4226-449f-be76-c958ed5d446b}";
		public const string CODEUNIT_GRAPHICAL_SELECTED_TEXT_RANGE_CHANGED = "{4f9c5825-225c-4330-a2a5-71f6c528bf07}";
		#endregion selection

		#region highlights
		/// <summary>
		/// The two highlight keys are separate strings, so showing segments and showing drop marker
		/// points are signalled by different keys.
		/// </summary>
		public const string CODEUNIT_GRAPHICAL_SHOW_SEGMENTS = "{5F2A3911-26F6-4B5D-A541-D79B0D88BE67}";
		public const string CODEUNIT_GRAPHICAL_SHOW_DROP_MARKER_POINTS = "{B00D7433-4616-4033-8A02-65D5837F66EC}";
		#endregion highlights

		#region consistency
		/// <summary>
		/// The consistency region holds one key.
		/// </summary>
		public const string CONSISTENCY_CONTEXTMENU_OPEN_SEMIAUTOMATIC = "{8ED97689-5DBC-4200-B659-56C85AE89548}";
		#endregion consistency

		#region projecttree
		/// <summary>
		/// The project-tree keys begin here. A second region with the same name further down holds
		/// one more key, and splitting them this way has no effect on how they are referenced.
		/// </summary>
		public const string PROJECT_MANAGER_PROJECT_LIST_CHANGED_KEY = "{76406C36-B14E-4ED4-876D-7A6E29A12A00}";
		public const string PROJECT_MANAGER_PROJECT_OPENED = "{3B0F719A-D5BA-4C28-A70C-05F4064E694A}";
		public const string PROJECT_MANAGER_PROJECT_CLOSED = "{5ADCF698-5EB0-4FA7-B792-40DA2E78F538}";
		public const string PROJECT_MANAGER_PRE_PROJECT_CLOSE_COMMIT = "{1E9CAB79-AF8A-41AE-8428-13D7391A6EE2}";
		public const string PROJECT_MANAGER_PROJECT_SAVED = "{5E152CDA-4DCE-4B2E-8A51-B66F5C7E68AA}";
		public const string PROJECT_CONTENT_CHANGED = "{1D4F1703-6D82-4E01-911F-A35CCC21FE0B}";
		/// <summary>
		/// Unlike its uppercase neighbours, this value is written in lowercase hex, and it must be
		/// matched in that exact form.
		/// </summary>
		public const string LAST_PROJECTS_CHANGED = "{0c658043-520a-4e38-ba0c-4c6b2e7c5b60}";
		public const string ADD_TREE_ITEMS_TO_MULTI_SELECTION = "{041E15B4-27F9-4119-845D-1059CB1B5E16}";
		public const string CLEAR_PROJECT_TREE_SELECTION = "{BA13B04F-D690-43EC-9349-FF177DBEAFB9}";
		public const string SELECT_SINGLE_TREE_ITEM_IN_PROJECT_TREE = "{1EDA70E9-6620-4BBC-AAA8-27BDC6069C1F}";
		#endregion projecttree

		#region command
		/// <summary>
		/// The command region holds one key.
		/// </summary>
		public const string COMMAND_MANAGER_COMMAND_GROUPS_CHANGED = "{CF88FB48-6B66-45B7-9762-9BAD6ED337D2}";
		#endregion command

		#region editor
		/// <summary>
		/// The editor region collects CODE_EDITOR_ keys. Two more CODE_EDITOR_ keys are declared in
		/// the code-editor part of variablemanagement, and all of them are reached through this
		/// struct in the same way.
		/// </summary>
		public const string CODE_EDITOR_HAS_ERRORS_CHANGED = "{B7159A98-328A-4C07-B033-F2FB19E6629D}";
		public const string CODE_EDITOR_USERINTERFACE_UPDATE = "{3F45A12C-BED1-42FA-BC01-EB8D6E88281D}";
		public const string CODE_EDITOR_GRAPHICAL_CREATED_RECURSION = "{E949B754-1FC4-4D26-8E5C-4F933E69BE98}";
		public const string CODE_EDITOR_GRAPHICAL_CREATED_GROUPS = "{3BCFBB3E-019D-4394-93B7-7388308A2B19}";
		public const string CODE_EDITOR_GRAPHICAL_CREATED_VIEW_MODELS = "{6FA2A3C7-1736-408D-8965-063266F2619A}";
		public const string CODE_EDITOR_VALIDATE_DOCUMENT = "{BA503365-053C-494E-830C-EBD1FC7BAF7B}";
		public const string CODE_EDITOR_UPDATE_OPERANDINFO = "{88A62FAE-BA95-4B4E-B016-8705A8482B48}";
		#endregion editor

		#region HMI
		/// <summary>
		/// The HMI drop-target show and hide keys are separate strings, so code that handles both
		/// has to check each one.
		/// </summary>
		public const string HMI_SET_NEW_SVGCONTENT = "{1033373D-26F2-4617-8586-2044A1BC4410}";
		public const string HMI_PROJECT_OVERVIEW_REFRESH = "{C59C448F-F215-4E8A-81BC-BFD5D85BFA91}";
		public const string HMI_PLC_ASSIGNMENT_CHANGED_STARTDISPLAY = "{F32DDC17-FDD8-4A7C-AADD-8D226239C7D8}";
		public const string HMI_DROPTARGET_SHOW = "{914815D7-6FBA-4437-A059-34C1A6F89734}";
		public const string HMI_DROPTARGET_HIDE = "{065311D8-ABD4-4BDE-A1CC-88243354D756}";
		public const string HMI_INSERT_VARIABLE_IN_EDITOR = "{47CFD034-057C-45B3-9DDB-8AE3F8944D8A}";
		public const string HMI_INSERT_CONTROL_IN_EDITOR = "{91C188E7-8E2A-4C9E-9F43-40F466EC2226}";
        public const string HMI_TRANSLATIONS_LIST_CHANGED = "{269427C5-B082-47F9-A7CD-5AAB70E5A311}";
		#endregion HMI

		#region specialcontainmer
		/// <summary>
		/// Within this region, the first key is uppercase while the next two are lowercase. Each
		/// one must be compared exactly as written.
		/// </summary>
		public const string ACTIVE_DISPLAY_CHANGE = "{0F94A544-000A-4AD1-9C7A-478F8787EA4F}";
		public const string ACTIVE_DEVICE_CHANGE = "{d96b7e3e-bde9-4fe6-9fe1-d24c030d6fac}";
		public const string RESET_PLC = "{e1754d17-140e-483d-a2f5-ef3f9502d663}";
		public const string DEVICE_IP_ADDRESS_CHANGED = "{5E81F5D3-72D5-46B1-8AC8-30F379B1679A}";
		public const string CREATE_DEVICE_VIEW_IMAGES = "{B828893A-800A-48E1-8D8E-7D8D67490BDD}";
		#endregion specialcontainer

		#region diagnosis
		/// <summary>
		/// The diagnosis keys use PascalCase identifiers instead of the uppercase style used
		/// elsewhere, so callers must spell them exactly this way. Their values have the same
		/// brace-wrapped format as all the others.
		/// </summary>
		public const string DiagnosticEventKeyClientConnected = "{EA000628-152D-4031-9D63-7E784A4D2DDB}";
		public const string DiagnosticEventKeyClientDisConnected = "{64D20392-BB98-4D55-8B82-BA5E2CFBB656}";
		public const string DiagnosticEventKeyClientOpen = "{A510EDA1-8004-4EEA-B856-37220C0E151F}";
		public const string DiagnosticEventKeyClientClose = "{CA563EA3-BECF-4A9A-9DC4-7E7E12A3D8C2}";
		#endregion diagnosis

		#region projecttree
		/// <summary>
		/// This project-tree key is declared apart from the earlier project-tree region, but it is
		/// still a member of the same struct and is referenced the same way.
		/// </summary>
		public const string PROJECTTREE_SETFOCUS = "{699AFAA6-4FAE-4C03-919F-609462A0C1CB}";
		#endregion projecttree

		#region core
		/// <summary>
		/// The core region is the last group. Its six keys are const and uppercase, like most
		/// entries in the catalogue.
		/// </summary>
		public const string PROJECT_COMPILED = "{B4362AC3-AFAA-40B4-A376-702967418FF7}";
		public const string SELECTION_CHANGED = "{36BF2531-3ABB-4A4E-95B3-ECADA211C6C2}";
		public const string SYSTEM_BLOCK_WAS_OVERWRITTEN = "{25DAD5C5-E86C-4C69-8A4A-1ADD4C929837}";
		public const string SYSTEM_BLOCK_WAS_ADDED = "{108D6228-51D7-4068-BD1C-887240E09BEE}";
		public const string CODE_UNIT_VALIDATE_ALL_DOCUMENTS = "{5153A31E-7FAB-4FDF-87C8-03DC676C97DC}";
		public const string USAGES_CHANGED = "{228C8056-31F8-415E-906B-C93A1CF3C284}";
		#endregion core
	}
}
