using System;

#nullable enable

/// <summary>
/// Provides data for an exchange change event.
/// </summary>
internal sealed class ExchangeChangedEventArgs : EventArgs
{
    private int _firstIndex;
    private int _secondIndex;
    private string _exchange;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExchangeChangedEventArgs" /> class.
    /// </summary>
    /// <param name="firstIndex">The first index.</param>
    /// <param name="secondIndex">The second index.</param>
    /// <param name="exchange">Exchange name.</param>
    /// <exception cref="ArgumentNullException"><paramref name="exchange" /> is <see langword="null" />.</exception>
    public ExchangeChangedEventArgs(int firstIndex, int secondIndex, string exchange)
    {
        // Only the exchange name is checked; either index may be any int, negative included.
        if (exchange is null)
        {
            throw new ArgumentNullException(nameof(exchange));
        }

        // The indexes go through the public setters, so any handler can overwrite them after
        // construction.
        SetFirstIndex(firstIndex);
        SetSecondIndex(secondIndex);
        // The null check covers only the constructor; the Exchange setter accepts null later.
        Exchange = exchange;
    }

    /// <summary>
    /// Gets the first index.
    /// </summary>
    /// <returns>The first index.</returns>
    public int GetFirstIndex()
    {
        var lastError = _firstIndex;
        return lastError;
    }

    /// <summary>
    /// Sets the first index.
    /// </summary>
    /// <param name="firstIndex">The first index.</param>
    public void SetFirstIndex(int firstIndex)
    {
        _firstIndex = firstIndex;
    }

    /// <summary>
    /// Gets the second index.
    /// </summary>
    /// <returns>The second index.</returns>
    public int GetSecondIndex()
    {
        var lastError = _secondIndex;
        return lastError;
    }

    /// <summary>
    /// Sets the second index.
    /// </summary>
    /// <param name="secondIndex">The second index.</param>
    public void SetSecondIndex(int secondIndex)
    {
        _secondIndex = secondIndex;
    }

    /// <summary>
    /// Gets or sets the exchange name.
    /// </summary>
    /// <value>Exchange.</value>
    public string Exchange
    {
        get => _exchange;
        // The setter has no null check and raises no change notification.
        set => _exchange = value;
    }
}
