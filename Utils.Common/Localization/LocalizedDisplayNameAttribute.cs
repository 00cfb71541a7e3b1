namespace Utils.Common.Localization
{
	using System;
	using System.ComponentModel;
	using System.Reflection;

	/// <summary>
	/// A display name read, each time it is asked for, from a static string property of a
	/// resource class, so it follows the current UI culture.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		private readonly Type resourceType;
		private readonly string resourceName;

		public LocalizedDisplayNameAttribute(Type resourceType, string resourceName)
		{
			this.resourceType = resourceType;
			this.resourceName = resourceName;
		}

		public override string DisplayName =>
			this.resourceType.GetProperty(this.resourceName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as string ?? this.resourceName;
	}
}
