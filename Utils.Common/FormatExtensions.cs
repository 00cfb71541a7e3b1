namespace Utils.Common
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.Reflection;

	public static class FormatExtensions
	{
		/// <summary>
		/// Puts the arguments into the format's placeholders.
		/// </summary>
		public static string Put(this string format, params object[] args) => string.Format(format, args);

		/// <summary>
		/// The name that the enum value's <see cref="DisplayAttribute"/> gives, localized where it names a
		/// resource; else the value's own name.
		/// </summary>
		public static string GetDisplayName(this Enum value)
			=> value.GetType().GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();

		/// <summary>
		/// The description that the enum value's <see cref="DisplayAttribute"/> gives, localized where it
		/// names a resource; else null.
		/// </summary>
		public static string GetDescription(this Enum value)
			=> value.GetType().GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>()?.GetDescription();

		/// <summary>
		/// The name that the property's <see cref="DisplayAttribute"/> gives, localized where it names a
		/// resource; else the property's own name.
		/// </summary>
		public static string GetDisplayName(this PropertyInfo property)
			=> property.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? property.Name;

		/// <summary>
		/// The group that the property's <see cref="DisplayAttribute"/> puts it in, or null.
		/// </summary>
		public static string GetCategory(this PropertyInfo property)
			=> property.GetCustomAttribute<DisplayAttribute>()?.GetGroupName();
	}
}
