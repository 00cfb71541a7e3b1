/*
 * Checks and repairs workspace data and validates user-entered names. Check trims extra
 * layouts-list header panels, scans regular and single panels for repeated ids, and logs any it
 * finds through LogDuplicates. ValidateLayoutName and ValidateWorkspaceName return a
 * ValidationResult for emptiness, a 128-character limit and uniqueness; workspace names are also
 * checked for file-path characters. GetPanelSize walks up the parsed layout through owner names
 * via GetSizeProperity to read an AutoSize value, and PrepareLayout rewrites layout text using a
 * shared compiled regex and replacement table.
 */
namespace BRARIVIA.Docking.Extensions
{
  using global::System;
  using global::System.Collections.Generic;
  using global::System.Linq;
  using global::System.Text;
  using global::System.Text.RegularExpressions;
  using global::System.Windows;
  using global::System.Windows.Controls;
  using global::BRARIVIA.Docking.Controls;
  using global::BRARIVIA.Docking.DXSerialization;
  using global::BRARIVIA.Docking.Providers;
  using global::BRARIVIA.Docking.Settings;
  using global::BRARIVIA.Docking.ViewModels.Layouts;
  using global::BRARIVIA.Docking.ViewModels.Workspaces;
  using global::BRARIVIA.Localization;
  using global::Utils.Common;
  using global::Utils.Common.Logging;

	/// <summary>
	/// Workspace extensions.
	/// </summary>
	public static partial class WorkspaceExtensions
	{
		/// <summary>
		/// Check workspace.
		/// </summary>
		public static DamageWorkspaceLevels Check(this WorkspaceSettings workspace)
		{
			// The "N" format gives the GUID as 32 hex digits with no hyphens, matching how
			// PanelInfoKey is compared here.
			var headerId = typeof(LayoutsListViewModel).GUID.ToString("N");
			var singleHeaders = workspace.SinglePanels.Where(x => x.PanelInfoKey == headerId).ToArray();
			// Only the first header entry is removed, so three headers still leave two, and the
			// second one is then reported as a duplicate.
			if (singleHeaders.Length > 1)
			{
				workspace.SinglePanels.Remove(singleHeaders.First());
			}
			// The lazy Concat is enumerated after the removal above, so the removed header is not
			// counted.
			var panels = workspace.Panels.Concat(workspace.SinglePanels);
			var panelIds = new List<string>();
			var duplicates = new List<PanelSettings>();
			// The first panel with an id is kept as the original and later ones are duplicates:
			// ids A, B, A put only the second A into duplicates.
			foreach (var panel in panels)
			{
				if (!panelIds.Contains(panel.Id))
				{
					panelIds.Add(panel.Id);
				}
				else
				{
					duplicates.Add(panel);
				}
			}
			if (duplicates.Count <= 0)
			{
				return DamageWorkspaceLevels.Valid;
			}
			// Duplicates are logged but do not block loading.
			WorkspaceExtensions.LogDuplicates(workspace, duplicates);
			return DamageWorkspaceLevels.DamagedButCanLoad;
		}


		private static void LogDuplicates(WorkspaceSettings workspace, IEnumerable<PanelSettings> duplicates)
		{
			var builder = new StringBuilder().AppendLine();
			foreach (var duplicate in duplicates)
			{
				var config = workspace.Resolve<PanelConfig>(duplicate.PanelInfoKey);
				builder.AppendFormat("  - '{0}' of type '{1}' and title '{2}'", duplicate.Id, config.ViewModelType,
					duplicate.Title).AppendLine();
			}
			LoggerHelper.LogError(workspace, "There are found duplicates in '{0}' workspace: {1}", workspace.Name, builder);
		}

