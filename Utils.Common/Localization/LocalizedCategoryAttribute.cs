namespace Utils.Common.Localization
{
	using System;
	using System.ComponentModel;
	using System.Reflection;

	/// <summary>
	/// A category read, when asked for, from a static string property of a resource class, so it
	/// follows the current UI culture.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class LocalizedCategoryAttribute : CategoryAttribute
	{
		private readonly Type resourceType;

		public LocalizedCategoryAttribute(Type resourceType, string resourceName)
			: base(resourceName)
		{
			this.resourceType = resourceType;
		}

		protected override string GetLocalizedString(string value) =>
			this.resourceType.GetProperty(value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as string ?? value;
	}
}
