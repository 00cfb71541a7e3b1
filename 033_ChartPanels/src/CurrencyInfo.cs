/*
 * Holds display settings for one currency: a precision that drives derived display and edit format
 * strings, plus a base flag, minimum move, optional volume and step, which are stored as given.
 * Only the constructor and the Precision setter recompute the format strings, so the formats
 * always match the last precision set.
 */
using OBVENO.DataFeedsCore;

/// <summary>
/// Represents contract currency information
/// </summary>
internal sealed class CurrencyInfo
{
    #region Fields

    private int precision;
    private readonly string currency;
    private bool isBase;
    private string displayFormat;
    private string editFormat;

    private decimal minMove;

    private decimal? volume;

    private decimal step;

    #endregion

    #region Constructor

    public CurrencyInfo(string currency)
    {
        this.currency = currency;
        // precision still has its default value of 0 here, so the initial formats are the ones
        // produced for zero decimals.
        SetDisplayFormat(precision.ToDisplayFormat());
        EditFormat = precision.ToEditFormat();
    }

    #endregion

    #region Properties

    public string Currency => currency;

    public bool IsBase
    {
        get => isBase;
        set => isBase = value;
    }

    public int Precision
    {
        get => precision;
        set
        {
            // Returning early on an unchanged value avoids rebuilding both format strings.
            if (precision == value)
            {
                return;
            }

            precision = value;
            SetDisplayFormat(value.ToDisplayFormat());
            EditFormat = value.ToEditFormat();
        }
    }

    public string GetDisplayFormat()
    {
        return displayFormat;
    }

    private void SetDisplayFormat(string value)
    {
        displayFormat = value;
    }

    public string EditFormat
    {
        get => editFormat;
        private set => editFormat = value;
    }

    public decimal GetMinMove()
    {
        return minMove;
    }

    public void SetMinMove(decimal value)
    {
        minMove = value;
    }

    public decimal? Volume
    {
        get => volume;
        set => volume = value;
    }

    public decimal Step
    {
        get => step;
        set => step = value;
    }

    #endregion

    #region Public and private methods

    public override string ToString()
    {
        // Returns the currency code exactly as it was passed to the constructor.
        return Currency;
    }

    #endregion
}
