/*
 * Describes a drop in progress: the dragged Data and its drag, and the position, insert index and
 * relative position over the target. It also gives the target collection, item, group and visual
 * target with its orientation and flow direction, plus the keys held. Settable members let a
 * handler choose the effects, the adorner type and a special message with an image and an error
 * type.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.DragDropManagement
{
    public interface IVPDropInfo
    {
        #region Properties

        object Data { get; }
        IVPDragInfo DragInfo { get; }
        Point DropPosition { get; }
        Type DropTargetAdorner { get; set; }
        bool UseSpecialEffectContent { get; set; }
        string SpecialEffectImageSource { get; set; }
        string SpecialEffectMessage { get; set; }
        string SpecialEffectMessageInfo { get; set; }
        EVPErrorTypes SpecialEffectMessageType { get; set; }
        DragDropEffects Effects { get; set; }
        int InsertIndex { get; }
        IEnumerable TargetCollection { get; }
        object TargetItem { get; }
        CollectionViewGroup TargetGroup { get; }
        UIElement VisualTarget { get; }
        UIElement VisualTargetItem { get; }
        Orientation VisualTargetOrientation { get; }
        FlowDirection VisualTargetFlowDirection { get; }
        string DestinationText { get; set; }
        EVPRelativeInsertPosition InsertPosition { get; set; }
        DragDropKeyStates KeyStates { get; }
        #endregion Properties
    }
}
