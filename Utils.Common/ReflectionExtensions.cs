namespace Utils.Common
{
	using System;
	using System.ComponentModel;
	using System.Reflection;

	public static class ReflectionExtensions
	{
		/// <summary>
		/// The name of the object's type, or "null".
		/// </summary>
		public static string GetTypeName(this object value) => value?.GetType().Name ?? "null";

		/// <summary>
		/// The type's <see cref="DisplayNameAttribute"/>, or its name.
		/// </summary>
		public static string GetDisplayName(this Type type) => type.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? type.Name;

		/// <summary>
		/// The enum value's display name, as <see cref="FormatExtensions.GetDisplayName(Enum)"/> gives it.
		/// </summary>
		public static string GetDisplayName(Enum value) => FormatExtensions.GetDisplayName(value);

		/// <summary>
		/// The type's <see cref="DescriptionAttribute"/> text, or null.
		/// </summary>
		public static string GetDescription(this Type type) => type.GetCustomAttribute<DescriptionAttribute>()?.Description;

		/// <summary>
		/// The type's <see cref="CategoryAttribute"/> text, or null.
		/// </summary>
		public static string GetCategory(this Type type) => type.GetCustomAttribute<CategoryAttribute>()?.Category;

		/// <summary>
		/// The folder the assembly was loaded from.
		/// </summary>
		public static string GetPath(this Assembly assembly) => System.IO.Path.GetDirectoryName(assembly.Location);
	}
}
