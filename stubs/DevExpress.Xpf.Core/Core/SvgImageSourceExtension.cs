// Stand-in for DevExpress.Xpf.Core.SvgImageSourceExtension (DevExpress WPF): an image from an SVG file named by its
// Uri. The stand-in renders no SVG: the image it gives draws nothing.
using System;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    public class SvgImageSourceExtension : MarkupExtension
    {
        public Uri Uri { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider) => new DrawingImage();
    }
}
