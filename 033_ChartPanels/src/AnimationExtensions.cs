/*
 * Fluent helpers that return the same animation object, so a storyboard child can be given its
 * target property and a one-time completion callback in one expression.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

using Timeline = System.Windows.Media.Animation.Timeline;

internal static class AnimationExtensions
{
    public static TAnimation SetTargetProperty<TAnimation>(this TAnimation storyboard, string path)
        where TAnimation : DependencyObject
    {
        Storyboard.SetTargetProperty(storyboard, new PropertyPath(path));
        return storyboard;
    }

    public static TAnimation OnCompleted<TAnimation>(this TAnimation timeline, Action callback)
        where TAnimation : Timeline
    {
        timeline.Completed += Handler;
        return timeline;

        // The handler removes itself before it calls back, so each callback runs at most once.
        void Handler(object sender, EventArgs e)
        {
            timeline.Completed -= Handler;
            callback();
        }
    }
}
