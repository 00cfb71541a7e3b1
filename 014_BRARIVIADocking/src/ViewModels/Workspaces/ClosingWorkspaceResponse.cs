/*
 * Carries the outcome of a workspace-closing prompt. It records whether the prompt was confirmed
 * and whether to save, rename, merge, rewrite or load a workspace, along with the names involved.
 * It has no logic of its own. Every flag starts false and every name starts null until a caller
 * sets it.
 */
namespace BRARIVIA.Docking.ViewModels.Workspaces
{
    public class ClosingWorkspaceResponse
    {
        /// <summary>
        /// Because this defaults to false, a response that is created but never filled in reads as
        /// not confirmed.
        /// </summary>
        bool isOk;
        string rewriteWorkspaceName;
        bool needRenameWorkspace;
        bool needMergeWorkspace;
        string currentWorkspaceName;
        bool needSaveCurrentWorkspace;
        bool needRewriteWorkspace;
        bool allowCurrentWorkspaceName;
        string newWorkpaceName;
        bool loadWorkspace;

        public bool IsOk
        {
            get => isOk;
            set => isOk = value;
        }
        /// <summary>
        /// Nothing here links this name, CurrentWorkspaceName or NewWorkpaceName to the Need*
        /// flags. Each caller decides which name goes with which flag.
        /// </summary>
        public string RewriteWorkspaceName
        {
            get => rewriteWorkspaceName;
            set => rewriteWorkspaceName = value;
        }
        public bool NeedRenameWorkspace
        {
            get => needRenameWorkspace;
            set => needRenameWorkspace = value;
        }
        public bool NeedMergeWorkspace
        {
            get => needMergeWorkspace;
            set => needMergeWorkspace = value;
        }
        public string CurrentWorkspaceName
        {
            get => currentWorkspaceName;
            set => currentWorkspaceName = value;
        }
        public bool NeedSaveCurrentWorkspace
        {
            get => needSaveCurrentWorkspace;
            set => needSaveCurrentWorkspace = value;
        }
        public bool NeedRewriteWorkspace
        {
            get => needRewriteWorkspace;
            set => needRewriteWorkspace = value;
        }
        public bool AllowCurrentWorkspaceName
        {
            get => allowCurrentWorkspaceName;
            set => allowCurrentWorkspaceName = value;
        }
        public string NewWorkpaceName
        {
            get => newWorkpaceName;
            set => newWorkpaceName = value;
        }
        public bool LoadWorkspace
        {
            get => loadWorkspace;
            set => loadWorkspace = value;
        }
    }
}
