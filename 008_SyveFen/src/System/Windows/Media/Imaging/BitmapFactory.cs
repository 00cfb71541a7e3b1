/*
 * Creates 96-DPI Pbgra32 WriteableBitmaps.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Media.Imaging;

public static class BitmapFactory
{
	public static WriteableBitmap New(int pixelWidth, int pixelHeight)
	{
		// Zero or negative sizes are raised to one, so 0×-5 gives a 1×1 bitmap.
		if (pixelHeight < 1)
		{
			pixelHeight = 1;
		}
		if (pixelWidth < 1)
		{
			pixelWidth = 1;
		}
		return new WriteableBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32, null);
	}
}
