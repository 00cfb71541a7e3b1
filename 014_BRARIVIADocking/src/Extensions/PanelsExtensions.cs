/*
 * Attached dependency properties store docking state on WPF elements: two boolean flags, the name
 * of the activated layout item, and two string-to-string dictionaries keyed by layout. Extension
 * methods walk DevExpress layout trees to find a floating-group ancestor, to find the first panel
 * with a given name, and to collect panel view models taken from each item's DataContext. Two
 * closing helpers work on panel view models. RequestClosing lazily reports the panels that refuse
 * to close, and CloseAll raises the close event and then closes each visible panel, with its
 * closing behaviour switched off only for that call. The accessors for the three layout-related
 * properties carry XtraSerializableProperty, which marks them for DevExpress serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Utils.Serializing;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;

namespace BRARIVIA.Docking.Extensions;

public static partial class PanelsExtensions
{
    /// <summary>
    /// No change callback is registered, so setting this only stores the flag; the default is
    /// false, which lets the getter unbox safely on elements that never set it.
    /// </summary>
    public static readonly DependencyProperty StartDockingOperationProperty = DependencyProperty.RegisterAttached( "StartDockingOperation",
                                                                                                                    typeof( bool ),
                                                                                                                    typeof( PanelsExtensions ),
                                                                                                                    new PropertyMetadata( false ) );

    /// <summary>
    /// Same shape as StartDockingOperation: a plain stored flag defaulting to false, with no side
    /// effect when set.
    /// </summary>
    public static readonly DependencyProperty TitleIsLoadedProperty = DependencyProperty.RegisterAttached( "TitleIsLoaded",
                                                                                                           typeof( bool ),
                                                                                                           typeof( PanelsExtensions ),
                                                                                                           new PropertyMetadata( false ) );

    /// <summary>
    /// The default is null, so the getter returns null until a name has been set on that element.
    /// </summary>
    public static readonly DependencyProperty ActivatedLayoutItemNameProperty = DependencyProperty.RegisterAttached( "ActivatedLayoutItemName",
                                                                                                                    typeof( string ),
                                                                                                                    typeof( PanelsExtensions ),
                                                                                                                    new PropertyMetadata( null ) );

    /// <summary>
    /// The default is null rather than an empty dictionary, so elements never share one instance
    /// through metadata; a caller must create and set a dictionary before adding entries to it.
    /// </summary>
    public static readonly DependencyProperty SelectedItemByLayoutProperty = DependencyProperty.RegisterAttached( "SelectedItemByLayout",
                                                                                                               typeof( Dictionary<string, string> ),
                                                                                                               typeof( PanelsExtensions ),
                                                                                                               new PropertyMetadata( null ) );

    /// <summary>
    /// Same null-default rule as SelectedItemByLayout: each element needs its own dictionary set
    /// explicitly.
    /// </summary>
    public static readonly DependencyProperty ActivePanelByLayoutProperty = DependencyProperty.RegisterAttached( "ActivePanelByLayout",
                                                                                                               typeof( Dictionary<string, string> ),
                                                                                                               typeof( PanelsExtensions ),
                                                                                                               new PropertyMetadata( null ) );


        public static FloatGroup GetParentFloatGroup( this DependencyObject dependencyObject )
        {
            // The search is delegated to LayoutHelper, which walks the layout or visual parent
            // chain looking for the nearest FloatGroup.
            return LayoutHelper.FindLayoutOrVisualParentObject<FloatGroup>( dependencyObject, true );
        }

        /// <summary>
        /// Depth-first search in item order that returns the first match. For a group [GroupA[Panel
        /// "x"], Panel "x"], the panel inside GroupA is returned because GroupA is searched before
        /// its later sibling. Items that are neither panels nor groups are skipped.
        /// </summary>
        public static LayoutPanel FindLayoutPanelByName( this LayoutGroup layoutGroup, string name )
        {
            foreach( var item in layoutGroup.Items )
            {
                var panel = item as LayoutPanel;
                if( panel == null )
                {
                    var group = item as LayoutGroup;
                    if( group != null )
                    {
                        // A miss in a nested group does not end the search; the loop goes on to
                        // the next sibling.
                        var findPanel = FindLayoutPanelByName( group, name );

                        if( findPanel != null )
                        {
                            return findPanel;
                        }
                    }
                }
                else if( panel.Name == name )
                {
                    return panel;
                }
            }

            return null;
        }

        public static IEnumerable<ClosingPanelInfo> RequestClosing( this IEnumerable<IPanelViewModel> panels, CloseReason reason )
        {
            // The query is deferred, so no panel's RequestClosing runs until the result is
            // enumerated, and it runs again on every enumeration. Only responses with Cancel set
            // produce a ClosingPanelInfo, and a null Title becomes a null string.
            return panels.Select( panel => new { Panel = panel, Response = panel.RequestClosing( reason ) } )
                         .Where( task => task.Response.Cancel )
                         .Select( task => new ClosingPanelInfo
                                          {
                                              Id = task.Panel.Id,
                                              Title = task.Panel.Title?.ToString(),
                                              Message = task.Response.Message,
                                              Content = task.Panel.ContentView
                                          } );
        }

        public static void CloseAll( this IEnumerable<IPanelViewModel> panels, CloseReason reason )
        {
            // Because Where is lazy, IsVisible is checked for each panel only when the loop
            // reaches it, so closing an earlier panel can change whether a later one counts as
            // visible.
            var visiblePanels = panels.Where( c => c.IsVisible );
            foreach( var visiblePanel in visiblePanels )
            {
                try
                {
                    // RaiseClose runs before the flag is set, so its handlers see normal closing
                    // behaviour; if it throws, the exception stops the loop and no later panel is
                    // closed.
                    visiblePanel.RaiseClose( reason );
                    visiblePanel.DisableClosingBehavior = true;
                    visiblePanel.Close();
                }
                finally
                {
                    // The finally block clears the flag even if Close throws, so a panel is never
                    // left with closing behaviour disabled.
                    visiblePanel.DisableClosingBehavior = false;
                }
            }
        }

        /// <summary>
        /// Results are appended to the caller's collection, which is not cleared first. The order
        /// is pre-order: a group's own view model comes before those of its children.
        /// </summary>
        public static void FindPanels( this IEnumerable<BaseLayoutItem>                items,
                                       ICollection<PanelViewModelBase>                 panels,
                                       Predicate<PanelViewModelBase> filter = null )
        {
            foreach( var item in items )
            {
                // The direct cast throws InvalidCastException for any item that is not a
                // FrameworkElement.
                FrameworkElement element = ( FrameworkElement )item;

                var panel = element.DataContext as PanelViewModelBase;
                if( panel != null )
                {
                    // A null filter yields null, and null != false is true, so every panel is
                    // accepted when no filter is given.
                    if( filter?.Invoke( panel ) != false )
                    {
                        panels.Add( panel );
                    }
                }
                
                // A group is still descended into even when the filter rejects its own view model,
                // so its children are still considered.
                var group = element as LayoutGroup;
                if( group == null )
                {
                    continue;
                }
                
                FindPanels( group.GetItems(), panels, filter );
            }
        }

        /// <summary>
        /// WPF and XAML locate attached properties through this static Set/Get naming pair.
        /// </summary>
        public static void SetStartDockingOperation( DependencyObject element, bool value )
        {
            element.SetValue( StartDockingOperationProperty, value );
        }

        public static bool GetStartDockingOperation( DependencyObject element )
        {
            return ( bool )element.GetValue( StartDockingOperationProperty );
        }

        public static void SetTitleIsLoaded( DependencyObject element, bool value )
        {
            element.SetValue( TitleIsLoadedProperty, value );
        }

        public static bool GetTitleIsLoaded( DependencyObject element )
        {
            return ( bool )element.GetValue( TitleIsLoadedProperty );
        }

        [XtraSerializableProperty]
        public static void SetActivatedLayoutItemName( this DependencyObject element,
                                                       string value )
        {
            element.SetValue( ActivatedLayoutItemNameProperty,
                              value );
        }

        [XtraSerializableProperty]
        public static string GetActivatedLayoutItemName( this DependencyObject element )
        {
            return ( string )element.GetValue( ActivatedLayoutItemNameProperty );
        }
 
        [XtraSerializableProperty]
        public static void SetSelectedItemByLayout( this DependencyObject                   element,
                                                    Dictionary<string, string> value)
        {
            element.SetValue( SelectedItemByLayoutProperty, value );
        }
 
        [XtraSerializableProperty]
        public static Dictionary<string, string> GetSelectedItemByLayout( this DependencyObject                      element )
        {
            // GetValue returns the stored dictionary reference itself, so changes made to the
            // result update the element's dictionary directly.
            return ( Dictionary<string, string> )element.GetValue(SelectedItemByLayoutProperty);
        }
        
        [XtraSerializableProperty]
        public static void SetActivePanelByLayout( this DependencyObject                   element,
                                                    Dictionary<string, string> value)
        {
            element.SetValue( ActivePanelByLayoutProperty, value );
        }
 
        [XtraSerializableProperty]
        public static Dictionary<string, string> GetActivePanelByLayout( this DependencyObject                      element )
        {
            return ( Dictionary<string, string> )element.GetValue(ActivePanelByLayoutProperty);
        }
    }
