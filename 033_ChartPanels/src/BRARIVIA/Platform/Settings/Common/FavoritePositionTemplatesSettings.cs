/*
 * Holds the list of saved position template names stored under the constant key.
 */
using System;

namespace BRARIVIA.Platform.Settings.Common;

public class FavoritePositionTemplatesSettings
{
	public const string Key = "FavoritePositionTemplates";

	/// <summary>
	/// Starts as an empty array so readers can enumerate Templates before anything is assigned.
	/// </summary>
	private string[] _templates = Array.Empty<string>();

	public string[] Templates
	{
		get
		{
			return _templates;
		}
		set
		{
			_templates = value;
		}
	}

	public FavoritePositionTemplatesSettings()
	{
	}
}
