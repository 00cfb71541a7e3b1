/*
 * Holds one interview step that asks which markets the user trades, as six boolean flags plus a
 * free-text OtherValue. Each flag's setter passes SetErrorMessageAndActions to SetValue, so
 * ticking a box goes through clearing the error and re-enabling Next. ValidateAsync blocks the
 * step while all six flags are false. Otherwise it copies the answers into a fresh InterviewData
 * through Handle, hands that to _iAmplitudeService and reports success.
 */
using System.Threading.Tasks;
using BRARIVIA.Localization;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;

internal sealed class MarketInterestStep : InterviewHandlerBase
{
    private bool _useUFutures;

    private bool _cryptoCurrencies;

    private bool _moex;

    private bool _useUStocks;

    private bool _forex;

    private bool _other;

    private string _otherValue;

    private readonly IAmplitudeService _iAmplitudeService;

    public MarketInterestStep(IAmplitudeService iAmplitudeService)
    {
        _iAmplitudeService = iAmplitudeService;
        ShowBack = false;
        ShowFinish = false;
        HasTitle = true;
        ShowCancel = false;
    }

    public bool USEUFutures
    {
        get => _useUFutures;
        set => SetValue(ref _useUFutures, value, SetErrorMessageAndActions, nameof(USEUFutures));
    }

    public bool CryptoCurrencies
    {
        get => _cryptoCurrencies;
        set => SetValue(ref _cryptoCurrencies, value, SetErrorMessageAndActions, nameof(CryptoCurrencies));
    }

    public bool MOEX
    {
        get => _moex;
        set => SetValue(ref _moex, value, SetErrorMessageAndActions, nameof(MOEX));
    }

    public bool USEUStocks
    {
        get => _useUStocks;
        set => SetValue(ref _useUStocks, value, SetErrorMessageAndActions, nameof(USEUStocks));
    }

    public bool Forex
    {
        get => _forex;
        set => SetValue(ref _forex, value, SetErrorMessageAndActions, nameof(Forex));
    }

    public bool Other
    {
        get => _other;
        set => SetValue(ref _other, value, SetErrorMessageAndActions, nameof(Other));
    }

    public string OtherValue
    {
        get => _otherValue;
        // OtherValue passes no callback to SetValue, so typing text alone neither clears the error
        // nor re-enables Next.
        set => SetValue(ref _otherValue, value, nameof(OtherValue));
    }

    public override Task<bool> ValidateAsync(object parameter)
    {
        // OtherValue is not checked here, so text entered while Other is unticked still fails
        // validation.
        if (CryptoCurrencies == false && Forex == false && Other == false && MOEX == false && USEUFutures == false && USEUStocks == false)
        {
            ErrorMessage = Strings.SelectOneOptionToContinue;
            AllowNext = false;

            return Task.FromResult(false);
        }

        // This local InterviewData is filled by Handle alone and is used only for the send below.
        var data = new InterviewData();
        Handle(data);

        _iAmplitudeService.SentDataMarket(data);
        // Both outcomes are returned as already completed tasks; nothing in this method awaits.
        return Task.FromResult(true);
    }

    public override void Handle(InterviewData data)
    {
        data.InterestMarketCryptoCurrencies = CryptoCurrencies;
        data.InterestMarketForex = Forex;
        data.InterestMarketOther = Other;
        data.InterestMarketOtherValue = OtherValue;
        data.InterestMarketMOEX = MOEX;
        data.InterestMarketUSEUFutures = USEUFutures;
        data.InterestMarketUSEUStocks = USEUStocks;
    }

    private void SetErrorMessageAndActions()
    {
        // Clears the message left by a failed ValidateAsync and allows moving to the next step
        // again.
        ErrorMessage = string.Empty;
        AllowNext = true;
    }
}
