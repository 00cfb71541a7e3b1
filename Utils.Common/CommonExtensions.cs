namespace Utils.Common
{
	using System;
	using System.Linq;
	using System.Reflection;

	public static class CommonExtensions
	{
		private static readonly MethodInfo Clone = typeof(object).GetMethod(nameof(MemberwiseClone), BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// A shallow copy of the value: its fields copied, what they point to shared.
		/// </summary>
		public static T MemberwiseClone<T>(T value) where T : class => (T)Clone.Invoke(value, null);

		/// <summary>
		/// The value handed to the function, for calls in a chain ("?.Let(…)").
		/// </summary>
		public static TResult Let<T, TResult>(this T value, Func<T, TResult> func) => func(value);

		/// <summary>
		/// The type's name and its public properties with their values: "Type { A = 1, B = x }"; a
		/// string is its own text.
		/// </summary>
		public static string ReflectionToString(this object value)
		{
			if (value is string text)
				return text;

			var type = value.GetType();
			var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
				.Select(p => $"{p.Name} = {p.GetValue(value)}");

			return $"{type.Name} {{ {string.Join(", ", properties)} }}";
		}
	}
}
