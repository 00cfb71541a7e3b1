/*
 * Fluent settings for the closing-workspace dialog. They cover the panels being closed and which
 * options are allowed or needed: merge, rename, rewrite, saving the current workspace, loading,
 * and a new name. They also set the title, message and rewrite texts, the names, and the workspace
 * being opened. Each setter returns the interface, so calls chain.
 */
using DevExpress.Mvvm;
using BRARIVIA.Core;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using System.Windows;
using JetBrains.Annotations;

namespace BRARIVIA.Docking.ViewModels.Workspaces
{
	public interface IClosingWorkspaceConfig
	{
		/// <summary>
		/// panels must not be null, per the NotNull annotation, and the same holds for each string
		/// marked NotNull below.
		/// </summary>
		IClosingWorkspaceConfig ClosingPanels([NotNull] System.Collections.Generic.IEnumerable<ClosingPanelInfo> panels);
		IClosingWorkspaceConfig SetAllowMergeWorkspace(bool value);
		IClosingWorkspaceConfig SetAllowCurrentWorkspaceName(bool value);
		IClosingWorkspaceConfig SetAllowRewrite(bool value);
		IClosingWorkspaceConfig SetShowLongLoadingWarning(bool value);

		IClosingWorkspaceConfig Title([NotNull] string title);
		IClosingWorkspaceConfig AllowTitle();

		IClosingWorkspaceConfig WindowTitle([NotNull] string title);
		IClosingWorkspaceConfig Message([NotNull] string message);
		IClosingWorkspaceConfig CurrentWorkspaceName(string name);
		IClosingWorkspaceConfig OldName(string name);
		IClosingWorkspaceConfig RewriteMessage([NotNull] string message);

		IClosingWorkspaceConfig SetNeedRenameWorkspace(bool value);
		IClosingWorkspaceConfig SetNeedMergeWorkspace(bool value);
		IClosingWorkspaceConfig SetNeedSaveCurrentWorkspace(bool value);
		IClosingWorkspaceConfig SetNeedRewriteWorkspace(bool value);

		/// <summary>
		/// YesNo and AllowTitle take no arguments, unlike the bool setters.
		/// </summary>
		IClosingWorkspaceConfig YesNo();

		IClosingWorkspaceConfig SetAllowNewWorkspaceName(bool value);
		IClosingWorkspaceConfig SetNewWorkspaceName(string value);

		IClosingWorkspaceConfig SetNewWorkspaceLabel(string value);

		IClosingWorkspaceConfig SetAllowNeedSaveCurrentWorkspace(bool value);

		IClosingWorkspaceConfig SetOpeningWorkspace([NotNull] WorkspaceSettings workspace);

        IClosingWorkspaceConfig SetAllowLoadWorkspace(bool value);

        IClosingWorkspaceConfig SetLoadWorkspaceMessage(string text);
    }
}
