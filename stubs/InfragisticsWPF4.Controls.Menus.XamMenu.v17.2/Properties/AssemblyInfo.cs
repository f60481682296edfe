// Stand-in for the Infragistics WPF menu and tree assembly, written from its callers in this
// project. It maps the XAML namespace that the views use to the stand-in types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Menus")]
