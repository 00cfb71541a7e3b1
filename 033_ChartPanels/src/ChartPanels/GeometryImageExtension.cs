/*
 * Resolves a static resource and wraps a Geometry result in a DrawingImage; any other resource is
 * returned as found.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ChartPanels
{
	public sealed class GeometryImageExtension : StaticResourceExtension
	{
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			object value = base.ProvideValue(serviceProvider);

			return value is Geometry geometry
				? new DrawingImage(new GeometryDrawing { Geometry = geometry })
				: value;
		}
	}
}
