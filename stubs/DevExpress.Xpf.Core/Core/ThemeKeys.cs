// Stand-in for DevExpress.Xpf.Utils.Themes' palette-brush theme key (DevExpress WPF): a resource key that names a brush
// of a theme's palette; two keys are equal when they name the same resource of the same theme.
using System;
using System.Reflection;
using System.Windows;

namespace DevExpress.Xpf.Utils.Themes
{
    public class PaletteBrushThemeKeyExtension : ResourceKey
    {
        public string ResourceKey { get; set; }

        public string ThemeName { get; set; }

        public override Assembly Assembly => typeof(PaletteBrushThemeKeyExtension).Assembly;

        public override bool Equals(object obj) =>
            obj is PaletteBrushThemeKeyExtension other && other.ResourceKey == ResourceKey && other.ThemeName == ThemeName;

        public override int GetHashCode() => HashCode.Combine(ResourceKey, ThemeName);

        public override string ToString() => $"{ThemeName}:{ResourceKey}";
    }
}
