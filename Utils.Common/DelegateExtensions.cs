/*
 * Invoke an action with zero to three arguments only when it is not null, so an event with no
 * subscribers can be raised without a separate null check.
 */
namespace Utils.Common
{
	using System;

	/// <summary>
	/// Raising of events whose delegate may be null.
	/// </summary>
	public static class DelegateExtensions
	{
		public static void SafeInvoke(this Action action) => action?.Invoke();

		public static void SafeInvoke<T>(this Action<T> action, T arg) => action?.Invoke(arg);

		public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2) => action?.Invoke(arg1, arg2);

		public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3) => action?.Invoke(arg1, arg2, arg3);
	}
}
