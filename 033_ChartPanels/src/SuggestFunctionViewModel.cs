/*
 * Backs a dialog where the user writes a feature suggestion, with the contact prefilled from the
 * server login. The OK command is always enabled. For non-empty text it traces the suggestion and
 * shows a confirmation. For empty text it sets Cancel on the CancelEventArgs and sets an error
 * message. Editing Text clears that message, and HasError tracks whether a message is present.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using DevExpress.Mvvm;

using BRARIVIA.Core.Server;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.SystemStatistics.Models;

#nullable enable

internal sealed class SuggestFunctionViewModel : ViewModelBase, IWithDefaultDialogSize
{
	private readonly IDialogService2 dialogService;
	private readonly IProductInfo productInfo;
	private bool hasError;
	private string? contact;
	private string? errorMessage;
	private string? text;
	private readonly Size dialogSize = new(350, 300);

	public bool HasError
	{
		get => hasError;
		set => SetValue(ref hasError, value);
	}

	public string? ErrorMessage
	{
		get => errorMessage;
		// HasError is derived: a non-empty message sets it true, and null or empty sets it false.
		set => SetValue(ref errorMessage, value, () => HasError = !string.IsNullOrEmpty(value));
	}

	public string? Contact
	{
		get => contact;
		set => SetValue(ref contact, value);
	}

	public string? Text
	{
		get => text;
		// Typing after a failed OK clears the error, so HasError drops back to false.
		set => SetValue(ref text, value, () => ErrorMessage = string.Empty);
	}

	public Size DefaultDialogSize => dialogSize;

	public ICommand OkCommand { get; }

	public SuggestFunctionViewModel(IServerConnector serverConnector, IDialogService2 dialogService, IProductInfo productInfo)
	{
		ArgumentNullException.ThrowIfNull(serverConnector);
		ArgumentNullException.ThrowIfNull(dialogService);
		ArgumentNullException.ThrowIfNull(productInfo);

		this.dialogService = dialogService;
		this.productInfo = productInfo;
		Contact = serverConnector.Login;
		OkCommand = new DelegateCommand<CancelEventArgs>(HandleOk, CanHandle);
	}

	private static bool CanHandle(CancelEventArgs args) => true;

	private void HandleOk(CancelEventArgs args)
	{
		// Only null or empty text is rejected; text made only of whitespace passes and is sent.
		if (!string.IsNullOrEmpty(Text))
		{
			// Text! is safe here because the check above excludes null.
			TraceExtensions.TraceSuggestNewFunction(this, new SuggestNewFunctionData() { Contact = Contact, Text = Text! });
			dialogService.ShowConfirmation(productInfo.GetProductName(), Strings.FinishRateText, false, null);
		}
		else
		{
			args.Cancel = true;
			ErrorMessage = Strings.RequiredWriteSuggest;
		}
	}
}
