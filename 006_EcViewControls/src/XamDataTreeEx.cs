namespace EcViewControls
{
    using Infragistics.Controls.Menus;

    /// <summary>
    /// The tree of the EcView project and slot views. Its ActiveNode tells a double click handler
    /// whether to expand the node or to apply it.
    /// </summary>
    public class XamDataTreeEx : XamDataTree
    {
    }
}
