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
			/// Layouts saved by older versions name the document group type, which the dock manager now reads as a
			/// tabbed group.
			/// </summary>
			public const string DocumentManagerReplacement = "DevExpress.Xpf.Docking.DocumentGroup";

			public const string TabbedGroupReplacement = "DevExpress.Xpf.Docking.TabbedGroup";

			public const string Pattern = @"DevExpress\.Xpf\.Docking\.DocumentGroup";
		}

		private static class ViewInfoConstants
		{
			/// <summary>
			/// The item's type name in the layout, and the part of it that marks a layout group.
			/// </summary>
			public const string Property = global::BRARIVIA.Rosetta.Repository.MAssemblyRepository.TYPE;

			public const string LayoutControlName = "LayoutGroup";
		}
	}
}
