/*
 * Abstract base for plugins. It holds per-instance data: assembly, an XML container, configuration
 * nodes, item, command, content and command groups. It also keeps a clamped zoom value and a
 * status-bar panel, and supplies empty or default virtual hooks. Initialize attaches an item and
 * command, and InitializeCommands creates fresh command groups. OnClose releases the item and
 * status-bar content and disposes the content's disposable DataContext. The output controller is
 * created lazily from the binding manager on first request and then cached.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.VPSystem.VPPlugins
{
    public abstract class VPPlugin : VPObject, IVPPlugin
    {
        #region worker
        public abstract VPCatalogFilterOptionContainer CatalogFilterOptions { get; }
        #endregion

        public string InstanceName
        {
            get; set;
        }

        /// <summary>
        /// Get-only; the constructor sets it to an empty "Interfaces" element, so callers add
        /// children rather than replace it.
        /// </summary>
        public XElement XContainer
        {
            get;
        }

        public IList<IVPConfigurationNode> Configurations
        {
            get;
        }

        public Assembly AssemblyFile { get; set; }

        public string AssemblyFileName
        { get; set; }

        private IVPItem _item;
        public IVPItem Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public IVPCommand Command
        { get; set; }

        public object Content
        { get; set; }

        public VPCommandGroups CommandGroups
        {
            get; set;
        }

        private double _actualZoomValue = 1.0;
        /// <summary>
        /// Values at or below 0.1 are raised to 0.1, so 0.05 or -2 become 0.1 while 1.5 stays. The
        /// result is copied to ZoomFactor and a change notification is raised.
        /// </summary>
        public double ActualZoomValue
        {
            get { return _actualZoomValue; }
            set
            {
                _actualZoomValue = value;
                if (_actualZoomValue <= 0.1)
                {
                    _actualZoomValue = 0.1;
                }
                ZoomFactor = _actualZoomValue;
                this.RaisePropertyChanged("ActualZoomValue");
            }
        }

        /// <summary>
        /// Virtual so subclasses can react to zoom. The base constructor already runs its setter,
        /// before a derived constructor body has run.
        /// </summary>
        public virtual double ZoomFactor
        {
            get;
            set;
        }

        private Panel _statusBarItemContent;
        public virtual Panel StatusBarItemContent
        {
            get
            {
                return _statusBarItemContent;
            }
            set
            {
                _statusBarItemContent = value;
            }
        }

        /// <summary>
        /// Defaults here are no toolbar tray and a collapsed zoom control; subclasses override
        /// these to provide them.
        /// </summary>
        public virtual object CustomApplicationToolbarTray
        {
            get { return null; }
        }

        public virtual Visibility ZoomControlVisibility
        {
            get { return Visibility.Collapsed; }
        }

        #region ctor
        protected VPPlugin()
        {
            // Goes through the ActualZoomValue setter, so ZoomFactor is also 1.0 and a
            // notification fires during construction.
            ActualZoomValue = 1.0;
            XContainer = new XElement("Interfaces");
            Configurations = new List<IVPConfigurationNode>();

            // The Grid is created inside the action handed to
            // VPApplicationDispatcherContainer.BackgroundAction; StatusBarItemContent stays null
            // until that action has run.
            VPApplicationDispatcherContainer.BackgroundAction(() =>
                {
                    _statusBarItemContent = new Grid();

                });
        }
        #endregion

        #region Methods
        public virtual void ExecuteItemAction(IVPItem item, IVPCommand cmd)
        {
        }

        /// <summary>
        /// A plugin that does not override this reports that it cannot execute item actions.
        /// </summary>
        public virtual bool CanExecuteItemAction(IVPItem item, IVPCommand cmd)
        {
            return false;
        }
        #endregion
        #region Worker

        public virtual void RegisterItemsForFactories()
        {       
        }

        /// <summary>
        /// Overrides that skip the base call leave Item and Command unset.
        /// </summary>
        public virtual void Initialize(IVPItem item, IVPCommand cmd)
        {
            _item = item;
            Command = cmd;
        }

        /// <summary>
        /// Replaces any earlier command groups with an empty set.
        /// </summary>
        public virtual void InitializeCommands()
        {
            CommandGroups = new VPCommandGroups();
        }

        public virtual void OnChangeProjetContext()
        {
            VPLoggingFunctions.Debug(this, this.GetType().Name + " OnChangeProjetContext");
        }

        /// <summary>
        /// The DataContext is disposed only when Content is a FrameworkElement and the DataContext
        /// implements IDisposable; the content itself is just dereferenced.
        /// </summary>
        public virtual void OnClose()
        {
            _item = null;
            _statusBarItemContent = null;

            var fe = Content as FrameworkElement;
            if (fe != null)
            {
                var disposable = fe.DataContext as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }

            Content = null;
        }

        public virtual UIElement GetToolBarControl(IVPCommand command)
        {
            return null;
        }
        #endregion

        #region OuputController
        private IVPOutputController _outPutController;

        /// <summary>
        /// Created on the first call with the log-output id and returned from the cache afterwards.
        /// </summary>
        public virtual IVPOutputController GetOutputController()
        {
            return _outPutController ?? (_outPutController = VPBindingManager.Instance.OutputManager.CreateOutputController(SVPOutputControllerIds.LogOutputController));
        }

        public virtual void RegisterOutputController()
        {
            // OutputManager is checked for null before the controller is requested.
            if (VPBindingManager.Instance.OutputManager != null)
                VPBindingManager.Instance.OutputManager.RegisterOutputController(GetOutputController());
        }
        #endregion

        #region IVPMainWindowEmbeddedPlugin
        public virtual void SetVisibilityOfView(Visibility visibility)
        {
        }
        #endregion

        #region IVPDocumentWindowEmbeddedPlugin
        public virtual void InitializeDocumentStatusBar(StatusBar statusBar)
        {
        }
        #endregion

        #region Multilanguage
        public virtual void UpdateLanguage()
        {
        }
        #endregion
    }
}
