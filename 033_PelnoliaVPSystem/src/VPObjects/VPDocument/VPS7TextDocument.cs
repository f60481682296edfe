using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;


namespace Pelnolia.VPSystem.VPObjects.VPDocument
{
	/// <summary>
	/// S7 text document item class
	/// </summary>
	public class VPS7TextDocument : VPElement, IVPS7Document
	{
		#region members

		/// <summary>
		/// Defines the unique name for the delete command
		/// </summary>
		private const string DeleteCommandName = "deleteDocument";
		/// <summary>
		/// Loaded on the first read of Content. While it is null, Exchange writes nothing back.
		/// </summary>
		private FlowDocument _content;
		private IVPCommands _commands;

		#endregion members

		#region c'tor / d'tor

		/// <summary>
		/// Registers the item creator within the item factory
		/// </summary>
		public static bool RegisterCreator()
		{
			// The creator builds this type only for item/documents/document data.
			return VPItemFactory.Instance.RegisterCreator(new VPS7TextDocumentCreator());
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VPS7TextDocument" /> class
		/// </summary>
		/// <param name="owner">The item owner</param>
		/// <param name="data">The item data object</param>
		/// <param name="ownerProject">The owner project of the item</param>
		public VPS7TextDocument(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
			: base(owner, data, ownerProject)
		{
			Initialize();
		}

		/// <summary>
		/// Frees all assigned resources
		/// </summary>
		protected override void OnDispose()
		{
			// Commands are unregistered before the base class releases the item.
			UnregisterCommands();

			base.OnDispose();
		}

		/// <summary>
		/// Unregister all registered commands
		/// </summary>
		private void UnregisterCommands()
		{
			VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);
		}

		/// <summary>
		/// Initializes this instance
		/// </summary>
		private void Initialize()
		{
			this.ItemUI.ImageSource = "/Pelnolia.Icons;component/Environment/Dokument_16.png";
			this.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Environment/DokumentOpen_16.png";
			this.ItemUI.ItemTree.IsVisible = true;
			this.ItemUI.ItemTree.HelpTopic = "s7s.window.Texteditor";

			// Registered under this instance; OnDispose and DeleteDocument remove them again.
			VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this, null);

			// Must follow the image assignments above because it reads ExpandedImageSource.
			EvaluateIconSource();
		}

		/// <summary>
		/// Creates the document.
		/// </summary>
		/// <returns></returns>
		private FlowDocument CreateDocument()
		{
			// Stored XAML is parsed only if it is non-empty, does not start with "<NONE" and every
			// element passes IsAllowedXamlElement. Otherwise an empty FlowDocument is returned.
			XElement xContent = this.ItemData.Configurations.GetXmlValue(@"content", @"x_value");
			if (xContent != null)
			{
				// This strips Image.Source contents from xContent itself, before the element check
				// runs.
				string xamlSource = this.MakeValidXamlSource(xContent);
				if (string.IsNullOrEmpty(xamlSource) == false && xamlSource.StartsWith("<NONE") == false
					&& xContent.DescendantsAndSelf().All(VPS7TextDocument.IsAllowedXamlElement))
				{
					// XamlReader creates whatever types the markup names, which is why the element
					// check precedes it. A root that is not a FlowDocument yields null, and
					// Content then parses again on the next read.
					object doc = XamlReader.Parse(xamlSource);
					return doc as FlowDocument;
				}
			}

			return new FlowDocument();
		}

		/// <summary>
		/// Makes the document content to a valid XAML source which could be load and savey by the <see cref="XamlReader"/> and <see cref="XamlWriter"/>.
		/// </summary>
		/// <param name="xSrc">The xml source which could be tranformed to a valid XAML format.</param>
		/// <returns></returns>
		private string MakeValidXamlSource(XContainer xSrc)
		{
			if (xSrc == null)
				return string.Empty;

			this.CheckNodes(xSrc.Elements());

			return xSrc.ToString();
		}

