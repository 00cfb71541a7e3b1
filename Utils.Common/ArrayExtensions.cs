namespace Utils.Common
{
	using System;

	public static class ArrayExtensions
	{
		/// <summary>Runs the action on each item of the array, in order.</summary>
		public static void ForEach<T>(this T[] array, Action<T> action) => Array.ForEach(array, action);
	}
}
