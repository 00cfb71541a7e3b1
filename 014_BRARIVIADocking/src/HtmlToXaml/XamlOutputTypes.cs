/*
 * Picks the XAML root to produce: FlowDocument, Section or Inline.
 */
namespace BRARIVIA.Docking.HtmlToXaml
{
	public enum XamlOutputTypes
	{
		FlowDocument,
		Section,
		Inline
	}
}
