/*
 * Holds the options of the dialog shown when a workspace is closed or another is loaded. Callers
 * fill it through the interface's chained setters; each setter stores one value and returns the
 * same instance, so calls can be strung together. The dialog then reads the values back through
 * the public Get methods. Nothing is checked or derived on the way, except whether panels are
 * listed, so an option never set reads as null or false.
 */
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using System.Collections.Generic;
using System.Linq;

namespace BRARIVIA.Docking.ViewModels.Workspaces
{
    /// <summary>
    /// Fluent settings of the closing-workspace dialog; setters are explicit interface members and the getters
    /// return the stored values.
    /// </summary>
    internal sealed class ClosingWorkspaceConfig : IClosingWorkspaceConfig
    {
        /// <summary>
        /// The sequence is kept by reference. GetAllowPanels enumerates it on every call, so a lazy
        /// sequence is re-run each time and can give a different answer.
        /// </summary>
        private IEnumerable<ClosingPanelInfo> _panels;
        private bool _allowMergeWorkspace;
        private bool _allowCurrentWorkspaceName;
        /// <summary>
        /// This flag is written by SetAllowRewrite and read by GetAllowRewriteWorkspace; the names
        /// on the two sides do not match.
        /// </summary>
        private bool _allowRewrite;
        /// <summary>
        /// This flag is written by SetShowLongLoadingWarning and read by GetShowLongLoadingMessage.
        /// </summary>
        private bool _showLongLoadingWarning;
        private string _title;
        /// <summary>
        /// Only AllowTitle writes this flag, and only ever to true, so once set it stays set.
        /// </summary>
        private bool _allowTitle;
        /// <summary>
        /// GetDialogTitle returns this value; _title is a separate text with its own setter.
        /// </summary>
        private string _windowTitle;
        private string _message;
        private string _currentWorkspaceName;
        /// <summary>
        /// This is the name the rewrite prompt is about. OldName fills it and
        /// GetRewriteWorkspaceName returns it.
        /// </summary>
        private string _oldName;
        private string _rewriteMessage;
        private bool _needRenameWorkspace;
        private bool _needMergeWorkspace;
        private bool _needSaveCurrentWorkspace;
        private bool _needRewriteWorkspace;
        /// <summary>
        /// Only YesNo writes this flag, and only to true.
        /// </summary>
        private bool _yesNo;
        private bool _allowNewWorkspaceName;
        private string _newWorkspaceName;
        private string _newWorkspaceLabel;
        private bool _allowNeedSaveCurrentWorkspace;
        /// <summary>
        /// The workspace being opened, held by reference.
        /// </summary>
        private WorkspaceSettings _openingWorkspace;
        private bool _allowLoadWorkspace;
        private string _loadWorkspaceMessage;

        /// <summary>
        /// Returns the stored sequence as is, or null when ClosingPanels was never called.
        /// </summary>
        public IEnumerable<ClosingPanelInfo> GetPanels() => _panels;

        /// <summary>
        /// The panel list is shown only when there are panels to list.
        /// </summary>
        public bool GetAllowPanels() => _panels?.Any() == true;

        public bool GetAllowMergeWorkspace() => _allowMergeWorkspace;
        public bool GetAllowCurrentWorkspaceName() => _allowCurrentWorkspaceName;
        public bool GetAllowRewriteWorkspace() => _allowRewrite;
        public bool GetShowLongLoadingMessage() => _showLongLoadingWarning;
        public string GetTitle() => _title;
        public bool GetAllowTitle() => _allowTitle;
        public string GetDialogTitle() => _windowTitle;
        public string GetMessage() => _message;
        public string GetCurrentWorkspaceName() => _currentWorkspaceName;
        public string GetRewriteWorkspaceName() => _oldName;
        public string GetRewriteWorkspaceMessage() => _rewriteMessage;
        public bool GetNeedRenameWorkspace() => _needRenameWorkspace;
        public bool GetNeedMergeWorkspace() => _needMergeWorkspace;
        public bool GetNeedSaveCurrentWorkspace() => _needSaveCurrentWorkspace;
        public bool GetNeedRewriteWorkspace() => _needRewriteWorkspace;
        /// <summary>
        /// Returns true only after YesNo has been called on this instance.
        /// </summary>
        public bool GetUseYesNoButtons() => _yesNo;
        public bool GetAllowNewWorkspaceName() => _allowNewWorkspaceName;
        public string GetNewWorkspaceName() => _newWorkspaceName;
        public string GetNewWorkspaceNameLabel() => _newWorkspaceLabel;
        public bool GetAllowNeedSaveCurrentWorkspace() => _allowNeedSaveCurrentWorkspace;
        public WorkspaceSettings GetOpeningWorkspace() => _openingWorkspace;
        public bool GetAllowLoadWorkspace() => _allowLoadWorkspace;
        public string GetLoadWorkspaceMessage() => _loadWorkspaceMessage;

        /// <summary>
        /// The setters are explicit interface members, so they can be reached only through an
        /// IClosingWorkspaceConfig reference. Each returns this, so a chain such as
        /// Title(t).AllowTitle().Message(m) writes three fields of one object.
        /// </summary>
        IClosingWorkspaceConfig IClosingWorkspaceConfig.ClosingPanels(IEnumerable<ClosingPanelInfo> panels) { _panels = panels; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetAllowMergeWorkspace(bool value) { _allowMergeWorkspace = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetAllowCurrentWorkspaceName(bool value) { _allowCurrentWorkspaceName = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetAllowRewrite(bool value) { _allowRewrite = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetShowLongLoadingWarning(bool value) { _showLongLoadingWarning = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.Title(string title) { _title = title; return this; }
        /// <summary>
        /// AllowTitle and YesNo take no argument and can only switch their flag on. The bool
        /// setters can also switch theirs off.
        /// </summary>
        IClosingWorkspaceConfig IClosingWorkspaceConfig.AllowTitle() { _allowTitle = true; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.WindowTitle(string title) { _windowTitle = title; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.Message(string message) { _message = message; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.CurrentWorkspaceName(string name) { _currentWorkspaceName = name; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.OldName(string name) { _oldName = name; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.RewriteMessage(string message) { _rewriteMessage = message; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetNeedRenameWorkspace(bool value) { _needRenameWorkspace = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetNeedMergeWorkspace(bool value) { _needMergeWorkspace = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetNeedSaveCurrentWorkspace(bool value) { _needSaveCurrentWorkspace = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetNeedRewriteWorkspace(bool value) { _needRewriteWorkspace = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.YesNo() { _yesNo = true; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetAllowNewWorkspaceName(bool value) { _allowNewWorkspaceName = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetNewWorkspaceName(string value) { _newWorkspaceName = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetNewWorkspaceLabel(string value) { _newWorkspaceLabel = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetAllowNeedSaveCurrentWorkspace(bool value) { _allowNeedSaveCurrentWorkspace = value; return this; }
        /// <summary>
        /// A later call replaces the stored workspace, just as every setter here overwrites its
        /// field.
        /// </summary>
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetOpeningWorkspace(WorkspaceSettings workspace) { _openingWorkspace = workspace; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetAllowLoadWorkspace(bool value) { _allowLoadWorkspace = value; return this; }
        IClosingWorkspaceConfig IClosingWorkspaceConfig.SetLoadWorkspaceMessage(string text) { _loadWorkspaceMessage = text; return this; }
    }
}
