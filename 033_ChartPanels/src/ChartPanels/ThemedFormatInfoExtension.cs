/*
 * Builds a conditional-formatting FormatInfo whose format resource is looked up within a named
 * theme, not the default one.
 */
#pragma warning disable 1591

namespace ChartPanels
{
    using System;
    
    
    internal sealed class ThemedFormatInfoExtension : DevExpress.Xpf.Core.ConditionalFormatting.Themes.StandardFormatInfoExtension
    {
        private string themeName;
        
        public string ThemeName
        {
            get
            {
                return this.themeName;
            }
            set
            {
                this.themeName = value;
            }
        }
        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            DevExpress.Xpf.Core.ConditionalFormatting.Themes.FormatThemeKeyExtension themeKey = new DevExpress.Xpf.Core.ConditionalFormatting.Themes.FormatThemeKeyExtension();
            themeKey.ResourceKey = this.FormatName;
            themeKey.ThemeName = this.ThemeName;
            // The theme-specific key extension turns FormatName plus ThemeName into the resource
            // key used for the lookup.
            object resourceKey = themeKey.ProvideValue(serviceProvider);
            // The same service provider resolves the format as a static resource. DisplayName is
            // built as prefix, underscore, FormatName.
            DevExpress.Xpf.Core.ConditionalFormatting.FormatInfo format = new DevExpress.Xpf.Core.ConditionalFormatting.FormatInfo() {FormatName=this.FormatName, Format=new System.Windows.StaticResourceExtension(resourceKey).ProvideValue(serviceProvider), DisplayName=(this.GetStringIdPrefix() + "_" + this.FormatName), Icon=this.GetIcon(), Description=this.GetDescription(), GroupName=this.GetGroupName()};
            // Freezing makes the returned FormatInfo read-only and shareable.
            format.Freeze();
            return format;
        }
    }
}
