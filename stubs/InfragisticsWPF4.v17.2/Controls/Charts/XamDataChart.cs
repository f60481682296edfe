// Stand-in for the Infragistics XamDataChart, written from its callers in this project:
// a plain WPF control that holds the axes the views declare. It draws no series.
namespace Infragistics.Controls.Charts
{
    using System.Collections.ObjectModel;
    using System.Windows.Controls;

    public class XamDataChart : Control
    {
        public ObservableCollection<Axis> Axes { get; } = new ObservableCollection<Axis>();
    }
}
