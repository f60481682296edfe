/*
 * Get and set pairs keyed by UIElement, in the style of WPF attached properties. They mark an
 * element as a drag source or drop target, attach its drag and drop handlers and set its drag
 * adorner template. A single SpecialDragAdorner property sits alongside them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
namespace Pelnolia.VPSystem.VPManagement.DragDropManagement
{
	public interface IVPDragDropProvider
	{
        #region Properties

        Adorner SpecialDragAdorner { get; set; }

        #endregion Properties

        #region Public Methods

        DataTemplate GetDragAdornerTemplate(UIElement target);
        void SetDragAdornerTemplate(UIElement target, DataTemplate value);
        bool GetIsDropTarget(UIElement target);
        void SetIsDropTarget(UIElement target, bool value);
        IVPDragSource GetDragHandler(UIElement target);
        void SetDragHandler(UIElement target, IVPDragSource value);
        bool GetIsDragSource(UIElement target);
        void SetIsDragSource(UIElement target, bool value);
        IVPDropTarget GetDropHandler(UIElement target);
        void SetDropHandler(UIElement target, IVPDropTarget value);
        #endregion Public Methods
	}
}
