namespace System.Windows.Media.Imaging;

using System.Collections.Generic;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;

public static class CommonExtensions
{
	/// <summary>
	/// Keyed by the blended RGB only; every cached colour is fully opaque.
	/// </summary>
	private static readonly Dictionary<int, Color> GradientColorCache = new();
	public static Color To(this System.Windows.Media.Color cl) => Color.FromArgb(cl.A, cl.R, cl.G, cl.B);

	public static System.Windows.Media.Color To(this Color cl) => System.Windows.Media.Color.FromArgb(cl.A, cl.R, cl.G, cl.B);
	/// <summary>
	/// Инверсия цвета
	/// </summary>
	/// <param name="colourToInvert"></param>
	/// <returns></returns>
	public static Color Invert(this Color colourToInvert)
	{
		// Alpha is not carried over and the result is always opaque: (10, 200, 255) becomes (245,
		// 55, 0).
		return Color.FromArgb(255 - colourToInvert.R, 255 - colourToInvert.G, 255 - colourToInvert.B);
	}

	/// <summary>
	/// Инверсия цвета
	/// </summary>
	/// <param name="cl"></param>
	/// <returns></returns>
	public static Color Invert(this System.Windows.Media.Color cl) => cl.To().Invert();

	/// <summary>
	/// Установка прозрачности цвета
	/// </summary>
	/// <param name="cl">Цвет</param>
	/// <param name="rate">Градация прозрачности 0-10</param>
	/// <returns>Прозрачный цвет</returns>
	public static Color SetTransparency(this Color cl, int rate) => cl.SetTransparencyLevel(rate);

	/// <summary>
	/// Установка непрозрачности цвета
	/// </summary>
	/// <param name="cl"></param>
	/// <returns></returns>
	public static Color RemoveTransparency(this Color cl) => Color.FromArgb(255, cl.R, cl.G, cl.B);

	/// <summary>
	/// Установка прозрачности
	/// </summary>
	/// <param name="input">Цвет</param>
	/// <param name="rate">Уровень прозрахности 0-10 (0 - полностью непрозрачный)</param>
	/// <returns>Полупрозрачный цвет</returns>
	public static Color SetTransparencyLevel(this Color input, int rate)
	{
		// Rate is clamped to 0..10 and alpha is 255 - 25.5 * rate, rounded to even: 1 gives 230, 3
		// gives 178, 10 gives 0.
		rate = Math.Min(Math.Max(rate, 0), 10);
		return Color.FromArgb(Convert.ToInt32(255 - 25.5 * rate), input.R, input.G, input.B);
	}

	/// <summary>
	/// Получение полупрозрачного средне-интерполованного цвета
	/// </summary>
	/// <param name="input"></param>
	/// <param name="rate">Уровень прозрахности 0-10 (0 - полностью непрозрачный)</param>
	/// <returns></returns>
	public static Color SetTransparencyLevel(this System.Windows.Media.Color input, int rate) => input.To().SetTransparencyLevel(rate);

	/// <summary>
	/// Получение линейного градиента двух цветов выбранного процента
	/// </summary>
	/// <param name="color1">Цвет первой точки</param>
	/// <param name="color2">Цвет второй точки</param>
	/// <param name="rate">Рейт 0 - 100 процентов</param>
	/// <returns></returns>
	public static Color GetGradientBrush(this Color color1, Color color2, double rate)
	{
		// Rate is a percent; color1 gets weight rate/100 and color2 the rest, so 100 returns
		// color1 and 0 returns color2.
		var fRate = rate / 100; //требуем диапазон 0.0 - 1.0
		if (fRate > 1)
		{
			fRate = 1.0;
		}

		if (fRate < 0)
		{
			fRate = 0;
		}

		// Example: R values 200 and 100 at rate 25 give 200 * 0.25 + 100 * 0.75 = 125.
		var red = Convert.ToByte(Math.Min((color1.R * fRate) + (color2.R * (1 - fRate)), 255));
		var green = Convert.ToByte(Math.Min((color1.G * fRate) + (color2.G * (1 - fRate)), 255));
		var blue = Convert.ToByte(Math.Min((color1.B * fRate) + (color2.B * (1 - fRate)), 255));

		// Packs red, green and blue with a zero byte into one int, so equal blends share a cache
		// entry.
		var intColor = BitConverter.ToInt32(new byte[]
		{
			0, red, green, blue
		}, 0);

		Color color;

		lock (GradientColorCache)
		{
			if (GradientColorCache.TryGetValue(intColor, out color))
			{
				return color;
			}
		}

		color = Color.FromArgb(red, green, blue);

		// Two threads may both miss and compute the same entry; each stores an equal value.
		lock (GradientColorCache)
		{
			GradientColorCache[intColor] = color;
		}

		return color;
	}

