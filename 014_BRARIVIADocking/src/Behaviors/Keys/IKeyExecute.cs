/*
 * A hot-key handler that exposes its gesture and receives key and mouse events, each handler
 * returning a bool.
 */
using System.Windows.Input;

namespace BRARIVIA.Docking.Behaviors.Keys
{
	public interface IKeyExecute
	{
		HotKeyData KeyGesture { get; }
		bool OnKeyDown(KeyEventArgs e);
		bool OnKeyUp(KeyEventArgs e);
		bool OnDoubleClick(MouseButtonEventArgs e);
		bool OnMouseDown(MouseButtonEventArgs e);
		bool OnMouseUp(MouseButtonEventArgs e);
	}
}
