/*
 * Gives a docking layout item a unique name when the behavior attaches and its name is null or
 * whitespace, using "Item" followed by a new GUID; a name that is already set stays as it is.
 */
using System;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Docking;
using Utils.Common;

namespace BRARIVIA.Docking.Behaviors
{
    /// <summary>
    /// Генерация имени элемента раскладки если оно не задано
    /// </summary>
    public class LayoutItemGenerateNameBehavior : Behavior<BaseLayoutItem>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject.Name.IsNullOrWhiteSpace())
            {
                AssociatedObject.Name = $"Item{Guid.NewGuid()}";
            }
        }
    }
}
