/*
 * Alert callback shaped like AlertSink's, with an optional timestamp and one more string at the
 * end.
 */
using System;
using System.Windows.Media;

public interface IAlertSink
{
	void ShowAlert(string p0, string p1, string p2, Color p3, Color p4, DateTime? p5, string p6);
}
