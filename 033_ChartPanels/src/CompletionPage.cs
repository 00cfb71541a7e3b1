/*
 * Sets up the last wizard page so that only Finish is shown and enabled, with a localized title
 * and header. Validation always reports false, and handling the interview data does nothing.
 */
using System.Threading.Tasks;

using BRARIVIA.Localization;
using BRARIVIA.SystemStatistics.Models;

/// <summary>
/// Last wizard screen.
/// </summary>
internal sealed class CompletionPage : InterviewHandlerBase
{
    /// <summary>
    /// Creates an instance.
    /// </summary>
    public CompletionPage()
    {
        this.Title = Strings.Great;
        this.Header = Strings.WhatNext;
        this.AllowFinish = true;
        this.ShowNext = false;
        this.ShowCancel = false;
        this.ShowFinish = true;
        this.HasTitle = true;
    }

    /// <inheritdoc/>
    public override Task<bool> ValidateAsync(object selection) => Task.FromResult(false);

    /// <inheritdoc/>
    public override void Handle(InterviewData wizardData)
    {
    }
}
