/*
 * Holds a validation outcome: whether there is a message, whether it blocks, its text, and how it
 * is shown.
 */
using System;

internal sealed partial class ValidationMessage
{
    private readonly bool _isPaid;
    private readonly bool _isPermitted;
    private readonly string _message;
    private Severity _permissionType;

    /// <summary>
    /// Empty result: HasMessage and IsBlocking are false, Message is empty, and severity is
    /// TypePopup, the enum's zero value.
    /// </summary>
    public ValidationMessage()
    {
        _isPaid = false;
        _message = string.Empty;
    }

    public ValidationMessage(string message, bool isPermitted, Severity permissionType = Severity.TypePopup)
    {
        if (message is null)
            throw new ArgumentNullException(nameof(message));

        // Every message passed here counts as present; only null is rejected.
        _isPaid = true;
        _isPermitted = isPermitted;
        _message = message;
        SetSeverity(permissionType);
    }

    public bool HasMessage()
    {
        return _isPaid;
    }

    public bool IsBlocking()
    {
        return _isPermitted;
    }

    public string Message => _message;

    public Severity GetSeverity()
    {
        return _permissionType;
    }

    /// <summary>
    /// Severity alone stays writable after construction; the other fields are readonly.
    /// </summary>
    public void SetSeverity(Severity permissionType)
    {
        _permissionType = permissionType;
    }

    /// <summary>
    /// How an alert is shown: as a popup, or which part of a tape row it highlights.
    /// </summary>
    public enum Severity
    {
        TypePopup,
        Bid1,
        BidBestBid2,
        AskBestAsk4,
        Bid_AskBestBid_Ask_9,
        FullRow,
        Volume,
        SizesLeft,
        SizesRight,
        Sizes
    }
}
