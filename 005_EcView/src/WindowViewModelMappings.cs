/*
 * Maps each dialog view model type to the window type that displays it, and serves this lookup
 * through IWindowViewModelMappings. The table is filled once in the constructor, and no code here
 * changes it afterwards. A lookup matches the exact runtime type passed in. It does not search
 * base classes, so a subclass of a listed view model is not found.
 */
using System;
using System.Collections.Generic;
using EcView.Dialogs;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;

namespace EcView
{
    /// <summary>
    /// defines mappings between ViewModels and Views that are used globally
    /// </summary>
    public class WindowViewModelMappings : IWindowViewModelMappings
    {
        /// <summary>
        /// Keys are view model types and values are the dialog window types to create for them.
        /// </summary>
        private readonly IDictionary<Type, Type> _mappings; // works on types

        public WindowViewModelMappings() // define mapping between ViewModels and Views
        {
            // Each view model type may appear only once. A duplicate key in this initializer makes
            // Dictionary.Add throw ArgumentException while the object is being built. A new dialog
            // needs exactly one entry here, or its lookup fails.
            _mappings = new Dictionary<Type, Type> // ViewModel, Dialog
            {
                // Dialogs
                { typeof(SlaveSelectDialogViewModel), typeof(SlaveSelectDialog) },
                { typeof(PdoEditDialogViewModel), typeof(PdoEditDialog) },
                { typeof(PdoEntryEditDialogViewModel), typeof(PdoEntryEditDialog) },
                { typeof(AboutDialogViewModel), typeof(AboutDialog) },
                { typeof(ProgressDialogViewModel), typeof(ProgressDialog) },
                { typeof(EditEsiFilesDialogViewModel), typeof(EditEsiFilesDialog) },
                { typeof(EditEmiFilesDialogViewModel), typeof(EditEmiFilesDialog) },
                { typeof(EditEmiGroupDialogViewModel), typeof(EditEmiGroupDialog) },
                { typeof(MasterDiffDialogViewModel), typeof(MasterDiffDialog) },
                { typeof(LineCrossedDialogViewModel), typeof(LineCrossedDialog) },
                { typeof(SelectMasterUnitDialogViewModel), typeof(SelectMasterUnitDialog) },
                { typeof(InitCmdEditDialogViewModel), typeof(InitCmdEditDialog) },
                { typeof(SoEInitCmdEditDialogViewModel), typeof(SoEInitCmdEditDialog) },
                { typeof(VariableEditDialogViewModel), typeof(VariableEditDialog) },
                { typeof(ExportVariablesDialogViewModel), typeof(ExportVariablesDialog) },
                { typeof(EoeEndpointDialogViewModel), typeof(EoeEndpointDialog) },
                { typeof(TraceVariableEditDialogViewModel), typeof(TraceVariableEditDialog) },
                { typeof(CyclicTaskEditDialogViewModel), typeof(CyclicTaskEditDialog) },
                { typeof(ChangeSlaveDialogViewModel), typeof(ChangeSlaveDialog) },
                { typeof(EditTopologyDialogViewModel), typeof(EditTopologyDialog) },
                { typeof(ProjectTemplateDialogViewModel), typeof(ProjectTemplateDialog) },
                { typeof(PortSelectDialogViewModel), typeof(PortSelectDialog) },
                { typeof(AliasEditDialogViewModel), typeof(AliasEditDialog) },
                { typeof(MasterSyncUnitEditDialogViewModel), typeof(MasterSyncUnitEditDialog) },
                { typeof(CaptureFileDialogViewModel), typeof(CaptureFileDialog) },
                { typeof(GroupDialogViewModel), typeof(GroupDialog) }
            };
        }

        public Type GetWindowTypeFromViewModelType(Type viewModelType)
        {
            // A null argument returns null. An unlisted type makes the dictionary indexer throw
            // KeyNotFoundException instead of returning null. For example,
            // typeof(AboutDialogViewModel) returns typeof(AboutDialog).
            return viewModelType == null ? null : _mappings[viewModelType];
        }
    }
}
