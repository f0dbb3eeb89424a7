using System.Windows;
using System.Windows.Media;
using WpfMvvmCore.Common.Lists;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Interfaces
{
    /// <summary>
    /// A line between two elements, drawn through its vertices.
    /// </summary>
    public interface IConnection
    {
        ViewModelBase Source { get; set; }
        ViewModelBase Destination { get; set; }
        ObservableList<Point> Vertices { get; set; }
        SolidColorBrush Color { get; set; }
        double Thickness { get; set; }
        bool IsElementSelected { get; set; }
    }
}
