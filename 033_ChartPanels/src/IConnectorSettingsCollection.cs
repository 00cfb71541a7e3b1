/*
 * Contract for a collection of IConnectorSettings with add, set and remove operations and a reset.
 * It registers handlers for added, removed and changed notifications.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Core;

internal interface IConnectorSettingsCollection
{
	IEnumerable<IConnectorSettings> Settings { get; }

	/// <summary>
	/// Each Add...Handler has a matching Remove...Handler that takes the same
	/// Action&lt;IConnectorSettings&gt; shape.
	/// </summary>
	void AddSettingsAddedHandler(Action<IConnectorSettings> p0);

	void AddSettingsRemovedHandler(Action<IConnectorSettings> p0);

	void AddSettingsChangedHandler(Action<IConnectorSettings> p0);

	void RemoveSettingsAddedHandler(Action<IConnectorSettings> p0);

	void RemoveSettingsRemovedHandler(Action<IConnectorSettings> p0);

	void RemoveSettingsChangedHandler(Action<IConnectorSettings> p0);

	void Reset();

	void AddSettings(IConnectorSettings p0);

	void SetSettings(IConnectorSettings p0);

	void RemoveSettings(IConnectorSettings p0);
}
