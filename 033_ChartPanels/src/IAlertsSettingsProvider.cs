/*
 * Contract for alert notification settings. It covers reading and replacing notifier settings,
 * switching notifications and sounds on or off, and adding, enabling or removing ChartMarker
 * notifiers.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Platform.Settings.Alerts;

public interface IAlertsSettingsProvider
{
	IEnumerable<ChartMarker> GetNotifiers();

	bool IsEnabledNotification { get; set; }

	bool IsEnabledSounds { get; set; }

	bool IsReceiveAllLayouts { get; set; }

	IEnumerable<IAlertNotifierSettings> GetNotifierSettings();

	void SetNotifierSettings(IEnumerable<IAlertNotifierSettings> p);

	/// <summary>
	/// RemoveNotifierHandler takes the same Action&lt;ChartMarker&gt; shape, so a handler added
	/// here can be passed back there to detach it.
	/// </summary>
	void AddNotifierHandler(Action<ChartMarker> p0);

	void RemoveNotifierHandler(Action<ChartMarker> p0);

	void Reset();

	AlertsSettings GetSettings();

	void Initialize();

	void SetNotifierEnabled(ChartMarker p0, bool p1);

	void RemoveNotifier(string p0);

	void Stop();

	void AddNotifier(ChartMarker p0);
}
