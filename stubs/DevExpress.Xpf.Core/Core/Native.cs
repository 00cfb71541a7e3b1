// Stand-in for DevExpress.Xpf.Core.Native helpers and DispatcherHelper (DevExpress WPF): walking the visual and logical
// trees, converting between screen and element coordinates, and running the dispatcher's queue.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace DevExpress.Xpf.Core.Native
{
    public static class LayoutHelper
    {
        private static DependencyObject Parent(DependencyObject d, bool useLogicalTree)
        {
            DependencyObject parent = null;
            if (d is Visual || d is System.Windows.Media.Media3D.Visual3D)
                parent = VisualTreeHelper.GetParent(d);
            if (parent == null || useLogicalTree)
                parent = LogicalTreeHelper.GetParent(d) ?? parent;
            if (parent == null && d is FrameworkElement fe)
                parent = fe.TemplatedParent;
            return parent;
        }

        public static T FindParentObject<T>(DependencyObject child) where T : class
        {
            for (DependencyObject current = child; current != null; current = Parent(current, false))
                if (current is T found)
                    return found;
            return null;
        }

        public static T FindLayoutOrVisualParentObject<T>(DependencyObject child, bool useLogicalTree = false, DependencyObject stopSearchNode = null) where T : class
        {
            for (DependencyObject current = child; current != null && !ReferenceEquals(current, stopSearchNode); current = Parent(current, useLogicalTree))
                if (current is T found)
                    return found;
            return null;
        }

        public static DependencyObject FindRoot(DependencyObject d, bool useLogicalTree = false)
        {
            DependencyObject current = d;
            for (DependencyObject parent = Parent(current, useLogicalTree); parent != null; parent = Parent(current, useLogicalTree))
                current = parent;
            return current;
        }

        private static IEnumerable<DependencyObject> Descendants(DependencyObject root)
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                yield return current;
                if (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
                {
                    int count = VisualTreeHelper.GetChildrenCount(current);
                    for (int i = 0; i < count; i++)
                        queue.Enqueue(VisualTreeHelper.GetChild(current, i));
                }
            }
        }

        public static FrameworkElement FindElementByName(FrameworkElement root, string name)
        {
            if (root == null)
                return null;
            foreach (DependencyObject d in Descendants(root))
                if (d is FrameworkElement fe && fe.Name == name)
                    return fe;
            return null;
        }

        public static T FindElementByType<T>(FrameworkElement root, Func<T, bool> predicate = null) where T : FrameworkElement
        {
            if (root == null)
                return null;
            foreach (DependencyObject d in Descendants(root))
                if (d is T found && (predicate == null || predicate(found)))
                    return found;
            return null;
        }

        public static void ForEachElement(FrameworkElement root, Action<FrameworkElement> action)
        {
            if (root == null)
                return;
            foreach (DependencyObject d in Descendants(root))
                if (d is FrameworkElement fe)
                    action(fe);
        }
    }

    public static class ScreenHelper
    {
        public static Point GetScreenLocation(Point clientLocation, FrameworkElement relativeTo, bool roundPoint)
        {
            Point point = PresentationSource.FromVisual(relativeTo) == null ? clientLocation : relativeTo.PointToScreen(clientLocation);
            return roundPoint ? new Point(Math.Round(point.X), Math.Round(point.Y)) : point;
        }

        public static Point GetClientLocation(Point screenLocation, FrameworkElement relativeTo, bool roundPoint)
        {
            Point point = PresentationSource.FromVisual(relativeTo) == null ? screenLocation : relativeTo.PointFromScreen(screenLocation);
            return roundPoint ? new Point(Math.Round(point.X), Math.Round(point.Y)) : point;
        }

        /// <summary>
        /// The element argument is ignored, so this stub always returns the primary screen's work
        /// area from SystemParameters.WorkArea; DevExpress instead returns the work area of the
        /// monitor that holds the element, which differs on a multi-monitor setup.
        /// </summary>
        public static Rect GetScreenWorkArea(FrameworkElement element)
        {
            return SystemParameters.WorkArea;
        }
    }
}

namespace DevExpress.Xpf.Core
{
    public static class DispatcherHelper
    {
        public static void DoEvents() => DoEvents(DispatcherPriority.Background, 1);

        public static void DoEvents(int count) => DoEvents(DispatcherPriority.Background, count);

        public static void DoEvents(DispatcherPriority priority) => DoEvents(priority, 1);

        public static void DoEvents(DispatcherPriority priority, int count)
        {
            for (int i = 0; i < count; i++)
            {
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(priority, new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
                Dispatcher.PushFrame(frame);
            }
        }
    }
}

namespace DevExpress.Xpf.Core.Native
{
    using System.Collections;

    public class Locker : IDisposable
    {
        private int count;

        public bool IsLocked => count > 0;

        public void Lock() => count++;

        public void Unlock()
        {
            if (count > 0)
                count--;
        }

        public void DoIfNotLocked(Action action)
        {
            if (!IsLocked)
                action();
        }

        public void DoLockedAction(Action action)
        {
            Lock();
            try
            {
                action();
            }
            finally
            {
                Unlock();
            }
        }

        public void Dispose() => Unlock();
    }

    public class MergedEnumerator : IEnumerator
    {
        private readonly IEnumerator[] enumerators;
        private int index;

        public MergedEnumerator(params IEnumerator[] enumerators)
        {
            this.enumerators = enumerators;
        }

        public object Current => enumerators[index].Current;

        public bool MoveNext()
        {
            while (index < enumerators.Length)
            {
                if (enumerators[index] != null && enumerators[index].MoveNext())
                    return true;
                index++;
            }
            return false;
        }

        public void Reset()
        {
            index = 0;
            foreach (IEnumerator e in enumerators)
                e?.Reset();
        }
    }

    public class SingleObjectEnumerator : IEnumerator
    {
        private readonly object item;
        private bool moved;

        public SingleObjectEnumerator(object item)
        {
            this.item = item;
        }

        public object Current => item;

        public bool MoveNext()
        {
            if (moved || item == null)
                return false;
            moved = true;
            return true;
        }

        public void Reset() => moved = false;
    }
}

namespace DevExpress.Xpf.Core
{
    public class RoutedValueChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedValueChangedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }

    public delegate void RoutedValueChangedEventHandler<T>(object sender, RoutedValueChangedEventArgs<T> e);
}

namespace DevExpress.Xpf.Core.Native
{
    public static class DependencyObjectExtensions
    {
        public static T FindParentObject<T>(this DependencyObject d) where T : class => LayoutHelper.FindParentObject<T>(d);
    }
}
