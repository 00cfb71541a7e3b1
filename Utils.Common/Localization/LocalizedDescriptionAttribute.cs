namespace Utils.Common.Localization
{
	using System;
	using System.ComponentModel;
	using System.Reflection;

	/// <summary>
	/// A description read, each time it is asked for, from a static string property of a resource
	/// class, so it follows the current UI culture.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		private readonly Type resourceType;
		private readonly string resourceName;

		public LocalizedDescriptionAttribute(Type resourceType, string resourceName)
		{
			this.resourceType = resourceType;
			this.resourceName = resourceName;
		}

		public override string Description =>
			this.resourceType.GetProperty(this.resourceName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as string ?? this.resourceName;
	}
}
