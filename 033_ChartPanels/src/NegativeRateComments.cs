/*
 * Counterpart step for a negative rating: it holds the not-like and improvement comment texts,
 * each seeded with a localized lead-in ending in a colon, and ApplyRateData writes both onto the
 * rate data object passed in.
 */
using BRARIVIA.SystemStatistics.Models;

internal sealed class NegativeRateComments : WizardStepBase, IRateDataReceiver
{
 private String notLikeComment;
 private String improvedComment;

 public void ApplyRateData(PlatformRateData data)
  {
   data.NotLikeComment 		= NotLikeComment;
   data.ImprovedComment 	= ImprovedComment;
  }
 
 public NegativeRateComments()
  {
   this.notLikeComment 		= $"{BRARIVIA.Localization.Strings.NotLikeCommentStartText}:";
   this.improvedComment 	= $"{BRARIVIA.Localization.Strings.ImprovedCommentStartText}:";
  }
 
 public String NotLikeComment 
		{
			get => notLikeComment; 
			set => SetValue(ref notLikeComment,value,nameof(NotLikeComment));
		}
		
 public String ImprovedComment 
		{
			get => improvedComment; 
			set => SetValue(ref improvedComment,value,nameof(ImprovedComment));
		}
}
