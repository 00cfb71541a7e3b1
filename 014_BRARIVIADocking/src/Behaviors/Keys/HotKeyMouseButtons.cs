/*
 * Mouse buttons a hot key may use: None, then each of five buttons as a single and a double click.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using Newtonsoft.Json;

namespace BRARIVIA.Docking.Behaviors.Keys
{
	public enum HotKeyMouseButtons
	{
		None,
		LeftButton,
		DoubleLeftButton,
		RightButton,
		DoubleRightButton,
		MiddleButton,
		DoubleMiddleButton,
		X1Button,
		DoubleX1Button,
		X2Button,
		DoubleX2Button
	}
}