		/// <summary>
		/// Determines whether the element describes flow document content which may be passed to the <see cref="XamlReader"/>.
		/// </summary>
		/// <param name="x">The element to check.</param>
		/// <returns><c>true</c> if the element is allowed; otherwise, <c>false</c>.</returns>
		private static bool IsAllowedXamlElement(XElement x)
		{
			// Elements outside the WPF presentation namespace are refused.
			XNamespace presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
			if (x.Name.Namespace != presentation)
				return false;

			// An attribute in any namespace other than none or xml, such as x:Name or x:Class,
			// rejects the element. Namespace declarations themselves pass.
			if (x.Attributes().Any(a => !a.IsNamespaceDeclaration && a.Name.Namespace != XNamespace.None && a.Name.Namespace != XNamespace.Xml))
				return false;

			// Property elements like "Paragraph.Inlines" are judged by the owner type name before
			// the dot.
			string typeName = x.Name.LocalName.Split('.')[0];
			if (typeName == "Image" || typeName == "TextDecoration" || typeName == "TextDecorationCollection")
				return true;

			// From System.Windows.Documents, only FlowDocument, TableColumn and TextElement
			// subclasses such as Paragraph, Run or Table pass.
			Type docType = typeof(FlowDocument).Assembly.GetType("System.Windows.Documents." + typeName);
			if (docType != null)
				return docType == typeof(FlowDocument) || docType == typeof(TableColumn) || typeof(TextElement).IsAssignableFrom(docType);

			// Any other name passes only when it is a System.Windows.Media type in the assembly of
			// TextDecoration, e.g. SolidColorBrush.
			return typeof(TextDecoration).Assembly.GetType("System.Windows.Media." + typeName) != null;
		}

		/// <summary>
		/// Checks the elements within the nodes collection. If the XElement Name contains <code>Image.Source</code>
		/// the child elements will remove.
		/// </summary>
		/// <param name="nodes">For precessing element collection.</param>
		private void CheckNodes(IEnumerable<XElement> nodes)
		{
			foreach (XElement x in nodes)
			{
				if (x.Name.LocalName == "Image.Source")
				{
					// RemoveAll drops children and attributes, so the image keeps no source and
					// the recursion below finds nothing.
					x.RemoveAll();
				}

				if (x.HasElements)
				{
					this.CheckNodes(x.Elements());
				}
			}
		}

		/// <summary>
		/// Evaluates the icon source depending of the status of the children.
		/// </summary>
		internal void EvaluateIconSource()
		{
			if (this.ItemUI == null)
			{
				return;
			}

			// The open icon shows while at least one subitem is not deleted.
			this.ItemUI.ImageSource = this.SubItems.Any(item => item.ItemData.Status != EVPItemStatus.Deleted) ? this.ItemUI.ExpandedImageSource : @"/Pelnolia.Icons;component/Environment/Dokument_16.png";
		}

		#endregion c'tor / d'tor

		#region interface IVPS7Document

		/// <summary>
		/// Gets the enumeration of folders
		/// </summary>
		public IEnumerable<IVPDocumentOwner> Folders
		{
			get
			{
				return this.SubItems.OfType<IVPDocumentOwner>().Where(item => item.ItemData.Status != EVPItemStatus.Deleted).Select(item => item);
			}
		}

