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
		/// The type's name, or its full name.
		/// </summary>
		public static string GetTypeName(this Type type, bool fullName) => fullName ? type.FullName : type.Name;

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
		/// The type's attribute of that kind (inherited ones included), or null.
		/// </summary>
		public static T GetAttribute<T>(this Type type) where T : Attribute => type.GetCustomAttribute<T>(true);

		/// <summary>
		/// The type's <see cref="CategoryAttribute"/> text, or null.
		/// </summary>
		public static string GetCategory(this Type type) => type.GetCustomAttribute<CategoryAttribute>()?.Category;

		/// <summary>
		/// The member's display name: its Display attribute's (localized) name, else its DisplayName, else its name.
		/// </summary>
		public static string GetDisplayName(this MemberInfo member) =>
			member.GetCustomAttribute<System.ComponentModel.DataAnnotations.DisplayAttribute>()?.GetName()
			?? member.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? member.Name;

		/// <summary>
		/// The member's category: its Display attribute's (localized) group name, else its Category text, else null.
		/// </summary>
		public static string GetCategory(this MemberInfo member) =>
			member.GetCustomAttribute<System.ComponentModel.DataAnnotations.DisplayAttribute>()?.GetGroupName()
			?? member.GetCustomAttribute<CategoryAttribute>()?.Category;

		/// <summary>
		/// The folder the assembly was loaded from.
		/// </summary>
		public static string GetPath(this Assembly assembly) => System.IO.Path.GetDirectoryName(assembly.Location);
	}
}
