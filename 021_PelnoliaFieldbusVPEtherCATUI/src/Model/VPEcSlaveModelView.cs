/*
 * Wraps one EtherCAT slave or module record (ModelObject) as a bindable row, turning its address,
 * name and configuration data into display strings; modules borrow node id and name from their
 * owning slave, and a side with no image data shows empty text. Edited start addresses wait in
 * nullable fields until WPF calls the IDataErrorInfo indexer. The indexer then checks them through
 * AddressManager, applies them, and raises AddressSpaceModelChanged on EtherCatModel's
 * ViewMediator when the manager reports a change. Process image selection travels as display
 * strings that ChangeProcessImageId parses back into an id. The constructor sets neither
 * AddressManager nor EtherCatModel, yet validation and the two area properties use them without
 * null checks, so both must be assigned first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using EcResources.Language;
using EcViewModel.DialogsVM;
using Pelnolia.Fieldbus.VPEtherCAT.Data;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
    /// <summary>
    /// Because it implements IDataErrorInfo, the binding engine calls the indexer whenever a bound
    /// property is validated, and for the two address properties that call also commits the new
    /// address.
    /// </summary>
    public class VPEcSlaveModelView : VPViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Only these two names are validated; GetValidationError returns null for any other name,
        /// and IsValid checks exactly these two.
        /// </summary>
        private static readonly string[] ValidatedProperties = {"InputStartAddressValue", "OutputStartAddressValue"};

        /// <summary>
        /// Pending start addresses typed by the user; null makes the getters fall back to the
        /// model's current address.
        /// </summary>
        private int? _inputStartAddressValue;
        private int? _outputStartAddressValue;
        /// <summary>
        /// Cached largest end address; 0 means not computed yet, so a true maximum of 0 is
        /// recomputed on every read.
        /// </summary>
        private uint _outputStartAddressArea;
        private uint _inputStartAddressArea;

        /// <summary>
        /// Gets and sets the master object.
        /// </summary>
        public IVPEthercatModelView ModelViewOwner { get; set; }

        /// <summary>
        /// ModelObject gets cached with type VPEcSlave because process image ID does only exist for slaves not for modules
        /// </summary>
        public VPEcSlaveVm ModelObject { get; }

        /// <summary>
        /// Displayed slave number in thetree
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// AddressManager gets cached when created
        /// </summary>
        public IVPEtherCatAddressManager AddressManager { get; set; }

        public VPEthercatModel EtherCatModel { get; set; }


        /// <summary>
        /// A diagnostic address counts as an input even when the input image size is 0.
        /// </summary>
        public bool HasInputs => ( ModelObject.InputImageSize > 0 || ModelObject.IsDiagnosticAddress );

        public bool HasOutputs => ( ModelObject.OutputImageSize > 0 );

        /// <summary>
        /// One below the largest input end address, e.g. a largest EndAddress of 1024 gives 1023.
        /// </summary>
        public uint MaxInputAddressValue => this.InputStartAddressArea - 1;

        public int? InputStartAddressValue
        {
            get
            {
                // With no input image, the pending field is ignored: the diagnostic address is
                // returned if there is one, otherwise null.
                if(ModelObject.InputImageSize == 0)
                {
                    if(ModelObject.IsDiagnosticAddress == false)
                    {
                        return null;
                    }
                    return (int)ModelObject.S7DiagnosticAdress;
                }

                // A pending value takes precedence over the model's current input start address.
                return _inputStartAddressValue ?? ModelObject.S7StartAdressInput;
            }
            set { _inputStartAddressValue = value; }
        }

        public int? OutputStartAddressValue
        {
            get
            {
                if(ModelObject.OutputImageSize == 0)
                {
                    return null;
                }

                // Same precedence as the input side: a pending value wins, otherwise the model's
                // output start address is used.
                if(_outputStartAddressValue == null)
                {
                    return ModelObject.S7StartAdressOutput;
                }

                return _outputStartAddressValue;
            }
            set { _outputStartAddressValue = value; }
        }


        public uint OutputStartAddressArea
        {
            get
            {
                if(_outputStartAddressArea != 0)
                {
                    return _outputStartAddressArea;
                }
                // Max over the manager's output ranges; LINQ Max throws if the range list is
                // empty.
                _outputStartAddressArea = (uint)this.AddressManager.S7BussystemOutputAddressRanges.Max(r => r.EndAddress);
                return _outputStartAddressArea;
            }
        }

        public uint InputStartAddressArea
        {
            get
            {
                if(_inputStartAddressArea != 0)
                {
                    return _inputStartAddressArea;
                }
                // Computed on first read like the output area; an empty range list makes Max
                // throw.
                _inputStartAddressArea = (uint)this.AddressManager.S7BussystemInputAddressRanges.Max(r => r.EndAddress);
                return _inputStartAddressArea;
            }
        }

        public string NodeId
        {
            get
            {
                // Slaves report their own node id, and modules report their owning slave's; any
                // other type, or a module without an owner, gives an empty string.
                if(ModelObject.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Slave)
                {
                    return ModelObject.NodeId.ToString();
                }
                if(ModelObject.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Module && ModelObject.OwnerSlave != null)
                {
                    return ModelObject.OwnerSlave.NodeId.ToString();
                }
                return string.Empty;
            }
        }

        public string SlaveName
        {
            get
            {
                // Same slave/module rule as NodeId, applied to the name.
                if(ModelObject.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Slave)
                {
                    return ModelObject.Name;
                }
                if(ModelObject.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Module && ModelObject.OwnerSlave != null)
                {
                    return ModelObject.OwnerSlave.Name;
                }
                return string.Empty;
            }
        }

        public string ModulName
        {
            get
            {
                if(ModelObject.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Module)
                {
                    // A module name is cut before its first '(', e.g. "AI 4x (Slot 2)" gives "AI
                    // 4x " with the trailing space kept; a name without '(' is returned whole.
                    var index = ModelObject.Name.IndexOf('(');
                    if(index == -1)
                    {
                        return ModelObject.Name;
                    }
                    return ModelObject.Name.Substring(0, index);
                }
                return string.Empty;
            }
        }

        public string Slot
        {
            get
            {
                // Only modules have a slot; slaves show an empty string.
                if(ModelObject.SlaveType != VPEcSlaveVm.EVPEcSlaveVmType.Module)
                {
                    return string.Empty;
                }
                return ModelObject.Slot.ToString();
            }
        }

        public string S7InputAddress
        {
            get
            {
                // Without input data, a diagnostic address is shown with a trailing asterisk (12
                // gives "12*"). A size of 1 shows just the start address, and larger sizes show
                // "start - end".
                if(ModelObject.InputImageSize == 0)
                {
                    if(ModelObject.IsDiagnosticAddress == false)
                    {
                        return string.Empty;
                    }

                    return string.Format("{0}*", ModelObject.S7DiagnosticAdress);
                }
                if(ModelObject.InputImageSize == 1)
                {
                    return ModelObject.S7StartAdressInput.ToString();
                }
                return string.Format("{0} - {1}", ModelObject.S7StartAdressInput, ModelObject.S7EndAdressInput);
            }

        }

        public string InputEndAddress
        {
            get
            {
                if(ModelObject.InputImageSize == 0)
                {
                    return string.Empty;
                }
                return ModelObject.S7EndAdressInput.ToString();
            }
        }

        public string S7OutputAddress
        {
            get
            {
                // Mirrors S7InputAddress without the diagnostic case: empty, a single address, or
                // "start - end".
                if(ModelObject.OutputImageSize == 0)
                {
                    return string.Empty;
                }
                if(ModelObject.OutputImageSize == 1)
                {
                    return ModelObject.S7StartAdressOutput.ToString();
                }
                return string.Format("{0} - {1}", ModelObject.S7StartAdressOutput, ModelObject.S7EndAdressOutput);
            }
        }

        public string EcInputAddress
        {
            get
            {
                if(ModelObject.InputImageSize == 0)
                {
                    return string.Empty;
                }
                return ModelObject.EcAdressInputView;
            }
        }

        public string EcOutputAddress
        {
            get
            {
                if(ModelObject.OutputImageSize == 0)
                {
                    return string.Empty;
                }
                return ModelObject.EcAdressOutputView;
            }
        }

        public string OutputEndAddress
        {
            get
            {
                if(ModelObject.OutputImageSize == 0)
                {
                    return string.Empty;
                }
                return ModelObject.S7EndAdressOutput.ToString();
            }
        }

        public string TypeInfo
        {
            get
            {
                // Slaves whose configuration is an EcSlave take the type from their ENI
                // information, modules with a SlotModule configuration take the module entry name,
                // and anything else is empty.
                if(ModelObject.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Slave && ModelObject.Configuration is EcCore.EcSlave)
                {
                    return ((EcCore.EcSlave)ModelObject.Configuration).EniSlave.SlaveConfig.Information.Type;
                }
                if(ModelObject.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Module && ModelObject.Configuration is EcEniEngine.EcEniSlaveMdp.SlotModule)
                {
                    return ((EcEniEngine.EcEniSlaveMdp.SlotModule)ModelObject.Configuration).ModuleEntry.Name;
                }
                return string.Empty;
            }
        }

        public string OrderNumber
        {
            get
            {
                // For slaves this returns the same ENI type string as TypeInfo; for modules it is
                // the module entry's ModuleType.
                if(ModelObject.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Slave && ModelObject.Configuration is EcCore.EcSlave)
                {
                    return ((EcCore.EcSlave)ModelObject.Configuration).EniSlave.SlaveConfig.Information.Type;
                }

                if(ModelObject.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Module)
                {
                    if(ModelObject.Configuration is EcEniEngine.EcEniSlaveMdp.SlotModule)
                    {
                        return ((EcEniEngine.EcEniSlaveMdp.SlotModule)ModelObject.Configuration).ModuleEntry.ModuleType;
                    }
                    return string.Empty;
                }
                return string.Empty;
            }
        }

        public string Comment { get; set; }

        /// <summary>
        /// The text must be the localized "Process Image" text, a space, then the id, because
        /// ChangeProcessImageId takes the id back out as the last word.
        /// </summary>
        public string SelectedProcessImageInputString
        {
            get
            {
                // Shows "---" when no input process image id is set.
                if(!string.IsNullOrEmpty(ModelObject.InputProcessImageId))
                {
                    return EcLanguageManager.Instance.GetText(29144/*"Process Image" EtherCAT1*/) + " " +
                        ModelObject.InputProcessImageId;
                }
                return "---";
            }
            set
            {
                // Assigning a string routes it through ChangeProcessImageId as an input-side
                // change.
                ChangeProcessImageId(value, true);
            }
        }

        public string SelectedProcessImageOutputString
        {

            get
            {
                if(!string.IsNullOrEmpty(ModelObject.OutputProcessImageId))
                {
                    return EcLanguageManager.Instance.GetText(29144/*"Process Image" EtherCAT1*/) + " " +
                        ModelObject.OutputProcessImageId;
                }
                return "---";
            }
            set
            {
                // Assigning a string routes it through ChangeProcessImageId as an output-side
                // change.
                ChangeProcessImageId(value, false);
            }
        }

        /// <summary>
        /// Takes the id as the last whitespace-separated word; "---" has only one word, so the id
        /// stays empty. On rejection the message goes to Error and the model keeps its old id.
        /// </summary>
        private void ChangeProcessImageId(string value, bool isInput)
        {
            // Split() with no arguments splits on any whitespace.
            var split = value.Split();
            var processImageId = string.Empty;
            var errorMessage = string.Empty;
            if(1 < split.Length)
            {
                processImageId = split[split.Length - 1];
            }
            // The manager fills errorMessage when it rejects the id; in that case nothing is
            // applied.
            if(!AddressManager.CheckIsApplyProcessImageIdValid(ModelObject, processImageId, ref errorMessage))
            {
                Error = errorMessage;
                RaisePropertyChanged("Error");
            }
            else
            {
                // After the manager applies the id, it is also stored on ModelObject so the
                // Selected…String getters show the new selection.
                AddressManager.ApplyProcessImageId(ModelObject, processImageId, isInput);

                if(isInput)
                {
                    ModelObject.InputProcessImageId = processImageId;
                }
                else
                {
                    ModelObject.OutputProcessImageId = processImageId;
                }
            }
        }

        public bool IsProcessImageInputConfigurable
        {
            get
            {
                // Slaves with a diagnostic address cannot pick an input process image, even if
                // they have input data.
                return this.ModelObject.InputImageSize > 0 && this.ModelObject.IsDiagnosticAddress == false;
            }
        }

        public bool IsProcessImageOutputConfigurable
        {
            get
            {
                return this.ModelObject.OutputImageSize > 0;
            }
        }

        /// <summary>
        /// Each entry uses the same "text + space + id" format as the getters, so selecting an
        /// entry and reading the property back give matching strings.
        /// </summary>
        public ReadOnlyCollection<string> AvailableProcessImages { get; set; }

        public VPEcSlaveModelView(VPEcSlaveVm modelObject)
        {
            this.ModelObject = modelObject;
            // The fields are still null here, so the getters return the model's current addresses
            // (or the diagnostic address, or null). From then on, the getters return this snapshot
            // or later edits instead of live model values, except where the image size is 0.
            this._inputStartAddressValue = this.InputStartAddressValue;
            this._outputStartAddressValue = this.OutputStartAddressValue;
            this.AvailableProcessImages =
                new ReadOnlyCollection<string>(new List<string>()
                {
                    "---",
                    EcLanguageManager.Instance.GetText(29144/*"Process Image" EtherCAT1*/) + " 1"
                });
        }

        #region IDataErrorInfo

        /// <summary>
        /// Holds the message from the last indexer call or a rejected process image change; the
        /// indexer overwrites it on every call.
        /// </summary>
        public string Error { get; set; }

        public string this[string propertyName]
        {
            get
            {
                // Every call rewrites Error and raises its change notification, even for
                // properties that are not validated (they yield null).
                this.Error = this.GetValidationError(propertyName);
                this.RaisePropertyChanged("Error");
                return this.Error;
            }
        }

        public bool IsValid
        {
            get
            {
                // Each check can also apply an address, as in the indexer. Only null counts as
                // valid, so the string.Empty that GetValidationError returns after an exception
                // makes IsValid false.
                return ValidatedProperties.All(property => GetValidationError(property) == null);
            }
        }

        private string GetValidationError(string propertyName)
        {
            try
            {
                if(Array.IndexOf(ValidatedProperties, propertyName) < 0)
                {
                    return null;
                }

                var error = (string)null;

                switch(propertyName)
                {
                    case "InputStartAddressValue":
                        // The checks run only when there are inputs, a value is set and the
                        // manager's size check passes; a failed size check leaves its text in
                        // error.
                        if(this.HasInputs && this.InputStartAddressValue != null &&
                            this.AddressManager.CheckProcessImageSize(this.InputStartAddressValue.Value, ref error))
                        {
                            // This path applies only to non-diagnostic slaves whose value differs
                            // from the model's current start; an unchanged value is not checked
                            // again.
                            if(this.ModelObject.IsDiagnosticAddress == false &&
                                this.InputStartAddressValue.Value != this.ModelObject.S7StartAdressInput)
                            {
                                // The whole range is checked, e.g. start 100 with an image size of
                                // 4 checks 100 to 103.
                                if(this.AddressManager.CheckIsInputAddressValid(this.ModelObject, this.InputStartAddressValue.Value,
                                        this.InputStartAddressValue.Value + this.ModelObject.InputImageSize - 1, ref error))
                                {
                                    try
                                    {
                                        // The mediator is notified only when the manager returns
                                        // true for the applied address.
                                        if(AddressManager.ApplyNewInputAddress(
                                            ModelObject,
                                            (uint)this._inputStartAddressValue.Value,
                                            this.ModelObject.IsDiagnosticAddress))
                                        {
                                            EtherCatModel.ViewMediator.Invoke(
                                                EVPEventType.AddressSpaceModelChanged, this);
                                        }
                                    }
                                    catch (VPSystemException vpSysExp)
                                    {
                                        // An exception is shown to the user, and error keeps
                                        // whatever the checks wrote before it.
                                        vpSysExp.ShowError();
                                    }
                                    catch(Exception exp)
                                    {
                                        VPLoggingFunctions.Error(this, exp);
                                        new VPSystemException(this, "VPEcSlaveModelView::InputAddressValue", exp).ShowError();
                                    }
                                }
                                else
                                {
                                    // When the range is rejected, the pending value is reset to
                                    // the model's start address, but the error text is still
                                    // returned to the binding.
                                    this.InputStartAddressValue = this.ModelObject.S7StartAdressInput;
                                }
                            }
                            else
                            {
                                // For diagnostic slaves, a changed address is only checked, and
                                // only for diagnostic address types below 3 when no earlier error
                                // exists. The check's result is not used beyond the error text it
                                // fills, and nothing is applied.
                                if(this.InputStartAddressValue.Value != this.ModelObject.S7DiagnosticAdress)
                                {
                                    if(this.ModelObject.S7DiagnosticAdressType < 3 && string.IsNullOrEmpty(error) == true)
                                    {
                                        this.AddressManager.CheckIsInputAddressValid(this.ModelObject,
                                            this.InputStartAddressValue.Value, this.InputStartAddressValue.Value, ref error);
                                    }
                                }
                            }
                        }
                        break;
                    case "OutputStartAddressValue":
                        // Unlike the input case, the "value changed" test sits in the outer
                        // condition, so an unchanged output start is never range-checked.
                        if(this.HasOutputs && this.OutputStartAddressValue != null &&
                            this.AddressManager.CheckProcessImageSize(this.OutputStartAddressValue.Value, ref error) &&
                            this.OutputStartAddressValue.Value != this.ModelObject.S7StartAdressOutput)
                        {
                            // The output range is checked from start to start plus OutputImageSize
                            // minus 1.
                            if(this.AddressManager.CheckIsOutputAddressValid(this.ModelObject, this.OutputStartAddressValue.Value,
                                this.OutputStartAddressValue.Value + this.ModelObject.OutputImageSize - 1, ref error))
                            {
                                try
                                {
                                    if (AddressManager.ApplyNewOutputAddress(ModelObject, (uint)_outputStartAddressValue.Value))
                                    {
                                        EtherCatModel.ViewMediator.Invoke(EVPEventType.AddressSpaceModelChanged, this);
                                    }
                                }
                                catch(VPSystemException vpSysExp)
                                {
                                    vpSysExp.ShowError();
                                }
                                catch(Exception exp)
                                {
                                    VPLoggingFunctions.Error(this, exp);
                                    new VPSystemException(this, "VPEcSlaveModelView::InputAddressValue", exp).ShowError();
                                }
                            }
                            else
                            {
                                // When the range is rejected, the pending output value is reset to
                                // the model's start address, and the error text is still returned.
                                this.OutputStartAddressValue = this.ModelObject.S7StartAdressOutput;
                            }
                        }
                        break;
                }

                // Null when every check passed or nothing was checked.
                return error;
            }
            catch(VPSystemException vpSysExp)
            {
                vpSysExp.ShowError();
            }
            catch(Exception exp)
            {
                VPLoggingFunctions.Error(this, exp);
                new VPSystemException(this, "VPEcSlaveModelView::GetValidationError", exp).ShowError();
            }
            // Reached only after an exception. An empty string means no error to the WPF binding,
            // but IsValid treats it as invalid.
            return string.Empty;
        }

        #endregion


    }
}
