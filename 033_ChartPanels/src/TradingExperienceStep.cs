/*
 * A survey step that asks how long the user has traded, using four flags for experience ranges.
 * Changing any flag calls ChangedMethodInvoking, which enables Next and clears the error.
 * ValidateAsync passes when at least one flag is true. It copies the flags into a new
 * InterviewData through Handle and sends it through the Amplitude service. Otherwise it sets an
 * error message and disables Next.
 */
using System;
using System.Threading.Tasks;
using BRARIVIA.Localization;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;

internal sealed class TradingExperienceStep :
    InterviewHandlerBase
{
    private readonly IAmplitudeService _amplitudeService;

    private bool _lessSixMonth;
    private bool _upToYear;
    private bool _upToTwoYear;
    private bool _moreThreeYear;

    public TradingExperienceStep(IAmplitudeService amplitudeService)
    {
        if (amplitudeService is null)
        {
            throw new ArgumentNullException(nameof(amplitudeService));
        }

        _amplitudeService = amplitudeService;
        // This step turns Cancel off.
        ShowCancel = false;
    }

    public bool LessSixMonth
    {
        get => _lessSixMonth;
        set => SetValue(ref _lessSixMonth, value, ChangedMethodInvoking);
    }

    public bool UpToYear
    {
        get => _upToYear;
        set => SetValue(ref _upToYear, value, ChangedMethodInvoking);
    }

    public bool UpToTwoYear
    {
        get => _upToTwoYear;
        set => SetValue(ref _upToTwoYear, value, ChangedMethodInvoking);
    }

    public bool MoreThreeYear
    {
        get => _moreThreeYear;
        set => SetValue(ref _moreThreeYear, value, ChangedMethodInvoking);
    }

    public override Task<bool> ValidateAsync(object parameter)
    {
        // The flags do not exclude each other, so two or more can be true at once and all are
        // reported.
        if (LessSixMonth || UpToYear || UpToTwoYear || MoreThreeYear)
        {
            var interviewData = new InterviewData();
            Handle(interviewData);
            _amplitudeService.SentDataManyYears(interviewData);
            // The check runs synchronously, and Task.FromResult wraps the outcome.
            return Task.FromResult(true);
        }

        ErrorMessage = Strings.SelectOneOptionToContinue;
        AllowNext = false;
        return Task.FromResult(false);
    }

    public override void Handle(InterviewData interviewData)
    {
        // All four flags are written, false ones included, so earlier values in interviewData are
        // overwritten.
        interviewData.YearsInTradingLessSixMonth = LessSixMonth;
        interviewData.YearsInTradingUpToYear = UpToYear;
        interviewData.YearsInTradingUpToTwoYear = UpToTwoYear;
        interviewData.YearsInTradingMoreThreeYear = MoreThreeYear;
    }

    private void ChangedMethodInvoking()
    {
        // Any change, even clearing a flag, re-enables Next. The next ValidateAsync call checks
        // the flags again.
        AllowNext = true;
        ErrorMessage = string.Empty;
    }
}
