namespace System.Windows.Media.Imaging;

using Brush = System.Drawing.Brush;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using Rectangle = System.Drawing.Rectangle;
using SolidBrush = System.Drawing.SolidBrush;


/// <summary>
/// Методы рисования полигонов в буфере WriteableBitmap
/// </summary>
public static class CommonWriteableBitmapExtensions
{
	/// <summary>
	///     Рисует линию в буфере, используя параметры пера
	/// </summary>
	/// <param name="g">Буфер для рисования</param>
	/// <param name="pen">Параметры пера</param>
	/// <param name="x1">Начальная точка по оси Х</param>
	/// <param name="y1">Начальная точка по оси Y</param>
	/// <param name="x2">Конечная точка по оси Х</param>
	/// <param name="y2">Конечная точка по оси Y</param>
	public static void DrawLine(this WriteableBitmap g, Pen pen, int x1, int y1, int x2, int y2)
	{
		// Only the pen's colour reaches the drawing call.
		g.DrawLine(x1, y1, x2, y2, pen.Color.To());
	}

	/// <summary>
	///     Заливает полигон в буфере, используя параметры кисти
	/// </summary>
	/// <param name="g">Буфер для рисования</param>
	/// <param name="brush">Параметры кисти</param>
	/// <param name="rectangle">Полигон</param>
	public static void FillRectangle(this WriteableBitmap g, Brush brush, Rectangle rectangle)
	{
		// Any brush other than a SolidBrush throws InvalidCastException here.
		g.FillRectangle(rectangle, ((SolidBrush)brush).Color);
	}

	/// <summary>
	///     Заливает полигон в буфере, используя параметры кисти
	/// </summary>
	/// <param name="g">Буфер для рисования</param>
	/// <param name="brush">Параметры кисти</param>
	/// <param name="rectangle">Полигон</param>
	public static void FillRectangle(this WriteableBitmap g, SolidBrush brush, Rectangle rectangle)
	{
		g.FillRectangle(rectangle, brush.Color);
	}

	/// <summary>
	///     Заливает полигон в буфере, используя цвет
	/// </summary>
	/// <param name="g">Буфер для рисования</param>
	/// <param name="rectangle">Полигон</param>
	/// <param name="color">Цвет</param>
	public static void FillRectangle(this WriteableBitmap g, Rectangle rectangle, Color color)
	{
		g.FillRectangle(rectangle, color.To());
	}

	/// <summary>
	///     Заливает полигон в буфере, используя цвет
	/// </summary>
	/// <param name="g">Буфер для рисования</param>
	/// <param name="rectangle">Полигон</param>
	/// <param name="color">Цвет</param>
	public static void FillRectangle(this WriteableBitmap g, Rectangle rectangle, System.Windows.Media.Color color)
	{
		// A zero width or height draws nothing.
		if (rectangle.Width == 0 || rectangle.Height == 0)
		{
			return;
		}

		// Width and height become far-corner coordinates: X 10 with width 5 gives x2 of 15.
		g.FillRectangle(rectangle.X, rectangle.Y, rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height, color);
	}
}
