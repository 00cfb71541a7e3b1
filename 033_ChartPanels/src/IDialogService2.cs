using System;

/// <summary>
/// Tells the user something (a title, a message, whether Cancel is offered) and runs the callback
/// on the answer; MessengerNotifier hands it to the messenger as a DialogMessage.
/// </summary>
internal interface IDialogService2
{
	void ShowConfirmation(string title, string message, bool showCancel, Action callback = null);
}
