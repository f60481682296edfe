// Stand-in for the Infragistics WPF ribbon assembly, written from its callers in this project.
// It maps the XAML namespace that the views use to the stand-in types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/Ribbon", "Infragistics.Windows.Ribbon")]
