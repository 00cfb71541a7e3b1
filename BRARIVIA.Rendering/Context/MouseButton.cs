using MouseButtons = System.Windows.Forms.MouseButtons;

namespace BRARIVIA.Rendering.Context
{
    /// <summary>
    /// The buttons under the name that columns compare a changed button against.
    /// </summary>
    public static class MouseButton
    {
        public const MouseButtons Left = MouseButtons.Left;
        public const MouseButtons Right = MouseButtons.Right;
        public const MouseButtons Middle = MouseButtons.Middle;
        public const MouseButtons XButton1 = MouseButtons.XButton1;
        public const MouseButtons XButton2 = MouseButtons.XButton2;
    }
}
