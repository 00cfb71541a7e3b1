/*
 * Carries a window's bounds, restore bounds, state and startup location as event data, each in a
 * nullable field that stays null until its setter is called.
 */
#nullable disable
using System;
using System.Windows;

public sealed class WindowPlacementArgs : EventArgs
{
  private Rect? bounds;
  private Rect? restoreBounds;
  private WindowState? windowState;
  private WindowStartupLocation? startupLocation;

  /// <summary>
  /// Each getter returns its field as stored, so null means either unset or explicitly cleared.
  /// </summary>
  public Rect? GetBounds()
  {
    return this.bounds;
  }

  public void SetBounds(Rect? value)
  {
    this.bounds = value;
  }

  public Rect? GetRestoreBounds()
  {
    return this.restoreBounds;
  }

  public void SetRestoreBounds(Rect? value)
  {
    this.restoreBounds = value;
  }

  public WindowState? GetWindowState()
  {
    return this.windowState;
  }

  public void SetWindowState(WindowState? value)
  {
    this.windowState = value;
  }

  public WindowStartupLocation? GetStartupLocation()
  {
    return this.startupLocation;
  }

  public void SetStartupLocation(WindowStartupLocation? value)
  {
    this.startupLocation = value;
  }
}
