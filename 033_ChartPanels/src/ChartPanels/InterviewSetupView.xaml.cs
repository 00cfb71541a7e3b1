using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    /// The workspace set-up interview (SetupInterviewViewModel): its current page and Close.
    /// </summary>
    internal sealed partial class InterviewSetupView : UserControl
    {
        public InterviewSetupView()
        {
            InitializeComponent();
        }
    }
}