	/// <summary>
	/// Получение линейного градиента двух цветов выбранного процента
	/// </summary>
	/// <param name="color1">Цвет первой точки</param>
	/// <param name="color2">Цвет второй точки</param>
	/// <param name="rate">Рейт 0 - 100 процентов</param>
	/// <returns></returns>
	public static Color GetGradientBrush(this System.Windows.Media.Color color1, System.Windows.Media.Color color2, double rate) => color1.To().GetGradientBrush(color2.To(), rate);

    /// <summary>
    /// Получить градиент цвета с прозрачностью
    /// </summary>
    /// <param name="color1">Первый Цвет</param>
    /// <param name="color2">Второй Цвет</param>
    /// <param name="rate">Уровень градиента</param>
    /// <param name="k">Уровень прозрачности</param>
    /// <returns></returns>
    public static Color SetGradientAndTransparency(this Color color1, Color color2, double rate, int k)
    {
        // Alpha is 250 * k / 100 in integer maths, so k 50 gives 125 and k 100 gives 250, never
        // 255.
        k = Math.Min(100, k);
        // The percent becomes the 0..1 fraction that GetGradient expects.
        rate /= 100;

        var color = color1.GetGradient(color2, rate);
        try
        {
            return Color.FromArgb(250 * k / 100, color.R, color.G, color.B);
        }
        catch (Exception)
        {
            // A negative k makes FromArgb throw, and color1 comes back with its own alpha.
            return color1;
        }
    }

    /// <summary>
    /// Получить градиент цвета с прозрачностью
    /// </summary>
    /// <param name="color1">Первый Цвет</param>
    /// <param name="color2">Второй Цвет</param>
    /// <param name="rate">Уровень градиента</param>
    /// <param name="k">Уровень прозрачности</param>
    /// <param name="setTransparencyAndGradient">Сделать градиент</param>
    /// <returns></returns>
    public static Color SetGradientAndTransparency(this Color color1, Color color2, double rate, int k, bool setTransparencyAndGradient)
    {
        rate /= 100;
        if (!setTransparencyAndGradient)
        {
            // Alpha is 2 * k, so k must stay within 0..127; outside that range FromArgb throws
            // uncaught.
            return Color.FromArgb(2 * k, color1.R, color1.G, color1.B);
        }
        var color = color1.GetGradient(color2, rate);
        return Color.FromArgb(2 * k, color.R, color.G, color.B);
    }

    /// <summary>
    /// Получение средне-интерполованного между цветами
    /// </summary>
    /// <param name="color1"></param>
    /// <param name="color2"></param>
    /// <param name="rate"></param>
    /// <returns></returns>
    public static Color GetGradient(this Color color1, Color color2, double rate)
        {

            // Here rate is already a 0..1 fraction, not a percent.
            var fRate = rate;
            if (fRate > 1)
            {
                fRate = 1.0;
            }

            if (fRate < 0)
            {
                fRate = 0;
            }

            var red = Convert.ToByte((color1.R * fRate) + (color2.R * (1 - fRate)));
            var green = Convert.ToByte((color1.G * fRate) + (color2.G * (1 - fRate)));
            var blue = Convert.ToByte((color1.B * fRate) + (color2.B * (1 - fRate)));

            // Input alphas are ignored and the blend is opaque.
            return Color.FromArgb(Math.Min(red, (byte)255), Math.Min(green, (byte)255), Math.Min(blue, (byte)255));
        }

		/// <summary>
		/// Проверка на принадлежность прямоугольнику
		/// </summary>
		/// <param name="rectangle">Прямоугольник</param>
		/// <param name="e">Точка</param>
		/// <returns></returns>
		public static bool IsPointInRectangle(this Rectangle rectangle, System.Windows.Point e) => rectangle.IsPointInRectangle((int)e.X, (int)e.Y);

    /// <summary>
    /// Проверка на принадлежность прямоугольнику
    /// </summary>
    /// <param name="rectangle">Прямоугольник</param>
    /// <param name="e">Точка</param>
    /// <returns></returns>
    public static bool IsPointInRectangle(this Rectangle rectangle, System.Drawing.Point e) => rectangle.IsPointInRectangle(e.X, e.Y);

    /// <summary>
    /// Проверка на принадлежность прямоугольнику
    /// </summary>
    /// <param name="rectangle">Прямоугольник</param>
    /// <param name="x">x координата точки</param>
    /// <param name="y">y координата точки</param>
    /// <returns></returns>
    public static bool IsPointInRectangle(this Rectangle rectangle, int x, int y)
		{
			// A zero width or height rejects every point, even the corner.
			if (rectangle.Width == 0 || rectangle.Height == 0)
			{
				return false;
			}
			// Both edges are inclusive: X 10 with width 5 accepts x from 10 to 15, six columns,
			// unlike Rectangle.Contains.
			if (x < rectangle.X || y < rectangle.Y || x > rectangle.X + rectangle.Width || y > rectangle.Y + rectangle.Height)
			{
				return false;
			}

			return true;
		}
	}
