/*
 * Represents one hotkey assignment in a hotkey group, naming it by a public instance property of
 * the group's runtime type. The title is built from that property's category and display name,
 * joined by a looked-up separator. Skip raises change notification, and ConflictsSource is a fixed
 * collection whose items can change while bindings stay attached.
 */
namespace ChartPanels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using DevExpress.Mvvm;
    using BRARIVIA.Docking.Behaviors.Keys;
    using Utils.Common;

    /// <summary>HotKey view model</summary>
    internal sealed class HotKeyViewModel : ViewModelBase
    {
        private readonly IHotKeyGroup _manager;
        private readonly string _propertyName;
        private readonly string _title;
        private readonly ObservableCollection<HotKeyItemViewModel> _conflictsSource = new ObservableCollection<HotKeyItemViewModel>();
        private bool _skip;

        public HotKeyViewModel(IHotKeyGroup manager, HotKeyData hotKey, string propertyName)
        {
            // The group and the property name are required, but hotKey may be null.
            if (manager == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805270062));

            if (propertyName == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805270069));

            _manager = manager;
            HotKey = hotKey;
            _propertyName = propertyName;

            // The lookup uses reflection on the concrete group type, so propertyName must exactly
            // match a public instance property declared or inherited there.
            var property = manager.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
            // Category and display name are read once here, so Title does not follow later
            // changes.
            _title = string.Format(property.GetCategory() + EmbeddedStringLoader.Lookup(1805270016) + property.GetDisplayName());
        }

        /// <summary>HotKey group</summary>
        public IHotKeyGroup Manager => _manager;

        /// <summary>HotKey</summary>
        public HotKeyData HotKey { get; set; }

        /// <summary>Name of the HotKey property</summary>
        public string PropertyName => _propertyName;

        /// <summary>Title</summary>
        public string Title => _title;

        /// <summary>Skip flag</summary>
        public bool Skip
        {
            get => _skip;
            set => SetValue(ref _skip, value, EmbeddedStringLoader.Lookup(1805379614));
        }

        /// <summary>Conflicts of the current HotKey</summary>
        public ObservableCollection<HotKeyItemViewModel> ConflictsSource => _conflictsSource;
    }
}
