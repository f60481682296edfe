namespace Pelnolia.VPSystem.VPTypes.Constants
{
    /// <summary>
    /// XML attribute names of the configuration files. Many values repeat ("name", "assembly",
    /// "type", "id", "source"), so an attribute is identified by the element it is read from, not
    /// by its string alone.
    /// </summary>
    public struct SVPConfigurationAttributes
    {
        #region Framework element attributes

        //! attribute licencee of element framework
        public const string FrameworkInfoLicencee = "licencee";

        //! attribute name of element framework
        public const string FrameworkInfoName = "name";

        //! attribute value of element framework
        public const string FrameworkInfoValue = "value";

        //! attribute daterange of element framework
        public const string FrameworkInfoDateRange = "daterange";

        //! attribute owner of element framework
        public const string FrameworkInfoOwner = "owner";

        //! attribute country of element framework
        public const string FrameworkInfoCountry = "country";

        //! attribute postalcode of element framework
        public const string FrameworkInfoPostalcode = "postalcode";

        //! attribute city of element framework
        public const string FrameworkInfoCity = "city";

        //! attribute address of element framework
        public const string FrameworkInfoAddress = "address";

        //! attribute small of element framework
        public const string FrameworkInfoSmall = "small";

        //! attribute large of element framework
        public const string FrameworkInfoLarge = "large";

        //! attribute source of element framework
        public const string FrameworkInfoSource = "source";

        //! attribute defaultStyle of element framework
        public const string FrameworkInfoStyle = "defaultStyle";

        //! attribute assembly of element framework
        public const string FrameworkInfoLogoAssembly = "assembly";

        // ! attribute HmiFilesProg of element framework
        public const string FrameworkInfoHmiFilesProg = "HmiFilesProg";

        // ! attribute ConfigFiles of element framework
        public const string FrameworkInfoConfigFiles = "ConfigFiles";

        // ! attribute LanguagesFiles of element framework
        public const string FrameworkInfoLanguagesFiles = "LanguagesFiles";

        // ! attribute DefaultLanguage of element framework
        public const string FrameworkInfoDefaultLanguage = "DefaultLanguage";

        // ! attribute DefaultMnemonic of element framework
        public const string FrameworkInfoDefaultMnemonic = "DefaultMnemonic";

        // ! attribute PublicFiles of element framework
        public const string FrameworkInfoPublicFiles = "PublicFiles";

        // ! attribute HmiFilesUser of element framework
        public const string FrameworkInfoHmiFilesUser = "HmiFilesUser";

        // ! attribute EtherCATFiles of element framework
        public const string FrameworkInfoEtherCATFiles = "EtherCATFiles";

        // ! attribute ProfibusFiles of element framework
        public const string FrameworkInfoProfibusFiles = "ProfibusFiles";

        // ! attribute ProfinetFiles of element framework
        public const string FrameworkInfoProfinetFiles = "ProfinetFiles";

        // ! attribute EECFiles of element framework
        public const string FrameworkInfoEECFiles = "EECFiles";
        #endregion

        #region Command element attributes
        //! attribute class of element commandtable
        public const string CommandClass = "class";

        //! attribute type of element commandtable
        public const string CommandType = "type";

        //! attribute category of element commandtable
        public const string CommandCategory = "category";

        //! attribute group of element commandtable
        public const string CommandGroup = "group";

        //! attribute sort of element commandtable
        public const string CommandSort = "sort";

        //! attribute id of element commandtable
        public const string CommandId = "id";

        //! attribute label of element commandtable
        public const string CommandLabel = "caption";

        //! attribute parameter of element commandtable
        public const string CommandParameter = "param";

        //! attribute isTree of element commandtable
        public const string CommandFlagTree = "isTree";

        //! attribute isContext of element commandtable
        public const string CommandFlagContext = "isContext";

        //! attribute isQuick of element commandtable
        public const string CommandFlagQuick = "isQuick";

        //! attribute isMain of element commandtable
        public const string CommandFlagMain = "isMain";

        //! attribute isProjectToolbar of element commandtable
        public const string CommandFlagProjectTreeToolbar = "isProjectToolbar";

        //! attribute isCatalogToolbar of element commandtable
        public const string CommandFlagCatalogTreeToolbar = "isCatalogToolbar";

        //! attribute isMainQuick of element commandtable
        public const string CommandFlagMainQuick = "isMainQuick";

        //! attribute isSeparator of element commandtable
        public const string CommandFlagSeparator = "isSeparator";

       
        //! attribute image of element commandtable
        public const string CommandImageSmall = "image";

        //! attribute system of element commandinterface
        public const string CommandLicSystem = "system";

        //! attribute cmd of element commandinterface
        public const string CommandInterfaceParameter = "cmd";

        //! attribute name of element pluginiterface
        public const string CommandInterfacePlugin = "name";

        //! attribute asm of element pluginiterface
        public const string CommandInterfaceAssembly = "asm";
        #endregion

        #region Feature element attributes

        //! attribute name of element feature
        public const string FeatureAttribName = "name";

        //! attribute licenseType of element feature
        public const string FeatureAttribLicenseType = "licenseType";

        //! attribute system of element feature
        public const string FeatureAttribLicenseSystem = "system";

        //! attribute package of element feature
        public const string FeatureAttribLicensePackage = "package";

        //! attribute type of element feature
        public const string FeatureAttribToggleContext = "type";

        //! attribute toogleEnabled of element feature
        public const string FeatureAttribToggleEnable = "toogleEnabled";

        //! attribute id of element catalog
        public const string FeatureCatalogAttribId = "id";

        //! attribute asm of element catalog
        public const string FeatureCatalogAttribAssembly = "asm";

        //! attribute type of element pdusize context
        public const string FeaturePduSizeContextType = "device";

        //! attribute pduSize480 of element pdusize
        public const string FeaturePduSize480 = "pduSize480";

        //! attribute pduSize960 of element pdusize
        public const string FeaturePduSize960 = "pduSize960";

        #endregion

        #region DataConnection element attributes

        //! attribute assembly of element DataConnection
        public const string DataConnectionProvider = "assembly";

        //! attribute name of element DataConnection
        public const string DataConnectionName = "name";

        //! attribute type of element DataConnection
        public const string DataConnectionBindingType = "type";

        //! attribute source of element DataConnection
        public const string DataConnectionServer = "source";

        //! attribute database of element DataConnection
        public const string DataConnectionDatabase = "database";

        //! attribute userID of element DataConnection
        public const string DataConnectionUser = "userID";

        //! attribute pwd of element DataConnection
        public const string DataConnectionPassword = "pwd";
        #endregion

        #region Compiler element attributes

        //! attribute name of element wrapper
        public const string CompilerWrapperName = "name";

        //! attribute assembly of element wrapper
        public const string CompilerWrapperAssembly = "assembly";

        //! attribute wrapper of element wrapper
        public const string CompilerWrapperProvider = "wrapper";

        //! attribute name of element controller
        public const string CompilerControllerName = "name";

        //! attribute assembly of element controller
        public const string CompilerControllerAssembly = "assembly";

        //! attribute bibliothek of element controller
        public const string CompilerControllerProvider = "bibliothek";

        /// <summary>
        /// Attribute name of a controller element; "basetype" is all lowercase.
        /// </summary>
        public const string CompilerControllerBaseType = "basetype";

        /// <summary>
        /// Uses the same "type" string as CommandType, DataConnectionBindingType and
        /// FeatureAttribToggleContext.
        /// </summary>
        public const string CompilerControllerType = "type";

        #endregion

        #region S7Syntax element attributes

        //! attribute active of element syntax
        public const string S7SyntaxFlagActive = "active";
        #endregion
    }
}
