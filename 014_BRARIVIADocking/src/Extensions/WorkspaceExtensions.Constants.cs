namespace BRARIVIA.Docking.Extensions
{
	/// <summary>
	/// The names that the workspace extensions look for in a saved layout.
	/// </summary>
	public static partial class WorkspaceExtensions
	{
		private static class Constants
		{
			/// <summary>
			/// Layouts saved by older versions hold document managers, which the dock manager now reads as tabbed
			/// groups.
			/// </summary>
			public const string DocumentManagerReplacement = "DocumentManager";

			public const string TabbedGroupReplacement = "TabbedGroup";

			public const string Pattern = @"\bDocumentManager\b";
		}

		private static class ViewInfoConstants
		{
			/// <summary>
			/// The item's type in the layout, and the part of it that marks a layout group.
			/// </summary>
			public const string Property = global::BRARIVIA.Rosetta.Repository.MAssemblyRepository.TYPE;

			public const string LayoutControlName = "XtraGroup";
		}
	}
}
