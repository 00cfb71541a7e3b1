// Stand-in for DevExpress.Xpf.Core.ConditionalFormatting format infos and theme keys (DevExpress WPF): a format info
// names a predefined conditional format; the markup extensions look such formats up in the theme's resources.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Core.ConditionalFormatting
{
    public class FormatInfo : Freezable
    {
        public string FormatName { get; set; }

        public object Format { get; set; }

        public string DisplayName { get; set; }

        public ImageSource Icon { get; set; }

        public string Description { get; set; }

        public string GroupName { get; set; }

        protected override Freezable CreateInstanceCore() => new FormatInfo();
    }
}

namespace DevExpress.Xpf.Core.ConditionalFormatting.Themes
{
    public class FormatThemeKeyExtension : MarkupExtension
    {
        public string ResourceKey { get; set; }

        public string ThemeName { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new ComponentResourceKey(typeof(FormatThemeKeyExtension), ThemeName == null ? ResourceKey : ThemeName + "." + ResourceKey);
        }
    }

    public class StandardFormatInfoExtension : MarkupExtension
    {
        public string FormatName { get; set; }

        protected virtual string GetStringIdPrefix() => "ConditionalFormatting_PredefinedFormat";

        protected virtual ImageSource GetIcon() => null;

        protected virtual string GetDescription() => FormatName;

        protected virtual string GetGroupName() => null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var key = new FormatThemeKeyExtension { ResourceKey = FormatName }.ProvideValue(serviceProvider);
            // The DevExpress extension looks up localized text for the display name and
            // description, but this stub uses the string id itself as DisplayName and the bare
            // FormatName as Description.
            var info = new FormatInfo
            {
                FormatName = FormatName,
                Format = new StaticResourceExtension(key).ProvideValue(serviceProvider),
                DisplayName = GetStringIdPrefix() + "_" + FormatName,
                Icon = GetIcon(),
                Description = GetDescription(),
                GroupName = GetGroupName(),
            };
            info.Freeze();
            return info;
        }
    }
}
