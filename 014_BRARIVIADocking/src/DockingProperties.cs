/*
 * Holds docking appearance settings as a DevExpress view model: an icon image, an icon geometry
 * and a float-group caption format. Views bound to it see each change.
 */
using System.Linq.Expressions;
using System.Windows.Media;

namespace BRARIVIA.Docking;

public class DockingProperties : DevExpress.Mvvm.ViewModelBase
{
    public ImageSource ApplicationIconImageSource
    {
        // GetProperty and SetProperty store each value under the property name read from the
        // lambda. SetProperty raises PropertyChanged only when the new value differs from the
        // stored one.
        get => GetProperty(() => ApplicationIconImageSource);
        set => SetProperty(() => ApplicationIconImageSource, value);
    }
    
    public Geometry ApplicationIconGeometry
    {
        get => GetProperty(() => ApplicationIconGeometry);
        set => SetProperty(() => ApplicationIconGeometry, value);
    }
    
    public string FloatGroupCaptionFormat
    {
        get => GetProperty(() => FloatGroupCaptionFormat);
        set => SetProperty(() => FloatGroupCaptionFormat, value);
    }
}
