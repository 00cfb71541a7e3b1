/*
 * Defines a platform-category menu action that opens a demo request dialog in place of its current
 * window, and a wizard step holding two editable feedback comment texts that it copies into rate
 * data on request.
 */
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using OBVENO.Strategies;
using BRARIVIA.Localization;
using System;
using Newtonsoft.Json;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.Extensions;

internal sealed class CqgDemoMenuItem : ActionItemViewModel
{
    public CqgDemoMenuItem()
    {
        Name = Strings.CQGNewDemo;
        Category = StrategyCategory.PLATFORM.ToLocalizedString();
    }
    
    public override void Run()
    {
        var windowService = GetService<ICurrentWindowService>();
        // The window is only hidden here; the close at the end runs after ShowDialog returns.
        windowService.Hide();

        var viewModel = this.Resolve<DemoRequestViewModel>();
        // Links this item as the dialog view model's parent before the dialog is shown.
        viewModel.SetParentViewModel(this);

        GetService<IDialogService>("ExternalDialogService")
            .ShowDialog(
                dialogCommands: null, 
                title: Strings.CQGNewDemoTitle,
                viewModel: viewModel);

        windowService.Close();
    }
}

internal sealed class CommentTemplates : WizardStepBase, IRateDataReceiver
{
    private string likeComment;
    private string improvedComment;

    public CommentTemplates()
    {
        // Each default is a start text, a blank line and the shared thanks text; the setters
        // replace it and raise change notification through SetValue.
        improvedComment = Strings.ImprovedCommentStartText + Environment.NewLine + Environment.NewLine + Strings.ThanksForFeedback;
        likeComment = Strings.LikeCommentStartText1 + Environment.NewLine + Environment.NewLine + Strings.ThanksForFeedback;
    }

    public string ImprovedComment
    {
        get { return improvedComment; }
        set { SetValue(ref improvedComment, value); }
    }

    public string LikeComment
    {
        get { return likeComment; }
        set { SetValue(ref likeComment, value); }
    }
    
    public void ApplyRateData(BRARIVIA.SystemStatistics.Models.PlatformRateData data)
    {
        // Copies whatever the properties hold at call time, edited or default, onto the given
        // data.
        data.ImprovedComment = ImprovedComment;
        data.LikeComment = LikeComment;
    }
}
