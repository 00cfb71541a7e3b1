namespace Utils.Common.Validation
{
	using System;

	public static class ArgumentExtensions
	{
		/// <summary>
		/// Returns the value, or throws naming the argument when it is null.
		/// </summary>
		public static T ThrowIfNull<T>(this T value, string name)
			where T : class
		{
			if (value == null)
				throw new ArgumentNullException(name);
			return value;
		}
	}
}
