/*
 * Processes a set of collected interview data.
 */
using BRARIVIA.SystemStatistics.Models;

internal interface IInterviewHandler
{
	void Handle(InterviewData data);
}
