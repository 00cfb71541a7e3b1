using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Utils.Xaml.Win32;
using OBVENO.View;
using Rectangle = System.Windows.Rect;
using Point = System.Windows.Point;
using wf = System.Windows.Forms;

namespace BRARIVIA.Docking.Extensions
{
    /// <summary>
    /// Расширения для translate объектов устройств вывода
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// These names are read by reflection from non-public static members of SystemParameters;
        /// if a member is not found, the code below falls back to 96 DPI, which is scale 1.
        /// </summary>
        private const string HorizontalDpiPropertyName = "DpiX";
        private const string VerticalDpiPropertyName = "Dpi";

        /// <summary>
        /// Returns the outer window bounds in device pixels; the result is ignored below, so a
        /// failed call leaves lpRect at its default value.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowRect", SetLastError = true)]
        private static extern bool GetWindowRect(IntPtr hWnd, out DevExpress.Office.PInvoke.Win32.RECT lpRect);

        #region TransformFromDevice

        /// <summary>
        /// Получить окружения из устройств вывода 
        /// </summary>
        /// <param name="visual">Визуальный </param>
        /// <returns>Цель композиции</returns>
        public static CompositionTarget GetCompositionTarget(this FrameworkElement visual)
        {
            var source = PresentationSource.FromVisual(visual);

            // An element that is not connected to a presentation source yields null here, and
            // every caller must handle that.
            return source == null ? null : source.CompositionTarget;
        }
       
        /// <summary>
        /// Получить координаты из устройства вывода
        /// </summary>
        /// <param name="visual">Визуальный</param>
        /// <param name="point">Точка</param>
        /// <returns>Новые координаты в пиккселях</returns>
        public static Point TransformFromDevice(this FrameworkElement visual, Point point)
        {
            var trans = GetCompositionTarget(visual)?.TransformFromDevice;
            // A detached element maps to (0,0) rather than throwing, so callers cannot tell a real
            // origin from a missing source.
            return trans?.Transform(point) ?? new Point();
        }

        /// <summary>
        /// Получить координаты из устройства вывода
        /// </summary>
        /// <param name="source">Источник</param>
        /// <param name="point">Точка</param>
        /// <returns>Результат перевода</returns>
        public static Point TransformFromDevice(this PresentationSource source, Point point)
        {
            var compositionTarget = source.CompositionTarget;
            // A null source throws on the property access, while a null CompositionTarget on a
            // live source gives (0,0).
            return compositionTarget?.TransformFromDevice.Transform(point) ?? new Point();
        }

        /// <summary>
        /// Перевести прямоугольного в координаты для отображения
        /// </summary>
        /// <param name="visual">Котроллер визуализации</param>
        /// <param name="rect">Прямоугольное</param>
        /// <returns>Прямоугольное для отображения</returns>
        public static Rectangle TransformFromDevice(this FrameworkElement visual, RECT rect)
        {
            // Only the two corners are transformed, so the result is exact only for scale and
            // translation, which is what DPI transforms use.
            var leftTop = TransformFromDevice(visual, new Point(rect.Left, rect.Top));
            var rightBottom = TransformFromDevice(visual, new Point(rect.Right, rect.Bottom));
            return new Rectangle(leftTop, rightBottom);
        }

        /// <summary>
        /// Перевести прямоугольного в координаты для отображения
        /// </summary>
        /// <param name="source">Источник</param>
        /// <param name="rect">Прямоугольное</param>
        /// <returns>Прямоугольное для отображения</returns>
        public static Rectangle TransformFromDevice(this PresentationSource source, RECT rect)
        {
            // The check is needed because the point overload it calls dereferences source without
            // a check.
            if (source == null) throw new ArgumentNullException(nameof(source));
            var leftTop = TransformFromDevice(source, new Point(rect.Left, rect.Top));
            var rightBottom = TransformFromDevice(source, new Point(rect.Right, rect.Bottom));
            return new Rectangle(leftTop, rightBottom);
        }

