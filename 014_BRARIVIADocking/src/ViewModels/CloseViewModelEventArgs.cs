/*
 * Close event arguments that carry a reason fixed at construction, plus the Cancel flag inherited
 * from CancelEventArgs.
 */
using System.ComponentModel;

namespace BRARIVIA.Docking.ViewModels
{
  public class CloseViewModelEventArgs : CancelEventArgs
  {
    private readonly CloseReason reason;

    public CloseViewModelEventArgs(CloseReason reason)
    {
      this.reason = reason;
    }

    public CloseReason Reason => reason;
  }
}
