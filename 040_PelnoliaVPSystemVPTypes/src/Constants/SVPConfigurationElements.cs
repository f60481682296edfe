namespace Pelnolia.VPSystem.VPTypes.Constants
{
    /// <summary>
    /// XML element names of the configuration files, grouped by configuration section. Element
    /// names are case-sensitive in XML, so "Framework" and "Interface" must keep their capitals,
    /// while "item", "feature" and similar names stay lowercase.
    /// </summary>
    public struct SVPConfigurationElements
    {


        #region Framework element attributes

        //! element Framework
        public const string FrameworkInfoFramework = "Framework";

        //! element Product
        public const string FrameworkInfoProduct = "Product";

        //! element Copyright
        public const string FrameworkInfoCopyright = "Copyright";

        //! element Company
        public const string FrameworkInfoCompany = "Company";

        //! element Icon
        public const string FrameworkInfoIcon = "Icon";

        //! element Image
        public const string FrameworkInfoImage = "Image";

        //! element <StartupInfo>
        public const string FrameworkInfoStartupInfo = "StartupInfo";

        //! element <Logo> of <StartupInfo>
        public const string FrameworkInfoLogo = "Logo";

        //! element <Paths>
        public const string FrameworkInfoPaths = "Paths";

        #endregion

        #region Command element attributes

        //! element <Pelnolia.Commands>
        public const string CommandContainer = "Pelnolia.Commands";

        //! CommandInterface item
        public const string CommandItem = "item";

        //! CommandInterface element
        public const string CommandInterface = "Interface";

        //! CommandInterface keyGesture
        public const string CommandGesture = "keyGesture";

        //! CommandInterface element key
        public const string CommandGestureKey = "key";

        //! CommandInterface element modifiers
        public const string CommandGestureModifiers = "modifiers";

        //! CommandInterface element caption
        public const string CommandGestureCaption = "caption";

        #endregion

        #region Feature  element attributes

        //! element <Pelnolia.FeatureToggles>
        public const string FeatureRootContainer = "Pelnolia.FeatureToggles";
        //! element <license>
        public const string FeatureLicenseContainer = "license";
        //! element <exclude>
        public const string LicenseExclude = "exclude";
        //! element <include>
        public const string LicenseInclude = "include";
        
        //! element <feature>
        public const string FeatureContainer = "feature";
        //! element <toggle>
        public const string FeatureToggle = "toggle";

        //! element <catalogs>
        public const string FeatureCatalogs = "catalogs";
        //! element <catalog>
        public const string FeatureCatalog = "catalog";

        #endregion

        #region DataConnection  element attributes

        //! element <vipabindings>
        public const string DataConnectionContainer = "vipabindings";

        //! element <binding>
        public const string DataConnectionBinding = "binding";
        #endregion

        #region Compiler  element attributes

        //! element <externals>
        public const string CompilerExternalContainer = "externals";

        //! element <wrapper>
        public const string CompilerWrapper = "wrapper";

        //! element <controllers>
        public const string CompilerControllerContainer = "controllers";

        //! element <controller>
        public const string CompilerController = "controller";
        #endregion

        #region S7Syntax  element attributes

        //! element <syntax>
        public const string S7SyntaxContainer = "syntax";

        //! element <AWL>
        public const string S7SyntaxAwl = "AWL";

        //! element <FUP>
        public const string S7SyntaxFup = "FUP";

        //! element <KOP>
        public const string S7SyntaxKop = "KOP";

        //! element <SCL>
        public const string S7SyntaxScl = "SCL";

        //! element <CFC>
        public const string S7SyntaxCfc = "CFC";

        //! element <GRAPH>
        public const string S7SyntaxGraph = "GRAPH";

        //! element <keywords>
        public const string S7KeywordContainer = "keywords";

        //! element <keyword>
        public const string S7KeywordNode = "keyword";

        //! attribute <Name>
        public const string S7KeywordAttribName = "Name";

        //! attribute <Group>
        public const string S7KeywordAttribGroup = "Group";

        #endregion

    }
}
