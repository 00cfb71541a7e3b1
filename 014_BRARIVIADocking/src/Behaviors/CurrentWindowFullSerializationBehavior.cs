/*
 * Persists a window's left, top and topmost values through DevExpress serialization attributes.
 * Property setters that run before a window is known are queued by name, and Initialize, called
 * once from OnAttached after the window is resolved, replays only the last queued action for each
 * name and then drops the queue. Once attached, the window's LocationChanged event and a Topmost
 * value-change subscription copy live values into the backing fields that the getters return, so
 * the setters never write those fields themselves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI;
using DevExpress.Utils.Serializing;

namespace BRARIVIA.Docking.Behaviors
{
    public class CurrentWindowFullSerializationBehavior : CurrentWindowSerializationBehavior
    {
        /// <summary>
        /// Pending setter actions in call order, each tagged with its property name; Initialize
        /// sets this to null after replaying them.
        /// </summary>
        private List<Tuple<string, Action<Window>>> serializeActionList = new List<Tuple<string, Action<Window>>>();
        private bool isInitialized;
        private DependencyPropertyDescriptor topmostProperty;
        private double left;
        private double top;
        private bool topmost;
        private Window actualWindow;
        [XtraSerializableProperty]
        public double? Left
        {
            get { return this.left; }
            // A null value still goes through Do, but its action leaves the window unchanged.
            set { this.Do("Left", w => { if (value.HasValue) w.Left = value.Value; }); }
        }

        [XtraSerializableProperty]
        public double? Top
        {
            get { return this.top; }
            set { this.Do("Top", w => { if (value.HasValue) w.Top = value.Value; }); }
        }
        [XtraSerializableProperty]
        public bool Topmost
        {
            get { return this.topmost; }
            set { this.Do("Topmost", w => w.Topmost = value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            var frameworkElement = AssociatedObject as FrameworkElement;
            AssociateWindow(frameworkElement);
            Initialize();
            // With no window found, no handlers are attached and Initialize has returned early, so
            // setters keep queuing.
            if (this.actualWindow == null)
                return;
            this.actualWindow.LocationChanged += (o, e) =>
            {
                this.left = this.actualWindow.Left;
                this.top = this.actualWindow.Top;
            };
            // Window has no Topmost change event, so the dependency property descriptor is used
            // and kept for removal in OnDetaching.
            this.topmostProperty = DependencyPropertyDescriptor.FromProperty(Window.TopmostProperty, typeof (Window));
            
            
            
            this.topmostProperty.AddValueChanged(this.actualWindow, this.TopmostChangedHandler);


        }
        
        private void TopmostChangedHandler(object sender, EventArgs e)
        {
            this.topmost = this.actualWindow.Topmost;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // The descriptor is only set when a window was found during attach.
            if (this.topmostProperty != null)
                this.topmostProperty.RemoveValueChanged(this.actualWindow, this.TopmostChangedHandler);
        }

        private void WindowLocationChanged(object sender, EventArgs e)
        {
            this.left = this.actualWindow.Left;
            this.top = this.actualWindow.Top;
        }

        void AssociateWindow(FrameworkElement frameworkElement) {
            // Lookup order is the already resolved window, then the associated object itself if it
            // is a Window, then Window.GetWindow, then the first Window among its visual parents,
            // then the application's first window, or null when Application.Current is null.
            Window window = this.actualWindow ?? (frameworkElement as Window) ?? Window.GetWindow(frameworkElement) ?? LayoutTreeHelper.GetVisualParents(AssociatedObject, null).OfType<Window>().FirstOrDefault() ?? (Application.Current == null ? null : Application.Current.Windows.OfType<Window>().FirstOrDefault());
            this.actualWindow = window;
        }
        void Initialize() {
            if(isInitialized || this.actualWindow == null)
                return;
            isInitialized = true;
            // For example, if Left is set to 10 and then 20 before attach and Top is set once, the
            // window receives Left 20 and that one Top value.
            this.serializeActionList.GroupBy(act => act.Item1).Select(act => act.Last().Item2).ForEach(act => act(actualWindow));
            serializeActionList = null;
        }

        void Do(string name, Action<Window> act)
        {
            if(!this.isInitialized)
            {
                this.serializeActionList.Add(Tuple.Create(name, act));
                return;
            }
            // After initialization, actions run at once, or are dropped when no window was
            // resolved.
            if (this.actualWindow != null)
                act(actualWindow);
        }
    }
}