		/// <summary>
		/// Validate layout name.
		/// </summary>
		public static ValidationResult ValidateLayoutName(
			this WorkspaceViewModel workspace, string name, string layoutId = null)
		{
			var maxNameLength = 128;

			if (name.IsNullOrWhiteSpace())
			{
				return new ValidationResult(false, Strings.NameNotEmptyError);
			}

			// Length is checked on the untrimmed name, while uniqueness below compares the trimmed
			// name, so "  Foo" clashes with an existing "Foo".
			if (name.Length > maxNameLength)
			{
				return new ValidationResult(false, Strings.NameLengthError.Put(maxNameLength));
			}

			// Excluding layoutId lets a layout keep its own name when it is renamed.
			var others = workspace.LayoutsSource
				.Where(x => x.Id != layoutId);

			if (others.Any(x => x.Name == name.Trim()))
			{
				return new ValidationResult(false, Strings.NameUniqueError);
			}

			return new ValidationResult(true, null);
		}

		/// <summary>
		/// Validate workspace name.
		/// </summary>
		public static ValidationResult ValidateWorkspaceName(
			 this string name, IEnumerable<string> workspaces, string currentName = "")
		{
			var maxNameLength = 128;
			if (name.IsNullOrWhiteSpace())
			{
				return new ValidationResult(false, Strings.NameNotEmptyError);
			}
			if (name.Length > maxNameLength)
			{
				return new ValidationResult(false, Strings.NameLengthError.Put(maxNameLength));
			}
			var regex = new Regex($@"[<>:""/\\|?*]");
			if (regex.IsMatch(name))
			{
				return new ValidationResult(false, Strings.HasInvalidCharactersForNameError.Put(
					string.Join(" ", @"\/:*?<>|")));
			}
			// The current name is removed from the list, so saving a workspace under its unchanged
			// name passes.
			if (!currentName.IsNullOrWhiteSpace())
			{
				workspaces = workspaces.Where(x => x != currentName);
			}
			// Blank entries in the list are skipped, so they never cause a uniqueness error.
			if (workspaces.Any(x => !x.IsNullOrWhiteSpace() && x.CompareInvariant(name)))
			{
				return new ValidationResult(false, Strings.NameUniqueError);
			}

			return ValidationResult.ValidResult;
		}

		/// <summary>
		/// Get panel size.
		/// </summary>
		public static Size GetPanelSize(this IXtraDocumentParser parser, XtraDocument document, string panelName, Size defaultSize)
		{
			Size? size = default;
			var property = parser.FindPropertyByObjectName(document, panelName)!;
			var value = parser.GetSizeProperity(document, property)?["AutoSize"];
			if (value is null)
			{
				return defaultSize;
			}
			// The WPF Size converter parses text such as "200,100" into width 200 and height 100;
			// any other result falls back to defaultSize.
			size = System.ComponentModel.TypeDescriptor.GetConverter(typeof(Size)).ConvertFromString(value) as Size?;
			return size ?? defaultSize;
		}

		/// <summary>
		/// Prepares the XML-file of the layout.
		/// </summary>
		public static string PrepareLayout(this string layout)
		{
			// The lookup uses the exact matched text, so a match with no entry in the table is
			// left as it is.
			return WorkspaceExtensions.Regex.Replace(layout,
				match => ReplacementConstant.TryGetValue(match.Value, out var result) ? result : match.Value);
		}

		private static readonly Regex Regex =
			new(WorkspaceExtensions.Constants.Pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		private static readonly Dictionary<string, string> ReplacementConstant = new()
		{
			{ WorkspaceExtensions.Constants.DocumentManagerReplacement, WorkspaceExtensions.Constants.TabbedGroupReplacement }
		};

		private static XtraProperty GetSizeProperity(this IXtraDocumentParser parser, XtraDocument document, XtraProperty property)
		{
			var result = property;
			// The loop stops at a blank owner name (keeping the current property), when no owner
			// property is found (returning null), or at the first owner whose property text
			// contains the layout control name.
			while (result is not null)
			{
				// The owner's name leads to the parent, walking up one level on each pass.
				var parentName = result[global::BRARIVIA.Rosetta.Repository.MAssemblyRepository.OWNER_NAME]!;
				if (parentName.IsNullOrWhiteSpace()) break;
				result = parser.FindPropertyByObjectName(document, parentName);
				if (result?[ViewInfoConstants.Property]?.IndexOf(ViewInfoConstants.LayoutControlName) > -1) break;
			}
			return result!;
		}
	}
}
