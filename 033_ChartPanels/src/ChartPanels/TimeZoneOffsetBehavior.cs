/*
 * Attaches a routed command to an editor that, when run, fills the editor with the local UTC
 * offset in hours for the current moment.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;

namespace ChartPanels
{
    internal sealed class TimeZoneOffsetBehavior : Behavior<BaseEdit>
    {
        private static readonly RoutedCommand _timeZoneCommand = new RoutedCommand("MySetCurrentTimeZone", typeof(TimeZoneOffsetBehavior));

        public static RoutedCommand TimeZoneCommand => _timeZoneCommand;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.CommandBindings.Add(new CommandBinding(TimeZoneCommand, OnMySetCurrentTimeZone));
        }

        private void OnMySetCurrentTimeZone(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is BaseEdit edit)
            {
                var value = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours;
                // An editor tagged "+/-" gets the offset minus 3, so a UTC+2 zone gives -1 instead
                // of 2.
                if (Equals(edit.Tag, "+/-"))
                    value -= 3;

                edit.EditValue = value;
            }
        }
    }
}
