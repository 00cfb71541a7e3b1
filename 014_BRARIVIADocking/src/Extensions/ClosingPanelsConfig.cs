/*
 * Carries the texts and panel list for a closing-panels prompt as plain get/set properties over
 * private fields. The constructor seeds the caption, message and button labels from localized
 * resources. The caller must set everything else.
 */
using System.Collections.Generic;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;

namespace BRARIVIA.Docking.Extensions;

public class ClosingPanelsConfig
{
    private string _title;
    private bool _allowTitle;
    private string _windowTitle;
    private string _message;
    private IEnumerable<ClosingPanelInfo> _panels;
    private string _yesTitle;
    private string _noTitle;

    /// <summary>
    /// Strings are read once at construction, so a later culture change does not update this
    /// instance. AllowTitle starts false, and WindowTitle and Panels start null until the caller
    /// assigns them.
    /// </summary>
    public ClosingPanelsConfig()
    {
        Title = Strings.ClosingWorksapceTtile;
        Message = Strings.ClosingWorkspaceByPanelsMessage;
        YesTitle = Strings.YesButton;
        NoTitle = Strings.NoButton;
    }
    
    public string Title
    {
        get => _title;
        set => _title = value;
    }
    
    public bool AllowTitle
    {
        get => _allowTitle;
        set => _allowTitle = value;
    }

    public string WindowTitle
    {
        get => _windowTitle;
        set => _windowTitle = value;
    }

    public string Message
    {
        get => _message;
        set => _message = value;
    }
    
    /// <summary>
    /// The given sequence is kept by reference and not copied, so later changes to a mutable source
    /// collection show through here.
    /// </summary>
    public IEnumerable<ClosingPanelInfo> Panels
    {
        get => _panels;
        set => _panels = value;
    }
    
    public string YesTitle
    {
        get => _yesTitle;
        set => _yesTitle = value;
    }

    public string NoTitle
    {
        get => _noTitle;
        set => _noTitle = value;
    }
}
