/*
 * A wizard page with no navigation buttons that records a rating when it is validated. It then
 * chooses the next page from that rating and copies the rating into the collected data.
 */
using System.Threading.Tasks;
using BRARIVIA.SystemStatistics.Models;

internal sealed class RateWizardPage
    : WizardPageViewModel,
        IPageRecycler,
        IRateDataReceiver
{
    #region Fields

    private int? rate;
    private WizardPageViewModel generatedPage;

    #endregion

    #region Constructor

    public RateWizardPage()
    {
        ShowCancel = false;
        ShowNext = false;
        ShowBack = false;
    }

    #endregion

    #region Properties

    public int? Rate
    {
        get => rate;
        private set => rate = value;
    }

    #endregion

    #region Methods

    public override Task<bool> ValidateAsync(object inputData)
    {
        // inputData must be a boxed int. Validation always succeeds.
        Rate = (int)inputData;
        return Task.FromResult(true);
    }

    #endregion

    #region Interface implementations

    public WizardPageViewModel OldGeneratedPage
    {
        get => generatedPage;
        set => generatedPage = value;
    }

    public bool TryGetOldPage(out WizardPageViewModel page)
    {
        // Rate 1 gives CommentTemplates, 2 gives PositiveRateComments, and any other value,
        // including null, gives NegativeRateComments. A new page is built on every call.
        if (Rate == 1)
        {
            page = new CommentTemplates();
        }
        else if (Rate == 2)
        {
            page = new PositiveRateComments();
        }
        else
        {
            page = new NegativeRateComments();
        }
        return true;
    }

    public void ApplyRateData(PlatformRateData collectedData)
    {
        // Copies the stored rating, which is null if the page was never validated.
        collectedData.Rate = Rate;
    }

    #endregion
}