		/// <summary>
		/// Gets or sets the content.
		/// </summary>
		/// <value>
		/// The content.
		/// </value>
		public FlowDocument Content
		{
			get
			{
				// A null result from CreateDocument is not kept, so the next read parses again.
				return _content ?? (_content = this.CreateDocument());
			}
			set
			{
				// Assigning the same instance does not mark the document as changed.
				if (object.Equals(_content, value))
				{
					return;
				}

				_content = value;
				this.IsChanged = true;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the document is changed.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is changed; otherwise, <c>false</c>.
		/// </value>
		public bool IsChanged
		{
			// The flag is the object's busy status rather than a field, so it reflects any change
			// to that status.
			get { return this.IsObjectBusy(); }
			set
			{
				if (object.Equals(this.IsObjectBusy(), value))
				{
					return;
				}

				if (value)
					this.SetObjectAsChanged();
				else
					this.ResetObjectStatus();

				this.RaisePropertyChanged(p => p.IsChanged);
				// ItemTree is raised as well so bindings on the tree node refresh their changed
				// state.
				this.RaisePropertyChanged(p => p.ItemUI.ItemTree);
			}
		}

		/// <summary>
		/// Gets the language manager instance.
		/// </summary>
		/// <value>
		/// The language manager.
		/// </value>
		private static IVPLanguageManager LanguageManager
		{
			get
			{
				return VPSystemLanguageManager.Instance;
			}
		}

		#endregion interface IVPS7Document

		#region additional methods

		#endregion additional methods

		#region interface IVPTreeItem

		/// <summary>
		/// Gets the caption for TreeItem
		/// </summary>
		public string TreeCaption
		{
			get
			{
				return this.ItemData.Configurations.Name;
			}
		}

		/// <summary>
		/// Gets the tree items
		/// </summary>
		public IEnumerable<object> TreeItems
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the tree business items
		/// </summary>
		public IEnumerable<VPObject> TreeBusinessItems
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the tool tip header
		/// </summary>
		public string TooltipHeader
		{
			get
			{
				return LanguageManager.GetText(5000025, @"@Text Dokument");
			}
		}

		/// <summary>
		/// Gets the tooltip message
		/// </summary>
		public string TooltipMessage
		{
			get
			{
				return this.TreeCaption;
			}
		}

		/// <summary>
		/// Gets the tooltip description
		/// </summary>
		public string TooltipDescription
		{
			get
			{
				return string.Format(@"{0}	: {1}", LanguageManager.GetText(5000030, @"@Anzahl der Ordner"), this.Folders.Count());
			}
		}

		/// <summary>
		/// Gets the tooltip remark
		/// </summary>
		public string TooltipRemark
		{
			get
			{
				return string.Format(@"{0}
{1}
{2}",
					LanguageManager.GetText(5000031, @"@Doppelklicken - Dokument bearbeiten"),
					LanguageManager.GetText(5000028, @"@Rechte Maustaste - Öffnen des Kontextmenüs"),
					LanguageManager.GetText(5000032, @"@F2 Taste - Dokument umbenennen"));
			}
		}

		/// <summary>
		/// Gets the tool tip preview image
		/// </summary>
		public BitmapSource TooltipPreviewImage
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance can rename.
		/// </summary>
		public bool CanRename
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Renames the specified name of the project tree item item.
		/// </summary>
		/// <param name="oldName">The old name.</param>
		/// <param name="newName">The new name.</param>
		public bool Rename(string oldName, string newName)
		{
			if (this.ItemData == null)
			{
				return false;
			}

			// Renaming to the same name changes nothing but still returns true; only missing item
			// data returns false.
			if (!object.Equals(oldName, newName))
			{
				this.ItemData.Configurations.Name = newName;
				this.RaisePropertyChanged(p => p.TreeCaption);
			}

			return true;
		}

		#endregion interface IVPTreeItem

		#region interface IVPCommandsProvider

		/// <summary>
		/// Gets the main command related to this provider.
		/// </summary>
		/// <value>
		/// The main command.
		/// </value>
		public IVPCommand MainCommand
		{
			get { return this.Commands.FirstOrDefault(cmd => cmd.Identifier.IsMainCommand); }
		}

		/// <summary>
		/// Commands detail information of the project tree item
		/// </summary>
		/// <value>
		/// The commands.
		/// </value>
		public IVPCommands Commands
		{
			get { return _commands ?? (_commands = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this)); }
		}

		#endregion interface IVPCommandsProvider

		#region interface IVPCommandExecuteProvider

		/// <summary>
		/// Determines whether the specified command can execute with the passed parameter.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="parameter">The parameter.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute project tree item command] the specified command; otherwise, <c>false</c>.
		/// </returns>
		public bool CanExecuteCommand(IVPCommand command, object parameter)
		{
			if (command != null)
			{
				switch (command.Identifier.Name)
				{
					case @"openDocument":
					case VPS7TextDocument.DeleteCommandName:
					case @"rename":
						return true;

					case @"saveDocument":
						// Save is offered only while there are unsaved changes.
						return this.IsChanged;
				}
			}
			return false;
		}

		/// <summary>
		/// Executes the action related to the passed command and parameter.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="parameter">The parameter.</param>
		public void ExecuteCommand(IVPCommand command, object parameter)
		{
			if (command != null)
			{
				switch (command.Identifier.Name)
				{
					case VPS7TextDocument.DeleteCommandName:
						// Any answer but Yes, including closing the dialog, cancels the delete.
						if (VPDialogProviderFactory.ShowUserRequestDialog(
							LanguageManager.GetText(5000033),
							string.Format(LanguageManager.GetText(5000034), this.TreeCaption),
							LanguageManager.GetText(5000035),
							null,
							EVPMessageButtons.YesNo,
							@"/Pelnolia.Icons;component/Basic/Help_128.png") != EVPDialogButtonTypes.YesButton)
						{
							break;
						}

						this.DeleteDocument();
						break;

					case @"saveDocument":
						// Nothing is saved when a folder exchange or the validation fails.
						if (this.Exchange() == false)
							break;

						// A failed Save leaves the document marked as changed.
						this.IsChanged = !this.ItemData.Save();
						break;

					case @"rename":
						VPModelCommands.ProjectTreeNodeRename.Execute(this, null);
						break;

					default:
						// Other commands go to the event manager when one exists and are otherwise
						// ignored.
						if (VPBindingManager.Instance.ModelViewManager.EventManager != null)
						{
							VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(this, command);
						}
						break;
				}
			}
		}

		internal void DeleteDocument()
		{
			// Order: mark as deleted, detach from the owner, drop the commands, then close the
			// applications showing it.
			this.ItemData.Status = EVPItemStatus.Deleted;
			this.SetObjectAsDeleted();
			this.ItemOwner.SubItems.Remove(this);
			this.UnregisterCommands();

			// close applications if items has been deleted in the project tree
			// inside the application window the visibilites of applications and items will update
			VPBindingManager.Instance.ModelViewManager.ApplicationManager.CloseApplications(this);
		}

		/// <summary>
		/// Exchanges the documents and folders content to the specified data base.
		/// </summary>
		public bool Exchange()
		{
			// is there any folder which could not be exchanged
			var notSafed = this.Folders.Where(folder => folder.Exchange() == false);
			// Folders and the Where filter are lazy, so folders are exchanged one by one and the
			// loop stops at the first failure. Later folders are not exchanged.
			foreach (var folder in notSafed)
			{
				// at least on item could not be saved...
				VPLoggingFunctions.Write(this, string.Format("Exchanging the folder content of documents {0} is failed", folder.Name), VPLogCategory.ProjectLog);
				return false;
			}

			// Content is written only when it is changed and loaded, so an unloaded document keeps
			// its stored XAML. The subitem validation below runs either way.
			if (this.IsChanged && _content != null)
			{
				// the document must be exchanged via the Background dispatcher because it use XElement objects which are not allowed to use between different threads.
				// another solution is to create a new XElement with the XElement.Parse(string) method. using the XamlWriter.Save(object) method.
				VPApplicationDispatcherContainer.BackgroundAction(() =>
				{
					this.ItemData.Configurations.SetValue(@"content", @"x_value", XElement.Parse(XamlWriter.Save(Content)), VPDataConvertFunction.EVPValueType.Element);
				});
			}

			// otherwise save the current project for folders
			if (this.ItemData.Validate(this.SubItems) == false)
			{
				VPLoggingFunctions.Write(this, string.Format("Validate of documents collection {0} is failed", this.Name), VPLogCategory.ProjectLog);
				return false;
			}

			return true;
		}

		#endregion interface IVPCommandExecuteProvider

		#region interface IVPCommandDetailInformation

		public IVPCommand DeleteCommand
		{
			get { return this.Commands.GetCommandByName(DeleteCommandName); }
		}

		#endregion interface IVPCommandDetailInformation

		#region class VPS7TextDocumentCreator

		/// <summary>
		/// Item creator class that will be used within the item factory
		/// </summary>
		private class VPS7TextDocumentCreator : VPItemFactoryCreator
		{
			#region interface IVPItemCreator

			/// <summary>
			/// Creates the project tree item related to the passed item collection
			/// </summary>
			/// <returns>
			/// Project tree item container
			/// </returns>
			public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
			{
				// Null data yields null rather than an exception.
				if (data == null)
				{
					return null;
				}

				if ((data.ItemClass.Value == @"item") && (data.ItemType.Value == @"documents") && (data.ItemCategory.Value == @"document"))
				{
					return new VPS7TextDocument(owner, data, ownerProject);
				}

				return null;
			}

			#endregion interface IVPItemCreator
		}

		#endregion class VPS7TextDocumentCreator
	}
}
