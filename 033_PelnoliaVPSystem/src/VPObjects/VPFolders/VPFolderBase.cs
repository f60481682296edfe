/*
 * A folder element in the item tree that offers commands and hands exchange on to its children.
 * When a model-view manager exists, it registers itself with the command manager on construction
 * and unregisters on dispose. Its command set is generated once and cached. Command checks and
 * executions go to overridable hooks, and each execution is reported to the event manager as an
 * item action. VPFolderBaseCreator builds it for element data typed "folder".
 */
using System;
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPFolders
{
    public class VPFolderBase : VPElement, IVPCommandExecuter, IVPCommandsProvider, IVPCommandExecuteProvider, IDisposable, IVPFolderOwner, IVPExchangeable
    {
        #region [Fields]

        private IVPCommands _commands;

        #endregion

        #region [Methods]

        /// <summary>
        /// A new creator instance is passed on each call, so repeated calls add further creators
        /// and each returns true.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPElementFactory.Instance.RegisterCreator(new VPFolderBaseCreator());
        }

        protected static VPFolderBase CreateDefaultFolder(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
        {
            return new VPFolderBase(owner, data, ownerProject);
        }

        protected VPFolderBase(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // Without a model-view manager the folder is still created, but no commands are
            // registered for it.
            if (VPBindingManager.Instance.ModelViewManager != null)
            {
                VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this, null);
            }
        }

        protected override void OnDispose()
        {
            if (VPBindingManager.Instance.ModelViewManager != null)
            {
                // Mirrors the registration in the constructor before the base class disposes.
                VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);
            }
            base.OnDispose();
        }

        public virtual bool OnCommandCanExecute(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Called by ExecuteCommand; an override that skips this base call loses the item-action
        /// event.
        /// </summary>
        public virtual void OnCommandExecuted(IVPCommand cmd)
        {
            if (VPBindingManager.Instance.ModelViewManager.EventManager != null)
            {
                VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(this, cmd);
            }
        }

        #endregion

        #region [Properties]

        public IVPCommand MainCommand
        {
            // Null when no generated command is flagged as main; the first access also triggers
            // command generation through Commands.
            get { return Commands.FirstOrDefault(cmd => cmd.Identifier.IsMainCommand); }
        }

        public IVPCommands Commands
        {
            // Generated on first access and reused afterwards.
            get { return _commands ?? (_commands = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this)); }
        }

        #endregion

        #region [Interfaces]

        #region [IVPCommandExecuter]

        /// <summary>
        /// The command itself is ignored; only the parameter reaches OnCommandCanExecute, which
        /// allows everything unless overridden.
        /// </summary>
        public bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            return OnCommandCanExecute(parameter);
        }

        public void ExecuteCommand(IVPCommand command, object parameter)
        {
            OnCommandExecuted(command);
        }

        #endregion

        #region [IVPExchangeable]

        /// <summary>
        /// A folder holds no data of its own; it hands the exchange on to its sub items and stops
        /// at the first one that fails.
        /// </summary>
        public bool Exchange()
        {
            // An empty set of exchangeable sub items gives true.
            return SubItems.OfType<IVPExchangeable>().All(item => item.Exchange());
        }

        #endregion

        #endregion

        #region [Factories]

        internal class VPFolderBaseCreator : VPElementFactoryCreator
        {
            #region [VPVariableBase Implementation]

            /// <summary>
            /// CreatorGroup is not overridden, so this creator is tried only in the element
            /// factory's general pass.
            /// </summary>
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                {
                    return null;
                }
                // Both comparisons are case-sensitive; any other data yields null, so the next
                // creator is asked.
                if (data.ItemClass.Value == "element" && data.ItemType.Value == "folder")
                {
                    return new VPFolderBase(ownerDevice, data, ownerProject);
                }
                return null;
            }

            #endregion
        }

        #endregion
    }
}
