/*
 * View model for a rating step with two editable comment texts, each seeded with a localized
 * lead-in ending in a colon; ApplyRateData copies both current texts onto the rate data object it
 * is given.
 */
using BRARIVIA.SystemStatistics.Models;

internal sealed class PositiveRateComments : WizardStepBase, IRateDataReceiver
{
 private String likeComment;
 private String improvedComment;

 public void ApplyRateData (PlatformRateData data)
  {
   data.ImprovedComment = ImprovedComment;
   data.LikeComment 	   = LikeComment;
  }
 
 public PositiveRateComments ()
  {
   this.likeComment 		= $"{BRARIVIA.Localization.Strings.LikeCommentStartText}:";
   this.improvedComment 	= $"{BRARIVIA.Localization.Strings.ImprovedCommentStartText}:";
  }
 
 public String LikeComment 
		{
			get => likeComment; 
			set => SetValue(ref likeComment,value,nameof(LikeComment));
		}
		
 public String ImprovedComment 
		{
			get => improvedComment; 
			set => SetValue(ref improvedComment,value,nameof(ImprovedComment));
		}
}
