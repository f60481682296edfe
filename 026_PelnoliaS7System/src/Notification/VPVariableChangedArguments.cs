/*
 * Carries the variable that changed, the owner raising the notification and the context of the
 * change. All three are set once, through the constructor.
 */
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.Notification
{
  public class VPVariableChangedArguments
  {
    public IVPS7Variable Source { get; protected set; }
    public IVPS7VariableOwner Sender { get; protected set; }
    public EVPVariableChangeContext ChangedContext { get; protected set; }

    public VPVariableChangedArguments(IVPS7VariableOwner sender, IVPS7Variable source, EVPVariableChangeContext changedContext)
    {
      Source = source;
      Sender = sender;
      ChangedContext = changedContext;
    }
  }
}
