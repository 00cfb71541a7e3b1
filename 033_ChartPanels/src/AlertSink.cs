/*
 * Declares a single alert callback that takes three strings and two WPF colors.
 */
using System.Windows.Media;

public interface AlertSink
{
	void ShowAlert(string p0, string p1, string p2, Color p3, Color p4);
}
