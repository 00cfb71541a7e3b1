/*
 * Keeps, per group name, which parameter template is the default, and loads that template by
 * extension with an optional factory.
 */
using System;

namespace BRARIVIA.Docking.Providers
{
	public interface IDefaultParameterTemplateProvider
	{
		void SetDefault(string groupName, string templateName);
		void Delete(string groupName);

		string GetDefaultName(string groupName);
		TParameter LoadDefault<TParameter>(string groupName, string extension, Func<TParameter> factory = null)
			where TParameter : class;
	}
}
