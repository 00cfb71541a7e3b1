// Stand-in for DevExpress.Xpf.Core.Internal's BooleanBoxes (DevExpress WPF): shared boxed booleans.
using System.Windows;

namespace DevExpress.Xpf.Core.Internal
{
    public static class BooleanBoxes
    {
        public static readonly object True = true;
        public static readonly object False = false;

        public static object Box(bool value) => value ? True : False;

        public static void SetValue(DependencyObject d, DependencyProperty property, bool value)
        {
            d.SetValue(property, Box(value));
        }
    }
}
