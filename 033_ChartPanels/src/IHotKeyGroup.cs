using System;
using System.Collections.Generic;
using BRARIVIA.Docking.Behaviors.Keys;

/// <summary>
/// A group of named shortcuts (chart, trading, workspace) that the hot key settings edit, load and
/// save.
/// </summary>
internal partial interface IHotKeyGroup
{
    string? Title { get; }

    Dictionary<string, HotKeyData> DefaultHotKeys { get; }

    Dictionary<string, HotKeyData> Keys { get; }

    HotKeyData? this[string key] { get; }

    void LoadHotKeys();

    void SaveHotKeys();

    void ReloadHotKeys();

    void RestoreDefault();

    void RemoveHotKey(string customKey);

    void ClearHotKeys();

    void SetHotKey(string customKey, HotKeyData hotKey, bool raisePropertyChanged = true);

    bool SetHotKeyEnabled(string key, bool raisePropertyChanged = true);

    bool TryGetHotKeyName(HotKeyData hotKeyData, out string? key);
}
