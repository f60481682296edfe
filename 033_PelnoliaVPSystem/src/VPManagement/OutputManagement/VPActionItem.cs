using System;
using System.Linq.Expressions;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Action = System.Action;
using Expression = System.Linq.Expressions.Expression;


namespace Pelnolia.VPSystem.VPManagement.OutputManagement
{
    /// <summary>
    /// Represents an action to provide within a output entry item context menu.
    /// </summary>
    public class VPActionItem : IVPActionItem, IVPTreeItemTooltipOwner, IVPGlobalEventCacheOwner, IDisposable
    {
        /// <summary>
        /// Gets the actiontype of this action item
        /// </summary>
        public EVPActionTypes ActionType { get; protected set; }

        /// <summary>
        /// Gets or sets whether this is the main actioncommand (for doubleclick support or whatever).
        /// </summary>
        public bool IsMainActionCommand { get; set; }

        /// <summary>
        /// Sequence number where this action has to be placed in actionlist.
        /// lowest number is on top of list as default.
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// Gets or sets the type of automation of the action item.
        /// </summary>
        public EVPActionAutomationType AutomationType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPActionItem" /> class.
        /// </summary>
        /// <param name="actionType">The type of the action</param>
        /// <param name="action">The expression which provides the action to execute</param>
        public VPActionItem(EVPActionTypes actionType, Func<EVPActionTypes, IVPOutputEntry, bool> action)
        {
            // A null action leaves Action and the click command unset, so OnExecuteAction does
            // nothing and there is no command to bind.
            ActionType = actionType;
            if (action != null)
                Initialize(action);
        }

        /// <summary>
        /// Initializes the action semi- or fully automatic
        /// </summary>
        /// <typeparam name="T">The typeparameter for the action</typeparam>
        /// <param name="action">The actionhandler</param>
        protected void Initialize<T>(Func<EVPActionTypes, T, bool> action) where T : IVPOutputEntry
        {
            ParameterExpression type = Expression.Parameter(typeof(EVPActionTypes), "type");
            ParameterExpression context = Expression.Parameter(typeof(IVPOutputEntry), "context");
            // Wraps a handler typed for a concrete entry type into one taking IVPOutputEntry; the
            // cast runs at call time and throws if the entry has another type.
            Action = Expression.Lambda<Func<EVPActionTypes, IVPOutputEntry, bool>>(Expression.Invoke(Expression.Constant(action), type, Expression.Convert(context, typeof(T))), type, context);

            ContextMenuItemClickCommand = new VPDelegateCommand(o => true, delegate(object o)
            {
                try
                {
                    if (AutomationType == EVPActionAutomationType.SemiAutomatic)
                    {
                        // Semi-automatic actions are handed to an event handler instead of running
                        // here; errors from either path are only written to debug output.
                        VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, "{8ED97689-5DBC-4200-B659-56C85AE89548}", this);
                    }
                    else
                    {
                        OnExecuteAction(o as IVPOutputEntry);
                    }
                }
                catch (Exception ex)
                {
                    VPDebugProvider.WriteLine(ex.Message);
                }
            });
        }

        /// <summary>
        /// Executes the action semi- or fully automatic
        /// </summary>
        /// <param name="param">The parameter which provides data container</param>
        public virtual void OnExecuteAction(IVPOutputEntry param)
        {
            if (Action != null)
            {
                try
                {
                    // The expression is compiled again on every call; a false result shows an
                    // error to the user.
                    if (!Action.Compile().Invoke(ActionType, param))
                    {
                        new VPSystemException(this, "::OnExecuteAction", VPSystemLanguageManager.Instance.GetText(100035027, "@The action execution is failed")).ShowError();
                    }
                }
                catch (Exception exc)
                {
                    new VPSystemException(this, "::OnExecuteAction", exc).Flush();
                }
            }
        }

        /// <summary>
        /// Gets or sets the action
        /// </summary>
        public Expression<Func<EVPActionTypes, IVPOutputEntry, bool>> Action { get; private set; }

        /// <summary>
        /// Gets the contextmenuitem click command
        /// </summary>
        public ICommand ContextMenuItemClickCommand { get; private set; }

        /// <summary>
        /// Gets or sets the image source
        /// </summary>
        public string ImageSource { get; set; }
        /// <summary>
        /// Gets or sets the caption to show in the gui
        /// </summary>
        public string UICaption { get; set; }
        /// <summary>
        /// Sets tootltip information for this object
        /// </summary>
        virtual public void SetTooltipInfo(string header, string message, string description, string remark)
        {
            TooltipHeader = header;
            TooltipMessage = message;
            TooltipDescription = description;
            TooltipRemark = remark;
        }
        /// <summary>
        /// Gets the tooltip header of an object 
        /// </summary>
        virtual public string TooltipHeader { get; protected set; }
        /// <summary>
        /// Gets the tooltip message of an object 
        /// </summary>
        virtual public string TooltipMessage { get; protected set; }
        /// <summary>
        /// Gets the tooltip description of an object 
        /// </summary>
        virtual public string TooltipDescription { get; protected set; }
        /// <summary>
        /// Gets the tooltip remark of an object 
        /// </summary>
        virtual public string TooltipRemark { get; protected set; }
        /// <summary>
        /// Bitmap name used by the associated command
        /// </summary>
        virtual public System.Windows.Media.Imaging.BitmapSource TooltipPreviewImage
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Disposes the actionitem of a object 
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// Called when disposing
        /// </summary>
        public virtual void OnDispose()
        {
            // Dropping these references makes OnExecuteAction do nothing afterwards.
            ContextMenuItemClickCommand = null;
            Action = null;
        }

        bool IVPGlobalEventCacheOwner.IsProjectChildren
        {
            get { return true; }
        }
    }
}
