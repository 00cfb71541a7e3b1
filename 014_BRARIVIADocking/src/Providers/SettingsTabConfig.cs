/*
 * Describes one settings tab: a title factory, a content view key, a property path and a getter
 * that builds its data context from an object and the panel config.
 */
using System;

namespace BRARIVIA.Docking.Providers
{
    public class SettingsTabConfig
    {
        public Func<Object, PanelConfig, object> DataContextGetter { get; set; }
        public Func<string> Title { get; set; }
        public string ContentViewKey { get; set; }
        public Delegate AllowDelegate { get; set; }

        public string PropertyPath { get; set; }

        public bool CheckAllow(object parentViewModel)
        {
            if (AllowDelegate == null)
                return true;
            // AllowDelegate must take the parent view model and return bool; with none set, the
            // tab is always allowed.
            return (bool)AllowDelegate.DynamicInvoke(parentViewModel);
        }
    }
}
