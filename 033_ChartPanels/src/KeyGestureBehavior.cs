/*
 * Attached property that lets a KeyGesture be set, for example by binding, on a KeyBinding. Each
 * change is copied into the binding's Gesture, so the element must be a KeyBinding.
 */
using System.Windows;
using System.Windows.Input;

public static class KeyGestureBehavior
{
    #region KeyGesture

    public static readonly DependencyProperty KeyGestureProperty = DependencyProperty.RegisterAttached(
        "KeyGesture",
        typeof (KeyGesture),
        typeof (KeyGestureBehavior),
        new PropertyMetadata(null, (d, e) => ((KeyBinding) d).Gesture = (e.NewValue as KeyGesture)));

    public static void SetKeyGesture(KeyBinding element, KeyGesture value)
    {
        element.SetValue(KeyGestureProperty, value);
    }

    public static KeyGesture GetKeyGesture(KeyBinding element)
    {
        return (KeyGesture) element.GetValue(KeyGestureProperty);
    }

    #endregion
}
