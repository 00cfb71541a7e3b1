/*
 * Serializable panel state: whether it is new, its settings objects, height (default 60), collapse
 * flag and serialized indicators.
 */
using System;
using System.Collections.Generic;
using SyveFen.Indicators.IndicatorsParameters;

namespace SyveFen.Indicators.other;
[Serializable]
public class PanelSettings
{
    public bool IsNew = false;
    public object Settings = null;
    public int Height = 60;
    public BaseIndicatorSettings OldSettings = null;
    public bool Collapsed;
    public List<string> SerializedIndicators = new List<string>();

}
