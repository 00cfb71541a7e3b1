/*
 * Gives direct int-pointer access to a WriteableBitmap's back buffer while the bitmap stays
 * locked. A static dictionary, guarded by a lock on itself, counts the open contexts per bitmap.
 * The first context calls Lock, and each Dispose decrements the count. The last Dispose marks the
 * whole bitmap dirty in read-write mode and calls Unlock. Each context must therefore be disposed
 * exactly once.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace System.Windows.Media.Imaging;

public struct BitmapContext : IDisposable
{
	#region Fields

	private readonly WriteableBitmap _bitmap;
	private readonly int _pixelWidth;
	private readonly int _pixelHeight;
	private readonly ReadWriteMode _accessMode;

	private readonly unsafe int* _pixels;
	private readonly int _length;

	// Managed by TLock and TryLock
	private static readonly IDictionary<WriteableBitmap, int> Locks = new Dictionary<WriteableBitmap, int>();

	#endregion

	#region Constructors

	public unsafe BitmapContext(WriteableBitmap writeableBitmap)
	{
		this._bitmap = writeableBitmap;

		this._pixelWidth = this._bitmap.PixelWidth;
		this._pixelHeight = this._bitmap.PixelHeight;
		this._accessMode = ReadWriteMode.ReadWrite;

		// Nested contexts on the same bitmap share one Lock call: the count goes 0→1 with Lock,
		// then 1→2 without it.
		lock (Locks)
		{
			if (!Locks.ContainsKey(this._bitmap))
			{
				Locks.Add(this._bitmap, 0);
				this._bitmap.Lock();
			}
			Locks[this._bitmap]++;
		}

		this._pixels = (int*)this._bitmap.BackBuffer;

		// Stride is in bytes, so stride/4 is the number of ints per row, padding included. For
		// example, stride 400 and height 10 give 1000.
		this._length = (int)((this._bitmap.BackBufferStride / 4) * (double)this._bitmap.PixelHeight);
	}

	public BitmapContext(WriteableBitmap writeableBitmap, ReadWriteMode mode)
		: this(writeableBitmap)
	{
		// This overrides the ReadWrite value that the chained constructor set after it had already
		// locked the bitmap.
		this._accessMode = mode;
	}

	#endregion

	#region Properties

	public WriteableBitmap WriteableBitmap => this._bitmap;

	public int PixelWidth => this._pixelWidth;

	public int PixelHeight => this._pixelHeight;

	public unsafe int* Pixels => this._pixels;

	public int Length => this._length;

	#endregion

	#region Methods

	/// <summary>
	/// Copies pixels from one BitmapContext to another.
	/// </summary>
	/// <param name="src">The source buffer.</param>
	/// <param name="srcOffset">The source offset.</param>
	/// <param name="dest">The destination buffer.</param>
	/// <param name="destOffset">The destination offset.</param>
	/// <param name="count">The number of pixels.</param>
	public static unsafe void BlockCopy(BitmapContext src, int srcOffset, BitmapContext dest, int destOffset, int count)
	{
		// The pointers are cast to bytes, so the offsets and count reach memcpy as byte amounts.
		var s = (byte*)src.Pixels;
		var d = (byte*)dest.Pixels;

		NativeMethods.CopyUnmanagedMemory(s, srcOffset, d, destOffset, count);
	}

	public void Clear()
	{
		// Fills stride × height bytes with zero, so every pixel becomes 0.
		NativeMethods.SetUnmanagedMemory(this._bitmap.BackBuffer, 0, this._bitmap.BackBufferStride * this._bitmap.PixelHeight);
	}

	#endregion

	#region IDisposable Members

	private static int DecrementLockCount(WriteableBitmap bitmap)
	{
		var count = Locks[bitmap];
		Locks[bitmap] = --count;

		return count;
	}

	public void Dispose()
	{
		lock (Locks)
		{
			// Only the context that brings the count to zero releases the bitmap.
			if (DecrementLockCount(this._bitmap) == 0)
			{
				Locks.Remove(this._bitmap);
				// Read-only contexts skip the dirty rectangle, so the displayed image is not
				// marked for refresh.
				if (this._accessMode == ReadWriteMode.ReadWrite)
				{
					this._bitmap.AddDirtyRect(new Int32Rect(0, 0, this._bitmap.PixelWidth,
						this._bitmap.PixelHeight));
				}
				this._bitmap.Unlock();
			}
		}
	}

	#endregion
}
