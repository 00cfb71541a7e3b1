/*
 * Uses a ContentControl's Content property as the value that ContentLoadingBehaviorBase reads and
 * writes.
 */
using DevExpress.Mvvm.UI.Interactivity;
using System.Windows;
using System.Windows.Controls;

namespace BRARIVIA.Docking.Behaviors {
    public class ContentLoadingBehavior : ContentLoadingBehaviorBase<ContentControl> {
        protected override object GetValue(ContentControl element) {
            return element.Content;
        }
        protected override void SetValue(ContentControl element, object value) {
            element.Content = value;
        }
    }
}
