/*
 * Pairs a name with a URL in a positional record that has value equality.
 */
namespace BRARIVIA.SystemStatistics
{
	public record EducationStoryData(string Name, string Url);
}
