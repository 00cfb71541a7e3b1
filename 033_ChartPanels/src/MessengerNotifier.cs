/*
 * Turns a confirmation request into a DialogMessage with the title, message, cancel flag and
 * optional callback, and sends it through the messenger given at construction, which must not be
 * null.
 */
using System;

using DevExpress.Mvvm;

using Utils.ValidationAttributes;

[PublicAPI]
sealed class MessengerNotifier : IDialogService2 {
    readonly IMessenger messenger;

    public MessengerNotifier( [NotNull] IMessenger messenger ) {
        if ( messenger == null ) {
            throw new ArgumentNullException( EmbeddedStringLoader.Lookup( 1805355272 ) );
        }

        this.messenger = messenger;
    }

    public void ShowConfirmation( [NotNull] string title, [NotNull] string message, bool showCancel, [CanBeNull] Action callback = null ) {
        messenger.Send(new DialogMessage(title, message, showCancel, callback));
    }
}
