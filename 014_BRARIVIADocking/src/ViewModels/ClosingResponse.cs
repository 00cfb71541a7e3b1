/*
 * A plain settable holder that pairs a Cancel flag with a message string.
 */
namespace BRARIVIA.Docking.ViewModels
{
  public class ClosingResponse
  {
    public bool Cancel { get; set; }
    
    public string Message { get; set; }
  }
}
