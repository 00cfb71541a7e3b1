/*
 * Stores workspace settings by name: get, save, delete, list and check existence. It imports and
 * exports them as strings, merges two settings, fixes names, and keeps and restores backups. It
 * also checks a workspace, reporting WorkspaceProblems flags.
 */
using BRARIVIA.Docking.Settings;
using System.Collections.Generic;

namespace BRARIVIA.Docking.Providers
{
	public interface IWorkspaceProvider
	{
		WorkspaceSettings Get(string name);
		void Save(WorkspaceSettings model);
		void Delete(string name);
		IEnumerable<WorkspaceSettings> GetList();
		IEnumerable<string> GetNames();
		bool Exists(string name);
		WorkspaceSettings CreateNewWorkspace();
		string Export(WorkspaceSettings model);
		WorkspaceSettings Import(string data);
		void FixNames();
		WorkspaceSettings Merge(WorkspaceSettings primary, WorkspaceSettings secondary);
		WorkspaceSettings GetBackup(string name);
		bool TryCreateBackup(string name);
		bool TryRestore(string name);
		bool ExistsBackup(string name);
		WorkspaceProblems CheckWorkspace(WorkspaceSettings workspace);
	}
}
