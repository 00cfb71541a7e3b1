/*
 * Reasons a panel was skipped while loading, as combinable flags.
 */
using BRARIVIA;
using BRARIVIA.Attributes;
using BRARIVIA.Common;
using BRARIVIA.Docking.Actions;
using BRARIVIA.Docking.Settings;
using System;
using System.Windows;
using BRARIVIA.Diagnostics;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.HtmlToXaml;
using BRARIVIA.Docking;
using BRARIVIA.Docking.Views;
using System.Windows.Controls;
using System.Windows.Markup;
using BRARIVIA.Docking.Providers.Columns;
using BRARIVIA.Localization;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core;
using JetBrains.Annotations;
using BRARIVIA.Core.POCO;

namespace BRARIVIA.Docking.Settings
{
	[Flags]
	public enum SkipLoadTypes
	{
		/// <summary>
		/// None takes 0, MissingInstrument 1 and MissingLayout 2, so a value with no reason set
		/// equals None.
		/// </summary>
		None,
		MissingInstrument,
		MissingLayout,
		/// <summary>
		/// The names the program's skipped-panel lists use for the two reasons.
		/// </summary>
		Instrument = MissingInstrument,
		Layout = MissingLayout,
		/// <summary>
		/// Bundle takes 4, a bit of its own, so MissingLayout | Bundle gives 6 and each reason can
		/// be tested separately.
		/// </summary>
		Bundle = 4
	}
}
