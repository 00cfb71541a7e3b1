/*
 * Drives a replay status indicator from two dependency properties. ReplayPlayerState picks the
 * visual state and controls a rotation animation on the template part PART_LoadingCircle, while
 * IsConnected switches between loading and connected visuals. The shared RotateTransform is
 * created once and attached to that part in OnApplyTemplate, so the spin methods work on the same
 * transform before and after the template loads. Player state changes are ignored while
 * IsConnected is false. The isSpinning and isStopped flags make repeated start, pause and stop
 * calls harmless.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BRARIVIA.Platform.ViewModels.ReplayPlayer;
using Path = System.Windows.Shapes.Path;

namespace ChartPanels;

internal sealed class ReplayStateIndicator : Control
{
    private Path? loadingCircle;

    private bool isSpinning;

    /// <summary>
    /// Kept across template reapplication; OnApplyTemplate resets its angle to 0 and attaches it to
    /// the circle.
    /// </summary>
    private readonly RotateTransform rotation = new RotateTransform(0.0);

    /// <summary>
    /// Defaults to Stopped; the callback fires only on a change, so the default value itself
    /// triggers no visual update.
    /// </summary>
    public static readonly DependencyProperty ReplayPlayerStateProperty = DependencyProperty.Register("ReplayPlayerState", typeof(ReplayPlayerStates), typeof(ReplayStateIndicator), new PropertyMetadata(ReplayPlayerStates.Stopped, new PropertyChangedCallback(OnReplayPlayerStateChanged)));

    public static readonly DependencyProperty IsConnectedProperty = DependencyProperty.Register("IsConnected", typeof(bool), typeof(ReplayStateIndicator), new PropertyMetadata(false, new PropertyChangedCallback(OnIsConnectedChanged)));

    /// <summary>
    /// Starts true, so StopSpinning does nothing until a spin has begun.
    /// </summary>
    private bool isStopped = true;

    public ReplayPlayerStates ReplayPlayerState
    {
        get
        {
            return (ReplayPlayerStates)GetValue(ReplayPlayerStateProperty);
        }
        set
        {
            SetValue(ReplayPlayerStateProperty, value);
        }
    }

    public bool IsConnected
    {
        get
        {
            return (bool)GetValue(IsConnectedProperty);
        }
        set
        {
            SetValue(IsConnectedProperty, value);
        }
    }

    public ReplayStateIndicator()
    {
        VisualStateManager.GoToState(this, "Loading", false);
    }

    private static void OnReplayPlayerStateChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        ((ReplayStateIndicator)dependencyObject).OnReplayPlayerStateChanged(e.NewValue as ReplayPlayerStates?);
    }

    private static void OnIsConnectedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        ((ReplayStateIndicator)dependencyObject).OnIsConnectedChanged(e.NewValue as bool?);
    }

    private void StartSpinning()
    {
        if (!isSpinning)
        {
            isSpinning = true;
            isStopped = false;
            // The current animated angle is read before the old animation is removed, because
            // removing it makes Angle fall back to its base value. The new loop then turns one
            // full circle counterclockwise from there every 2 seconds, e.g. from -90 to -450.
            double angle = rotation.Angle;
            rotation.BeginAnimation(RotateTransform.AngleProperty, null);
            DoubleAnimation doubleAnimation = new DoubleAnimation
            {
                To = angle - 360.0,
                From = angle,
                RepeatBehavior = RepeatBehavior.Forever,
                Duration = new Duration(TimeSpan.FromSeconds(2.0))
            };
            rotation.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
        }
    }

    private void PauseSpinning()
    {
        if (isSpinning)
        {
            isSpinning = false;
            // Capturing the animated angle and writing it back freezes the circle where it is
            // instead of letting it snap to the base value.
            double angle = rotation.Angle;
            rotation.BeginAnimation(RotateTransform.AngleProperty, null);
            rotation.Angle = angle;
        }
    }

    private void StopSpinning()
    {
        isSpinning = false;
        if (!isStopped)
        {
            isStopped = true;
            double angle = rotation.Angle;
            // Finishes the turn to the next multiple of 360. At -120, remainingTurn is 240 and the
            // circle eases to -360 in 0.5 s. When less than 60 degrees have been turned, e.g. at
            // -30, remainingTurn becomes -30 and the circle turns back to 0 instead.
            double remainingTurn = 360.0 - Math.Abs(angle);
            rotation.BeginAnimation(RotateTransform.AngleProperty, null);
            if (remainingTurn > 300.0)
            {
                remainingTurn -= 360.0;
            }

            DoubleAnimation doubleAnimation = new DoubleAnimation
            {
                To = angle - remainingTurn,
                Duration = new Duration(TimeSpan.FromMilliseconds(500.0))
            };
            rotation.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
        }
    }

    private void OnReplayPlayerStateChanged(ReplayPlayerStates? state)
    {
        // Player states are ignored while disconnected, and reconnecting does not reapply the last
        // state.
        if (!IsConnected)
        {
            return;
        }

        if (state.HasValue)
        {
            switch (state.GetValueOrDefault())
            {
                case ReplayPlayerStates.Pause:
                case ReplayPlayerStates.Pausing:
                    PauseSpinning();
                    VisualStateManager.GoToState(this, "PauseIcon", true);
                    return;
                case ReplayPlayerStates.Stopped:
                    StopSpinning();
                    VisualStateManager.GoToState(this, "ReplayIcon", true);
                    return;
                case ReplayPlayerStates.LoadingModules:
                case ReplayPlayerStates.LoadingHistory:
                    StopSpinning();
                    VisualStateManager.GoToState(this, "Loading", true);
                    return;
            }
        }

        // Any other state, or a null value, counts as running: the circle spins and the connected
        // visuals are shown.
        StartSpinning();
        VisualStateManager.GoToState(this, "ConnectedState", true);
    }

    private void OnIsConnectedChanged(bool? isConnected)
    {
        if (isConnected.HasValue)
        {
            if (!isConnected.GetValueOrDefault())
            {
                VisualStateManager.GoToState(this, "Loading", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "SwitchConnectedState", true);
            }
        }
    }

    public override void OnApplyTemplate()
    {
        rotation.Angle = 0.0;
        base.OnApplyTemplate();
        loadingCircle = GetTemplateChild("PART_LoadingCircle") as Path;
        Path? path = loadingCircle;
        if (path != null)
        {
            path.RenderTransformOrigin = new Point(0.5, 0.5);
            path.RenderTransform = rotation;
        }
    }
}
