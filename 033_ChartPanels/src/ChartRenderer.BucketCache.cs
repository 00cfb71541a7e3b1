/*
 * Sorts chart points into per-color buckets, each created on first use with the cache's current
 * bounds. AddPoint remembers the last color and point. When the color changes, it ends the path in
 * the previous bucket and repeats the last point in the new one, so the line stays joined across
 * the switch.
 */
using System.Drawing;
using System.Collections.Generic;

using Utils.Common.Collections;

#nullable enable

public sealed partial class ChartRenderer
{
	private sealed class BucketCache
	{
		private ColorBucket? currentBucket;
		private Color currentColor;
		private Point currentPoint;
		private Rectangle bounds;
		public readonly Dictionary<Color, ColorBucket> Buckets = new Dictionary<Color, ColorBucket>();

		public BucketCache(Rectangle rectangle)
		{
			SetBounds(rectangle);
		}

		public Rectangle GetBounds()
		{
			return bounds;
		}

		public void SetBounds(Rectangle rect)
		{
			this.bounds = rect;
		}

		public void AddPoint(Point point, Color color)
		{
			ColorBucket newGroup = Buckets.GetOrAdd(color, CreateBucket);
			if (currentBucket != null)
			{
				if (currentColor != color)
				{
					currentBucket.StartNewPath();
					// Example: A in red then B in blue gives red [A] with its path ended, and blue
					// [A, B].
					newGroup.AddPoint(currentPoint);
				}
			}

			newGroup.AddPoint(point);

			currentBucket = newGroup;
			currentColor = color;
			currentPoint = point;
		}

		public void AddPointToColor(Point point, Color color)
		{
			Buckets.GetOrAdd(color, g => new ColorBucket(GetBounds())).InsertPoint(point);
		}

		public void ClearAll()
		{
			foreach (var kvGroup in Buckets)
			{
				kvGroup.Value.StartNewPath();
			}
		}

		public ColorBucket GetBucket(Color color)
		{
			return Buckets.GetOrAdd(color, g => new ColorBucket(GetBounds()));
		}

		private ColorBucket CreateBucket(Color color) => new ColorBucket(GetBounds());
	}
}
