/*
 * Queues chart change kinds under SyncRoot and keeps a separate dirty flag. Push only sets the
 * flag for Invalidate, without queuing or locking. Any other change is added and marks the queue
 * busy. Reset clears the queue, busy and dirty state together.
 */
using SyveFen.Chartingg;

public sealed partial class ChartRenderer
{
	public sealed partial class ChartChangeQueue
	{
		public bool IsDirty()
		{
			return isDirty;
		}

		private void SetDirty(bool value)
		{
			isDirty = value;
		}

		public void Reset()
		{
			lock (SyncRoot)
			{
				ChangedEvents.Clear();
				SetBusy(false);
				SetDirty(false);
			}
		}

		/// <summary>
		/// A size change is among the queued changes.
		/// </summary>
		public bool IsResized()
		{
			lock (SyncRoot)
			{
				return ChangedEvents.Contains(ChartControl.ChartChangedArgs.Size) || ChangedEvents.Contains(ChartControl.ChartChangedArgs.SizeChanged) || ChangedEvents.Contains(ChartControl.ChartChangedArgs.Resize);
			}
		}

		public void Push(ChartControl.ChartChangedArgs changedArgs)
		{
			if (changedArgs == ChartControl.ChartChangedArgs.Invalidate)
			{
				SetDirty(true);
				return;
			}

			lock (SyncRoot)
			{
				ChangedEvents.Add(changedArgs);
				SetBusy(true);
			}
		}
	}
}
