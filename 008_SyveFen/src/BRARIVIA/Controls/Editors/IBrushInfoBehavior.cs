using System;
using System.Windows;
using System.Windows.Media;

namespace BRARIVIA.Controls.Editors
{
    /// <summary>
    /// Brush info binding behavior interface.
    /// </summary>
    public interface IBrushInfoBehavior
    {
        /// <summary>
        /// Binds brush info object to underlying element to make change operations from UI.
        /// </summary>
        /// <param name="info">BrushInfo object with brush infomation.</param>
        /// <param name="element">A <see cref="FrameworkElement "/> instance to be binded the brush to.</param>
        /// <param name="property">A <see cref="DependencyProperty"/> instance that specifies the target property to be binded.</param>
        void Bind(BrushInfo info, FrameworkElement element, DependencyProperty property);

        /// <summary>
        /// Sets brush to underlying <see cref="DependencyProperty"/>.
        /// </summary>
        /// <param name="info">BrushInfo object with brush infomation.</param>
        /// <param name="property">A <see cref="DependencyProperty"/> instance that specifies the target property to be binded.</param>
        /// <param name="brush">A <see cref="Brush"/> instance that specifies the brush to be set.</param>
        void SetBrush(BrushInfo info, DependencyProperty property, Brush brush);

        /// <summary>
        /// Resets the brush info object according to underlying <see cref="DependencyProperty"/>.
        /// </summary>
        /// <param name="info">BrushInfo object with brush infomation.</param>
        /// <param name="property">A <see cref="DependencyProperty"/> instance that specifies the target property.</param>
        /// <param name="type">A <see cref="Type"/> instance that specifies the type.</param>
        void ResetBrush(BrushInfo info, DependencyProperty property, Type type);
    }
}
