/*
 * Adds the HotKeysChanged event to the partial IHotKeyGroup interface.
 */
using System;

internal partial interface IHotKeyGroup
{
    event EventHandler<HotKeyEventArgs>? HotKeysChanged;
}
