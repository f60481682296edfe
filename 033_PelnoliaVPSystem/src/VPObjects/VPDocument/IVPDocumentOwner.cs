using System.Collections.Generic;
using System.Windows.Documents;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using System;
using System.Drawing;
using System.Windows;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPElements;


namespace Pelnolia.VPSystem.VPObjects.VPDocument
{
    #region Interfaces

    /// <summary>
    /// Implements <see cref="ICommandExecuter" />, 
    /// <see cref="ICommandsProvider" />, 
    /// <see cref="ICommandExecuteProvider" />, 
    /// <see cref="IVPTreeItemExtension" />,
    /// <see cref="IVPExchangeable" />,
    /// <see cref="IVPFolderOwner" />,
    /// <see cref="IVPTreeItemTooltipOwner" />,
    /// <see cref="IVPTreeItemDelete" />,
    /// <see cref="IVPTreeItemRename" />
    /// </summary>
    public interface IVPS7Document: IVPCommandExecuter, IVPCommandsProvider, IVPCommandExecuteProvider, IDisposable,
                                    IVPTreeItemExtension, IVPFolderOwner, IVPExchangeable, IVPTreeItemRename, 
                                    IVPTreeItemTooltipOwner, IVPTreeItemDelete
    {
        /// <summary>
        /// gets or sets <see cref="IEnumerable{T}"/> of <see cref="VPFolders.IVPAbstractFolder" />
        /// </summary>
        IEnumerable<IVPDocumentOwner> Folders { get; }

        /// <summary>
        /// gets the <see cref="IVPItemDataObject" /> of this instance
        /// </summary>
        new IVPItemDataObject ItemData { get; }

        /// <summary>
        /// gets or sets Document content.
        /// </summary>
        FlowDocument Content { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether document is changed.
        /// </summary>
        bool IsChanged { get; set; }
        
    }

    /// <summary>
    /// Is the owner of <see cref="IVPDocument"/>
    /// Implements <see cref="IVPCommandExecuter"/>, <see cref="IVPCommandsProvider"/>, <see cref="IVPCommandExecuteProvider"/>, <see cref="IVPFolderOwner"/>, <see cref="IVPTreeItemExtension"/>
    /// </summary>
    public interface IVPDocumentOwner : IVPCommandExecuter, IVPCommandsProvider, IVPCommandExecuteProvider, IDisposable, IVPTreeItemExtension, IVPFolderOwner, IVPExchangeable, IVPTreeItemRename, IVPTreeItemTooltipOwner, IVPTreeItemDelete
    {
        /// <summary>
        /// gets the Documents owned by this instance
        /// </summary>
        IEnumerable<IVPS7Document> Documents { get; }

        /// <summary>
        /// gets the <see cref="IVPItemDataObject"/> of this instance
        /// </summary>
        new IVPItemDataObject ItemData { get; }
    }

    /// <summary>
    /// Defines the type of generated report file.
    /// </summary>
    public enum EVPReportType
    {
        /// <summary>
        /// pdf
        /// </summary>
        Pdf,
        /// <summary>
        /// RTF: Rich Text Format (You need MS Office)
        /// </summary>
        Doc,
        /// <summary>
        /// DocX: XML Generation (You don't need MS Office)
        /// </summary>
        DocX,
        /// <summary>
        /// Simple Text File
        /// </summary>
        Tx,
        /// <summary> do not use it!!! </summary>
        [System.Obsolete("do not use", true)]
        Rtf,
        /// <summary> do not use it!!! </summary>
        [System.Obsolete("do not use", true)]
        Html
    }

    /// <summary>
    /// A data exchange class for report configurations and objects.
    /// </summary>
    public interface IVPReportExchangeInfo : IDisposable
    {
        /// <summary>
        /// Gets the object data source to generate the report from.
        /// </summary>
        IVPItemDataObject ObjectDataSource { get; }

        /// <summary>
        /// Gets the item object source to generate the report from.
        /// </summary>
        IVPItem ItemObjectSource { get; }

        /// <summary>
        /// Gets or sets the path to the generated report file.
        /// </summary>
        string ReportFullPath { get; set; }

        /// <summary>
        /// Gets or sets the report content stream.
        /// </summary>
        System.IO.MemoryStream ReportContentStream { get; set; }

        /// <summary>
        /// Gets or sets the type (format) of the report content.
        /// </summary>
        EVPReportType ReportContentType { get; set; }

        /// <summary>
        /// gets the report configuration data
        /// </summary>
        Dictionary<string, IVPReportConfigurationDataContent> ReportConfigurationData { get; }

        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        /// <value>
        /// The color of the background.
        /// </value>
        System.Drawing.Color BackgroundCiColor { get; set; }

        /// <summary>
        /// Gets or sets the color of the foreground.
        /// </summary>
        /// <value>
        /// The color of the foreground.
        /// </value>
        System.Drawing.Color ForegroundCiColor { get; set; }

        /// <summary>
        /// Gets or sets the graphical scale factor.
        /// </summary>
        /// <value>
        /// The graphical scale factor.
        /// </value>
        float ScaleFactor { get; set; }

        /// <summary>
        /// executes command, it's used for {IVPItemExtension.Command}, i.e. with IVPItemExtension.Command = "exportasrtf", the report information will be exported as Rich Text file format
        /// </summary>
        /// <param name="commandParameter"> </param>
        bool ExecuteCommand(string commandParameter);

        /// <summary>
        ///prepares report data
        /// </summary>
        bool OnPrepareReportData();

        /// <summary>
        /// Saves the report configuration data to project.
        /// </summary>
        /// <returns></returns>
        bool SaveReportConfigurationDataToProject();
    }

    /// <summary>
    /// report configuration data content
    /// </summary>
    public interface IVPReportConfigurationDataContent
    {
        /// <summary>
        /// gets the <see cref="TypeCode"/> of content
        /// </summary>
        TypeCode ContentType { get; }
        
        /// <summary>
        /// gets the content
        /// </summary>
        object Content { get; }
    }

    /// <summary>
    /// Containes constants of report configuration keys
    /// </summary>
    public struct SVPReportConfigurationKeys
    {
        /// <summary>
        /// const report field name: Creator
        /// Example field markups:
        /// {CREATOR}
        /// </summary>
        public const string CreatorField = @"CREATOR";
        /// <summary>
        /// const report field name: Project Name
        /// Example field markups:
        /// {PROJECT}
        /// </summary>
        public const string ProjectField = @"PROJECT";
        /// <summary>
        /// const report field name: Project Author
        /// Example field markups:
        /// {AUTHOR}
        /// </summary>
        public const string AuthorField = @"AUTHOR";
        /// <summary>
        /// const report field name: ComponentInfo - Review - Customer
        /// Example field markups:
        /// {CUSTOMER}
        /// </summary>
        public const string CustomerField = @"CUSTOMER";
        /// <summary>
        /// const report field name: ComponentInfo - Review - State
        /// Example field markups:
        /// {STATE}
        /// </summary>
        public const string StateField = @"STATE";
        /// <summary>
        /// const report field name: Projecr user defined property - Long Attribute
        /// Example field markups:
        /// {USERFIELDLONG}
        /// </summary>
        public const string UserField1 = @"USERFIELDLONG";
        /// <summary>
        /// const report field name: Project user defined property - Short Attribute
        /// Example field markups:
        /// {USERFIELDSHORT}
        /// </summary>
        public const string UserField2 = @"USERFIELDSHORT";
        /// <summary>
        /// Filter code, which configure what should be printed and what shouldn't
        /// </summary>
        public const string FilterProperties = "FILTER";

        /// <summary>
        /// Update storage location for selected cover sheet
        /// A path to the cover sheet is stored inside the project file user application data dir as XML format and an addiotional stream collection is created. 
        /// If a cover sheet is selected, cover sheet content stream is stored as <see cref="string"/> type.
        /// "COVERSHEETPATH"
        /// </summary>
        public const string CoverSheetPath = "COVERSHEETPATH";
        /// <summary>
        /// Update storage location for selected cover sheet
        /// A path to the cover sheet is stored inside the project file user application data dir as XML format and an addiotional stream collection is created. 
        /// If a cover sheet is selected, cover sheet content stream is stored as <see cref="byte" /> type.
        /// </summary>
        public const string CoverSheetStream = "COVERSHEETSTREAM";

        /// <summary>
        /// Storage location for selected header logo
        /// A path to the header logo is stored inside the project file user application data dir as XML format and an additional stream collection is created.
        /// If a header logo was selected, header logo content stream is stored as <see cref="string"/> type.
        /// </summary>
        public const string HeaderLogoPath = "HEADERLOGOPATH";
        /// <summary>
        /// Storage location for selected header logo
        /// A path to the header logo is stored inside the project file user application data dir as XML format and an additional stream collection is created.
        /// If a header logo was selected, header logo content stream is stored as <see cref="byte" /> type.
        /// </summary>
        public const string HeaderLogoStream = "HEADERLOGOSTREAM";

        /// <summary>
        /// Background color
        /// </summary>
        public const string BackgroundColor = "BACKGROUNDCOLOR_CI";

        /// <summary>
        /// Foreground
        /// </summary>
        public const string ForegroundColor = "FOREGROUNDCOLOR_CI";

        /// <summary>
        /// Scale factor for graphical elements
        /// </summary>
        public const string GraphicalScaleFactor = "GRAPHICALSCALEFACTOR";

        /// <summary>
        /// Program element svg layout
        /// </summary>
        public const string Layout = "PROGRAMLAYOUT";

        /// <summary>
        /// Xml parent element
        /// </summary>
        public const string XmlElementConfig = "reportconfig";
        /// <summary>
        /// Xml element containing key/value pair
        /// </summary>
        public const string XmlElementField = "field";
        /// <summary>
        /// Key xml attribute name 
        /// </summary>
        public const string XmlAttribKey = "key";
        /// <summary>
        /// Value xml attribute name 
        /// </summary>
        public const string XmlAttribValue = "value";
    }
    #endregion
}
