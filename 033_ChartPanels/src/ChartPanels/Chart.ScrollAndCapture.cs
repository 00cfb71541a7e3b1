/*
 * Two holder classes carry the values Chart needs to update its scroll bar range and to react when
 * mouse capture is lost.
 */
using BRARIVIA.Rendering.Control;

namespace ChartPanels;

internal sealed partial class Chart
{
	private sealed class ScrollRangeUpdater
	{
		public Chart Owner;

		public int Maximum;

		public bool ResetToMaximum;

		internal void ApplyScrollRange()
		{
			Owner.scrollBar.Maximum = Maximum;

			if (ResetToMaximum)
				Owner.scrollBar.Value = Owner.scrollBar.Maximum;
		}
	}

	private sealed class MouseCaptureNotifier
	{
		public Chart Chart;

		public RenderControlMouseCaptureEventArgs CaptureArgs;

		public object Sender;

		internal void NotifyMouseCaptureLost()
		{
			// A mouse-up is replayed only when capture is lost while a capture is active, and it
			// reuses the last stored mouse args.
			if (Chart.captureActive && !CaptureArgs.Captured)
			{
				Chart.HandlePreviewMouseUp(Sender, Chart.lastMouseArgs);
			}
		}
	}
}
