/*
 * Supplies ConnectorDescriptor templates and can reset its source.
 */
using System.Collections.Generic;

public interface IRecommendedTemplateSource
{
	IEnumerable<ConnectorDescriptor> GetTemplates();

	void Reset();
}