        /// <summary>
        /// Перевести прямоугольного в координаты для отображения
        /// </summary>
        /// <param name="source">Источник</param>
        /// <param name="rect">Прямоугольное</param>
        /// <returns>Прямоугольное для отображения</returns>
        public static Rectangle TransformFromDevice(this PresentationSource source, Rectangle rect)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            var leftTop = TransformFromDevice(source, new Point(rect.Left, rect.Top));
            var rightBottom = TransformFromDevice(source, new Point(rect.Right, rect.Bottom));
            return new Rectangle(leftTop, rightBottom);
        }
        #endregion TransformFromDevice

        #region TransformToDevice

        /// <summary>
        /// Получить координаты для устройств вывода
        /// </summary>
        /// <param name="visual">Визуальный</param>
        /// <param name="point">Точка</param>
        /// <returns>Координаты для устройств вывода</returns>
        public static Point TransformToDevice(this FrameworkElement visual, Point point)
        {
            var trans = GetCompositionTarget(visual)?.TransformToDevice;
            return trans?.Transform(point) ?? new Point();
        }

       

        /// <summary>
        /// Перевести прямоугольного в координаты для устройства вывода
        /// </summary>
        /// <param name="visual">Визуальный</param>
        /// <param name="rect">Прямоугольное</param>
        /// <returns>Прямоугольное</returns>
        public static RECT TransformToDevice(this FrameworkElement visual, Rectangle rect)
        {
            // The casts truncate toward zero, so at 150% a logical 10.5 gives 15.75 device pixels
            // and becomes 15, not 16.
            var leftTop = TransformToDevice(visual, new Point(rect.X, rect.Y));
            var rightBottom = TransformToDevice(visual, new Point(rect.Right, rect.Bottom));
            return new RECT((int)leftTop.X, (int)leftTop.Y, (int)rightBottom.X, (int)rightBottom.Y);
        }

        /// <summary>
        /// Перевести прямоугольного в координаты для устройства вывода
        /// </summary>
        /// <param name="source">Источник</param>
        /// <param name="rect">Прямоугольное</param>
        /// <returns>Прямоугольное</returns>
        public static RECT TransformToDevice(this PresentationSource source, Rectangle rect)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            var leftTop = TransformToDevice(source, new Point(rect.X, rect.Y));
            var rightBottom = TransformToDevice(source, new Point(rect.Right, rect.Bottom));
            return new RECT((int)leftTop.X, (int)leftTop.Y, (int)rightBottom.X, (int)rightBottom.Y);
        }

        /// <summary>
        /// Получить координаты для устройств вывода
        /// </summary>
        /// <param name="source">Источник</param>
        /// <param name="point">Точка</param>
        /// <returns>Координаты для устройств вывода</returns>
        public static Point TransformToDevice(this PresentationSource source, Point point)
        {
            // As in the from-device version, a null source throws here instead of returning a
            // default point.
            var compositionTarget = source.CompositionTarget;
            return compositionTarget?.TransformToDevice.Transform(point) ?? new Point();
        }
        #endregion TransformToDevice

        /// <summary>
        /// Масштаб из устройства вывода
        /// </summary>
        /// <param name="element">Элемент</param>
        /// <returns>Масштаб</returns>
        public static Point GetScaleFromDevice(this FrameworkElement element)
        {
            // Diagonal entries of the from-device matrix are the logical-per-device ratio, for
            // example 96/144 ≈ 0.667 at 144 DPI; a detached element gets 1.
            var compositionTarget = element.GetCompositionTarget();
            var matrix = compositionTarget?.TransformFromDevice;
            return new Point(matrix?.M11 ?? 1, matrix?.M22 ?? 1);
        }

        /// <summary>
        /// Масштаб преобразования 
        /// изменяет размеры элемента в масштабе преобразования 
        /// </summary>
        /// <param name="element">Элемент</param>
        /// <returns>Масштаб</returns>
        public static Point GetScaleToDevice(this FrameworkElement element)
        {
            // This repeats GetCompositionTarget inline and has the same fallback: a detached
            // element gets a scale of 1 on both axes.
            var presentationSource = PresentationSource.FromVisual(element);
            var compositionTarget = presentationSource?.CompositionTarget;
            var matrix = compositionTarget?.TransformToDevice;
            return new Point(matrix?.M11 ?? 1, matrix?.M22 ?? 1);
        }

        /// <summary>
        /// Масштабированию прямоугольника из устройства
        /// </summary>
        /// <param name="element">Элемент визуализации</param>
        /// <param name="rect">Прямоугольное</param>
        /// <returns>Масштабированное прямоугольник</returns>
        public static Rect GetScaledRectFromDevice(this FrameworkElement element, Rect rect)
        {
            // Position and size are both multiplied, so device rect (300,150,600,300) at 150%
            // becomes logical (200,100,400,200).
            var scale = element.GetScaleFromDevice();
            return new Rect(rect.X * scale.X, 
                            rect.Y * scale.Y, 
                            rect.Width * scale.X, 
                            rect.Height * scale.Y);
        }

        /// <summary>
        /// Правильные преобразования для DPI
        /// </summary>
        /// <param name="owner">Элемент</param>
        /// <returns>Прямоугольник окна с поправкой на DPI</returns>
        public static Rect GetWindowRect(this FrameworkElement owner)
        {
            // The direct cast throws if the element's source is a PresentationSource that is not
            // an HwndSource.
            var sr = (HwndSource)PresentationSource.FromVisual(owner);
            if (sr == null) return new Rect();
            // lpRect is in device pixels of the window's screen and must be scaled to WPF units
            // before it is compared with logical sizes.
            GetWindowRect(sr.Handle, out var lpRect);
            // The scale comes from the element's own composition target, so on a monitor with
            // different DPI this uses the element's current DPI, not the target screen's.
            return owner.GetScaledRectFromDevice(new Rect(lpRect.Left, lpRect.Top, lpRect.Width, lpRect.Height));
        }

        /// <summary>
        /// Получить рабочую область для экрана расположения элемента 
        /// </summary>
        /// <param name="owner">Элемент</param>
        /// <returns>Рабочей область с поправкой на DPI</returns>
        public static Rect GetScreenWorkArea(this FrameworkElement owner)
        {
            // No presentation source gives Rect.Empty here, unlike GetWindowRect, which returns a
            // zero rect; callers should test for Empty.
            var sr = (HwndSource)PresentationSource.FromVisual(owner);
            if (sr == null) return Rect.Empty;

            // Screen.FromHandle picks the monitor with the largest share of the window, and
            // WorkingArea leaves out the taskbar, in device pixels.
            var workingArea = wf.Screen.FromHandle(sr.Handle).WorkingArea;
            return owner.GetScaledRectFromDevice(new Rect(workingArea.X, 
                                                          workingArea.Y, 
                                                          workingArea.Width, 
                                                          workingArea.Height));
        }

        /// <summary>
        /// Правильные позиции для DPI
        /// </summary>
        /// <param name="element">Элемент</param>
        /// <param name="location">Координаты</param>
        /// <param name="size">Размер</param>
        /// <param name="area">Область</param>
        /// <param name="convertToClientPoint">Преобразовать в координаты клиента</param>
        /// <returns>Корректные координаты</returns>
        public static Point FitOnScreen(this FrameworkElement element, Point location, Size size, Rect area, bool convertToClientPoint = true)
        {
            // The scale is taken before clamping because location, size and area are logical units
            // and must go back to device pixels for PointFromScreen.
            var scale = element.GetScaleToDevice();

            // The top-left is clamped into the area first, so a window larger than the area is
            // then pushed left or up past the area edge rather than resized.
            double newLocationX = Math.Max(location.X, area.X);
            double newLocationY = Math.Max(location.Y, area.Y);

            // If the right edge overflows, the window moves left by exactly the overflow: area
            // 0..1000, width 300 at x 800 gives x 700.
            if ((size.Width + newLocationX) > (area.X + area.Width))
                newLocationX -= Math.Abs((area.X + area.Width) - (size.Width + newLocationX));

            if ((size.Height + newLocationY) > (area.Y + area.Height))
                newLocationY -= Math.Abs((area.Y + area.Height) - (size.Height + newLocationY));

            // PointFromScreen needs the element to be attached to a presentation source and throws
            // otherwise.
            if(convertToClientPoint)
                return element.PointFromScreen(new Point(newLocationX * scale.X, newLocationY * scale.Y));
            
            return new Point(newLocationX, newLocationY);
        }

        /// <summary>
        /// Получить рабочую область основного экрана с поправкой на DPI
        /// </summary>
        /// <param name="item">Объект</param>
        /// <returns>Рабочая область основного экрана</returns>
        public static Rect GetPrimaryWorkingArea(this object item)
        {
            // This always uses the primary screen and the system DPI, and does not depend on any
            // window or per-monitor DPI.
            var workingArea = wf.Screen.PrimaryScreen.WorkingArea;
            var dpiXProperty = typeof(SystemParameters).GetProperty(HorizontalDpiPropertyName, BindingFlags.Static | BindingFlags.NonPublic);
            var dpiYProperty = typeof(SystemParameters).GetProperty(VerticalDpiPropertyName, BindingFlags.Static | BindingFlags.NonPublic);

            // The cast to int assumes the reflected property is an int; a missing property falls
            // back to 96, so at 144 DPI the scale is 96/144 ≈ 0.667 and otherwise 1.
            var scaleX = 96d / (int)(dpiXProperty?.GetValue(null, null) ?? 96);
            var scaleY = 96d / (int)(dpiYProperty?.GetValue(null, null) ?? 96);

            return new Rect(workingArea.Left * scaleX, 
                            workingArea.Top * scaleY, 
                            workingArea.Width * scaleX, 
                            workingArea.Height * scaleY);
        }
    }
}
