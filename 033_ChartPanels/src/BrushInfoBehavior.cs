/*
 * Links a BrushInfo to a WPF element by storing the element in the BrushInfo's Tag, then writes
 * brushes into a chosen dependency property of that element. Bind must run first, because
 * ResetBrush and SetBrush find the element only through Tag and do nothing without it.
 */
using System;
using BRARIVIA.Controls.Editors;
using System.Windows;
using System.Windows.Media;

internal sealed class BrushInfoBehavior : IBrushInfoBehavior
{
    public void Bind(global::BRARIVIA.Controls.Editors.BrushInfo brushInfo, FrameworkElement element, DependencyProperty dp)
    {
        brushInfo.Tag = element;

        // A non-custom brush leaves the property as it is.
        if (brushInfo.Custom)
        {
            element.SetValue(dp, brushInfo.Brush);
        }
    }

    public void ResetBrush(global::BRARIVIA.Controls.Editors.BrushInfo brushInfo, DependencyProperty dp, Type type)
    {
        var el = brushInfo.Tag as FrameworkElement;

        if (el is not null)
        {
            // ClearValue drops the local value, so the property falls back to its style, inherited
            // or default value.
            el.ClearValue(dp);
        }
    }

    public void SetBrush(global::BRARIVIA.Controls.Editors.BrushInfo brushInfo, DependencyProperty dp, Brush brush)
    {
        var el = brushInfo.Tag as FrameworkElement;

        if (el is not null)
        {
            el.SetValue(dp, brush);
        }
    }
}
