/*
 * A control-box button that flips its IsChecked state after every click.
 */
namespace BRARIVIA.Docking.Controls
{
	public class CustomToggleControlBoxButton : CustomControlBoxButton
	{
		protected override void OnClick()
		{
			base.OnClick();
			IsChecked = !IsChecked;
		}
	}
}
