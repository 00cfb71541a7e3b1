/*
 * Asks the user whether to continue when the data feed reports a problem with a portfolio's
 * account. A null, empty or whitespace message counts as no problem, and the method returns true
 * without showing a dialog.
 */
using System;
using System.Windows;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Logging;

internal static class DialogExtensions
{
    public static bool ShowRithmicErrorDialog(this IDialogService dialogService, object owner, IDataFeedHost service, Portfolio portfolio)
    {
        var subscriptionError = service.GetPortfolioAccount(portfolio);
        if (string.IsNullOrWhiteSpace(subscriptionError))
            return true;

        var message = Strings.RithmicErrorQuestion.Put(subscriptionError);
        // If the dialog closes without a result, the answer is treated as No.
        var dialogResult = dialogService.ShowMessageBox(owner, config => config.Message(message)
            .Caption(Strings.Areyousure)
            .Icon(MessageBoxImage.Warning)
            .Buttons(MessageBoxButton.YesNo))
            .GetMessageBoxResult(MessageBoxResult.No);

        // The message and the user's answer are logged whatever the choice was.
        LoggerHelper.LogWarn(owner, "IsValidSecuritySubscription ", Environment.NewLine, message, dialogResult);

        return dialogResult == MessageBoxResult.Yes;
    }
}
