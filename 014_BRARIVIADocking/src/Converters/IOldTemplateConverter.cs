/*
 * Turns template bytes in an older format into ParameterTemplateSettings.
 */
using BRARIVIA.Docking.DXSerialization;
using BRARIVIA.Docking.Settings;

namespace BRARIVIA.Docking.Converters
{
	public interface IOldTemplateConverter
	{
		ParameterTemplateSettings ConvertToNewTemplate(byte[] templateData);
	}
}
