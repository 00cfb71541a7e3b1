using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRARIVIA.Rendering.Control
{
    /// <summary>
    /// The buttons a render control reports, under the name the chart's input handling compares
    /// against; they are the Windows Forms buttons of the control.
    /// </summary>
    public static class RenderControlMouseButtons
    {
        public const MouseButtons None = MouseButtons.None;
        public const MouseButtons Left = MouseButtons.Left;
        public const MouseButtons Right = MouseButtons.Right;
        public const MouseButtons Middle = MouseButtons.Middle;
        public const MouseButtons XButton1 = MouseButtons.XButton1;
        public const MouseButtons XButton2 = MouseButtons.XButton2;
    }

    /// <summary>
    /// A mouse event of a render control, in the control's pixels.
    /// </summary>
    public class RenderControlMouseEventArgs : EventArgs
    {
        public RenderControlMouseEventArgs(MouseButtons button, MouseButtons changedButton, int clicks, int x, int y, int delta)
        {
            Button = button;
            ChangedButton = changedButton;
            Clicks = clicks;
            X = x;
            Y = y;
            Delta = delta;
        }

        /// <summary>
        /// An event made by the chart itself rather than the control: the held button is also the
        /// changed one. No handler reads the keys held with it.
        /// </summary>
        public RenderControlMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta, RenderControlKeyModifiers modifiers)
            : this(button, button, clicks, x, y, delta)
        {
        }

        /// <summary>
        /// The buttons held.
        /// </summary>
        public MouseButtons Button { get; }

        /// <summary>
        /// The button pressed or released by this event.
        /// </summary>
        public MouseButtons ChangedButton { get; }

        public int Clicks { get; }

        public int X { get; }

        public int Y { get; }

        public Point Location => new Point(X, Y);

        /// <summary>
        /// Wheel turn, in notches of 120.
        /// </summary>
        public int Delta { get; }

        /// <summary>
        /// Set by a handler that dealt with the event, so that no other handles it.
        /// </summary>
        public bool Handled { get; set; }
    }

    /// <summary>
    /// The keys held with a mouse event of a render control.
    /// </summary>
    [Flags]
    public enum RenderControlKeyModifiers
    {
        None = 0,
    }

    public delegate void RenderControlMouseEventHandler(object sender, RenderControlMouseEventArgs e);

    /// <summary>
    /// Whether a render control holds the mouse capture.
    /// </summary>
    public class RenderControlMouseCaptureEventArgs : EventArgs
    {
        public RenderControlMouseCaptureEventArgs(bool captured, bool winForms)
        {
            Captured = captured;
            WinForms = winForms;
        }

        public bool Captured { get; }

        /// <summary>
        /// True when the change came from the Windows Forms control the surface draws into.
        /// </summary>
        public bool WinForms { get; }
    }
}
