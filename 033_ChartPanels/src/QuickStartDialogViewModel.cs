/*
 * Runs a two-page rating wizard in a dialog with a default size of 350 by 300. The constructor
 * adds a rating page and a result page and starts on the first. On close, it records whether the
 * wizard finished in the rate data, passes that data to each page that accepts it, and then traces
 * the rating.
 */
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;

using System.Windows;
using System.Windows.Input;

using DevExpress.Mvvm;

using System.Linq;
using Utils.ValidationAttributes;

[PublicAPI]
sealed class QuickStartDialogViewModel : WizardViewModelBase, IWithDefaultDialogSize
{
    readonly ResizeMode resizeMode;
    readonly Size defaultDialogSize = new Size( 350, 300 );
    readonly ICommand closeCommand;

    public QuickStartDialogViewModel( [NotNull] IAmplitudeService amplitudeService )
        : base( amplitudeService ) {
        PagesSource.AddRange( new WizardPageViewModel[] {
            new RateWizardPage(),
            new ResultPage()
        } );

        CurrentPage = PagesSource.FirstOrDefault();

        closeCommand = new DelegateCommand( Close, CanClose );
    }
    public ResizeMode ResizeMode {
        get {
            return resizeMode;
        }
    }

    public Size DefaultDialogSize {
        get {
            return defaultDialogSize;
        }
    }
    public ICommand CloseCommand {
        get {
            return closeCommand;
        }
    }

    bool CanClose()
        => true;

    void Close() {
        var rateData = new PlatformRateData {
            IsFinished = IsFinished,
        };

        // Pages are visited in the order they were added, so the rating page receives the data
        // before the result page when both accept it.
        foreach ( var receiver in PagesSource.OfType<IRateDataReceiver>() ) {
            receiver.ApplyRateData( rateData );
        }

        TraceExtensions.TraceRating( this, rateData );
    }
}
