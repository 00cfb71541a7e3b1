/*
 * Mirrors a bound list of items into a DevExpress toolbar. The constructor binds SourceControl and
 * BarItemsSource to same-named paths on the data context. A change to either property rebuilds
 * Items by clearing them and copying links in, so whichever property changed last decides the
 * contents. After every rebuild, the nearest StretchDockPanel ancestor is told to measure and
 * arrange again so it can size to the new toolbar.
 */
namespace BRARIVIA.Docking.Controls;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core.Native;
using Utils.Common.Collections;
using Utils.Common.Logging;

/// <summary>Interaction logic for BarItemsWrapperToolBar.xaml</summary>
internal sealed partial class BarItemsWrapperToolBar : ToolBarControl
{
    #region Constructors

    public
        BarItemsWrapperToolBar()
    {
        this.InitializeComponent();

        // If the SourceControl path cannot be resolved, the fallback is an empty ItemsControl, so
        // the rebuild leaves an empty toolbar.
        this.SetBinding(BarItemsWrapperToolBar.SourceControlProperty,
            new Binding(@"SourceControl"){ FallbackValue = new ItemsControl() });
        this.SetBinding(BarItemsWrapperToolBar.BarItemsSourceProperty, new Binding(@"BarItemsSource"));
    }

    static
        BarItemsWrapperToolBar()
        {
            // Both registrations attach change callbacks, and each callback ends in the same
            // rebuild method.
            BarItemsWrapperToolBar.SourceControlProperty =
                DependencyProperty.Register(@"SourceControl", typeof(ItemsControl), typeof(BarItemsWrapperToolBar), new PropertyMetadata(null, BarItemsWrapperToolBar.SourceControlPropertyChanged));
            BarItemsWrapperToolBar.BarItemsSourceProperty =
                DependencyProperty.Register(@"BarItemsSource", typeof(IEnumerable<object>), typeof(BarItemsWrapperToolBar),
                    new PropertyMetadata(null, BarItemsWrapperToolBar.BarItemsSourcePropertyChanged));
        }

    #endregion Constructors

    #region Dependency Properties

    // Using a DependencyProperty as the backing store for SourceControl.
    // This enables animation, styling, binding, etc...
    public static readonly
        DependencyProperty SourceControlProperty;

    /// <summary>
    /// Any new value that is not an ItemsControl becomes null here, which clears the toolbar.
    /// </summary>
    private static void SourceControlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((BarItemsWrapperToolBar)d).OnSourceControlChanged(e.NewValue as ItemsControl);
    }

    public
        ItemsControl? SourceControl
    {
        get => (ItemsControl?)this.GetValue(BarItemsWrapperToolBar.SourceControlProperty);
        set => this.SetValue(BarItemsWrapperToolBar.SourceControlProperty, value);
    }

    // Using a DependencyProperty as the backing store for BarItemsSource.
    // This enables animation, styling, binding, etc...
    public static readonly
        DependencyProperty BarItemsSourceProperty;

    private static void BarItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((BarItemsWrapperToolBar)d).OnBarItemSourceChanged(e.NewValue as IEnumerable<object>);
    }

    public
        IEnumerable<object>? BarItemsSource
    {
        get => (IEnumerable<object>?)this.GetValue(BarItemsWrapperToolBar.BarItemsSourceProperty);
        set => this.SetValue(BarItemsWrapperToolBar.BarItemsSourceProperty, value);
    }

    #endregion Dependency Properties

    #region Methods

    /// <summary>
    /// Rebuilds Items between BeginInit and EndInit. A BarItem gets a fresh link from CreateLink, a
    /// BarItemLink is added as it is, and anything else is dropped. For example, a button item, a
    /// link and a string give two entries. The early return on null still runs the finally block,
    /// so EndInit and the layout refresh happen on every path. Exceptions are logged and never
    /// rethrown.
    /// </summary>
    private
        void DevaxpressMenuItemReplacement(IEnumerable<object>? barItemsSource)
    {
        try
        {
            this.BeginInit();

            // unfortunately i don't know how to bind the toolbar to default collection view source (received from bind wrapper)
            // so i copy collection manually
            this.Items.Clear();
            if (barItemsSource == null)
            {
                return;
            }
            this.Items.AddRange(barItemsSource.Select(item => (item as BarItem)?.CreateLink() ??
                                                              item as BarItemLink)
                       .Where(value => value != null));
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, @"Failed to replace the toolbar items.", ex, true);
        }
        finally
        {
            this.EndInit();
            // When the toolbar has no StretchDockPanel ancestor this is null and the invalidation
            // is skipped.
            var stretchDockPanel = LayoutHelper.FindParentObject<BRARIVIA.Docking.Controls.StretchDockPanel>(this);
            stretchDockPanel?.InvalidateArrange();
            stretchDockPanel?.InvalidateMeasure();
        }
    }

    /// <summary>
    /// Passes a lazy Cast over the control's Items, which is only enumerated inside the rebuild. A
    /// null control yields null, and the toolbar is cleared.
    /// </summary>
    private
        void OnSourceControlChanged(ItemsControl? sourceControl)
    {
        // ReSharper disable once PossibleMultipleEnumeration
        this.DevaxpressMenuItemReplacement(sourceControl?.Items.Cast<object>());
    }

    private void OnBarItemSourceChanged(IEnumerable<object>? barItemsSource)
    {
        this.DevaxpressMenuItemReplacement(barItemsSource);
    }

    #endregion Methods
}
