/*
 * A titled view model that adds a command, a close-on-click flag and a tooltip produced by a
 * delegate, recomputed when the title is refreshed.
 */
using System;
using System.Windows.Input;

using ChartPanels;


internal sealed class TemplateModelB : TitledViewModel
{
    #region Fields

    private string _toolTip;
    private Func<string> _toolTipGetter;

    #endregion

    #region Properties

    public ICommand Command { get; }

    public bool CloseOnClick { get; set; }

    public string ToolTip
    {
        get => _toolTip;
        set => SetValue(ref _toolTip, value);
    }

    public Func<string> ToolTipGetter
    {
        get => _toolTipGetter;
        // Passes RefreshToolTip to SetValue, so the tooltip can be recomputed from the new getter.
        set => SetValue(ref _toolTipGetter, value, RefreshToolTip);
    }

    #endregion

    #region Public methods

    public override void RefreshTitle()
    {
        base.RefreshTitle();
        // A null getter clears ToolTip to null instead of keeping the old text.
        ToolTip = ToolTipGetter?.Invoke();
    }

    #endregion

    #region Private methods

    private void RefreshToolTip()
    {
        ToolTip = ToolTipGetter?.Invoke();
    }

    #endregion

    #region Constructor

    /// <summary>
    /// The command is stored as given, without a null check.
    /// </summary>
    public TemplateModelB(string description, Func<string> captionGetter, ICommand command) : base(description, captionGetter)
    {
        Command = command;
    }

    #endregion
}
