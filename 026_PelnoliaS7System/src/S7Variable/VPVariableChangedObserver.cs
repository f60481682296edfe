/*
 * Keeps a symbol variable and a hardware variable in step. When either reports a change through
 * OnNext, its name, comment, address, availability flags and original name are copied onto the
 * other. The symbol variable's consistency check is then queued. Errors are only logged and
 * completion is ignored.
 */
using System;

using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Variable
{
    public class VPVariableChangedObserver : IObserver<IVPS7ProjectVariable>
    {
        private readonly IVPS7ProjectVariable _hardwareVariable;
        private readonly IVPS7ProjectVariable _symbolVariable;

        public VPVariableChangedObserver(IVPS7ProjectVariable symbolVariable, IVPS7ProjectVariable hardwareVariable)
        {
            _symbolVariable   = symbolVariable;
            _hardwareVariable = hardwareVariable;
        }

        public void OnNext(IVPS7ProjectVariable value)
        {
            // Reference comparison: any value other than the symbol variable, the hardware
            // variable included, makes the symbol variable the target.
            var target = value == _symbolVariable ? _hardwareVariable : _symbolVariable;

            // The hardware variable's setters return early on unchanged values, which stops the
            // copy from bouncing back when the target notifies this observer in turn.
            target.Name               = value.Name;
            target.Comment            = value.Comment;
            target.Address            = value.Address;
            target.AvailabilityVisu   = value.AvailabilityVisu;
            target.AvailabilityOpcUa  = value.AvailabilityOpcUa;
            target.OrignalName        = value.OrignalName;

            _symbolVariable?.ConsistencyProvider?.QueueConsistencyCheck();
        }

        public void OnError(System.Exception error)
        {
            VPLoggingFunctions.Error(this, $"{nameof(VPVariableChangedObserver)}:OnError: " + error);
        }

        public void OnCompleted() { }
    }
}
