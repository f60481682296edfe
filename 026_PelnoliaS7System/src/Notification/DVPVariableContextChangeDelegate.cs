using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.Notification
{
    /// <summary>
    ///     Delegate for variable context change notifications.
    /// </summary>
    /// <param name="changeArg">
    ///     Arguments for notification.
    /// </param>
    public delegate void DVPVariableTableContextChangeDelegate(VPVariableChangedArguments changeArg);

    /// <summary>
    ///     Delegate for variable context change notifications.
    /// </summary>
    /// <param name="context">
    ///     Context of notification.
    /// </param>
    public delegate void DVPVariableTableChangeDelegate(EVPVariableChangeContext context);

    /// <summary>
    ///     Delegate for S7 DataType context change notifications.
    /// </summary>
    /// <param name="context">
    ///     Context of notification <see cref="EVPVariableChangeContext"/>.
    /// </param>
    public delegate void DVPDataTypeChangeDelegate(EVPVariableChangeContext context);

    /// <summary>
    ///     Delegate for S7 DataTypeTag context change notifications.
    /// </summary>
    public delegate void DVPDataTypeTagChangeDelegate();
}
