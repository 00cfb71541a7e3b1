/*
 * Supplies DevExpress PropertyDefinition objects for a property grid.
 */
using DevExpress.Xpf.PropertyGrid;
using JetBrains.Annotations;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BRARIVIA.Docking.ViewModels
{
	public interface IPropertyDefentionsSourceViewModel
	{
		/// <summary>
		/// Nullable; Browsable(false) hides this property itself from property grids.
		/// </summary>
		[CanBeNull, Browsable(false)]
		ObservableCollection<PropertyDefinition> PropertyDefinitionsSource { get; set; }
	}
}
