/*
 * Holds the user-editable options of the market profile indicator and hands them to the chart
 * through GetPanel, which builds a price-overlay panel whose Clusters.MarketProfile indicator
 * receives this object. Each option sits in a backing field with a default and is exposed as a
 * property whose Display attribute sets its group, label and order in the property grid. Most
 * setters clamp or normalise the value and then call CreateEvent. Colors are stored as
 * System.Drawing.Color but exposed as WPF colors, converted with To() in both directions. A few
 * properties are coupled: value-area visibility follows the fill type, cumulative-value visibility
 * follows its location, and two transparency levels are reapplied to their colors.
 */
namespace SyveFen.Indicators.IndicatorsParameters
{
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.Runtime.Serialization;
	using System.Windows.Input;
	using System.Windows.Media;
	using OBVENO.Indicators;
	using OBVENO.Indicators.Drawing;
	using SyveFen.Indicators.other;
	using SyveFen.Indicators.Technical;
	using SyveFen.Chartingg;
	using SyveFen.Drawing;
	using BRARIVIA.Localization;
	using Newtonsoft.Json;
	using BRARIVIA.Attributes;
	using Panel = SyveFen.Indicators.other.Panel;

	[HelpLink("https://support.obveno.net/knowledge-bases/2/articles/23780-tpo-and-profile")]
	public class MarketProfiliesSettings : IndicatorSettings
	{
		/// <summary>
		/// Observable collection of WPF colors used as the TPO palette. Its CollectionChanged event
		/// is what SubscribeToChangeColors hooks, so adding, removing or replacing an entry can
		/// raise a settings change without the Colors property being reassigned.
		/// </summary>
		public class ColorsList : ObservableCollection<System.Windows.Media.Color>
		{
			/// <summary>
			/// Returns an empty string, so wherever the list is shown as text, such as a property
			/// grid cell, it shows nothing instead of the default Object.ToString type name.
			/// </summary>
			public override string ToString()
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Choices for drawing a candle or bar with each profile. None is member 0, so it is the
		/// starting value of _candleMode.
		/// </summary>
		public enum CandleModes
		{
			/// <summary>
			/// Display names in these enums are keys looked up in the Strings resource class, so
			/// renaming a member does not change its label, but the named key has to exist there
			/// for the label to resolve.
			/// </summary>
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "None")]
			None,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Candle")]
			Candle,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Bars")]
			Bar
		}

		/// <summary>
		/// Layout choices read through DrawingMode. Auto is member 0 and is therefore the starting
		/// value of _drawingMode.
		/// </summary>
		public enum DrawingModes
		{
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Auto")]
			Auto,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Litters")]
			Litters,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Blocks")]
			Blocks
		}

		/// <summary>
		/// Positions for the cumulative-values block. Hide is treated specially by
		/// CumulativeVauesLocation, which forces the summary flag on only for the four corner
		/// values.
		/// </summary>
		public enum Location
		{
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "TopLeft")]
			TopLeft,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "TopRight")]
			TopRight,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "BottomLeft")]
			BottomLeft,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "BottomRight")]
			BottomRight,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Hide")]
			Hide
		}

		/// <summary>
		/// Quantity used for the maximum level. Its members take implicit ordinals: Volume 0,
		/// Trades 1, Time 2, Delta 3 and so on up to Ask 7.
		/// </summary>
		[Serializable]
		public enum MaxLevelType
		{
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Volume")]
			Volume,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Trades")]
			Trades,
			/// <summary>
			/// Time is obsolete and hidden from the grid but stays in place, so Delta and the
			/// members after it keep their numeric values.
			/// </summary>
			[Obsolete, Browsable(false)]
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(Time))]
			Time,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Delta")]
			Delta,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "PositiveDelta")]
			PositiveDelta,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "NegativeDelta")]
			NegativeDelta,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Bid")]
			Bid,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Ask")]
			Ask
		}

		/// <summary>
		/// Histogram type selected through the Type property. Volume is member 0 and the starting
		/// value of _profileType.
		/// </summary>
		[Serializable]
		public enum ProfileType
		{
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Volume")]
			Volume,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Trades")]
			Trades,
			/// <summary>
			/// Kept for the same reason as in MaxLevelType: removing it would shift Delta, DeltaV2
			/// and BidAsk down by one.
			/// </summary>
			[Obsolete, Browsable(false)]
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(Time))]
			Time,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(Delta))]
			Delta,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(DeltaV2))]
			DeltaV2,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "BidAndAsk")]
			BidAsk
		}

		/// <summary>
		/// Whether TPO periods are colored each differently or all the same. EachDifferent is
		/// member 0 and the starting value of _tpoColorMode.
		/// </summary>
		public enum TPOColorModes
		{
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "EachDifferent")]
			EachDifferent,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "SameColor")]
			SameColor
		}

		/// <summary>
		/// What the indicator renders, chosen through TPOMode. VolumeProfile is member 0 and
		/// therefore the starting value of _tpoMode.
		/// </summary>
		public enum TPOModes
		{
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Profile")]
			VolumeProfile,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "TPO")]
			TPO,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "TPOAndVolumeProfile")]
			Both,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "ProfileOverTPO")]
			ProfileOverTPO
		}

		/// <summary>
		/// Drawing choices for the TPO value area, used by ValueAreaVisualMode. The field starts at
		/// Hide, but the constructor switches it to Lines.
		/// </summary>
		public enum ValueAreaVisualModes
		{
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Area")]
			Area,

			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Lines")]
			Lines,

			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Hide")]
			Hide,

			// names the chart renderer (033) reads
			Simple
		}

		/// <summary>
		/// Fill type for the profile value area. The numbers are explicit: None is 3 while Lines is
		/// 0, so an unset _valueAreaType means Lines, not None, and ShowValueArea starts out true.
		/// </summary>
		[Serializable]
		public enum ValueAreaVisualizationTypes
		{
			/// <summary>
			/// Order = 1 is set only on this member; the others carry no Order.
			/// </summary>
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "None", Order = 1)]
			None = 3,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Line")]
			Lines = 0,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Area")]
			Area = 1,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "LineAndArea")]
			LinesAndArea = 2
		}

		/// <summary>
		/// Histogram drawing style. The backing field is initialised to Solid rather than to member
		/// 0.
		/// </summary>
		[Serializable]
		public enum VisualMode
		{
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Bars")]
			Bars,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Solid")]
			Solid,
			[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Border")]
			Border,

			// names the chart renderer (033) reads
			Gradient
		}
		/// <summary>
		/// Option fields without initializers start at false or at member 0 of their enum; for
		/// example _valueAreaType starts at Lines and _tpoMode at VolumeProfile.
		/// </summary>
		bool _splitPeriods;
		bool _extendLinesTillStartOfNextProfile;
		bool _showSinglePrints;
		bool _extendSinglePrints;
		bool _showLabelsOfFinishedLines;
		bool _showInitialBalance;
		bool _highlightOpen;
		bool _highlightClose;
		bool _gradient;
		bool _extendTPOValueArea;
		bool extendTPOPoc;
		/// <summary>
		/// Backs CustomProportion, whose setter keeps it at 0 or above.
		/// </summary>
		int _fixedInterval;
		MaxLevelType _maxLevelType;
		ValueAreaVisualizationTypes _valueAreaType;
		bool _showGrid;
		bool _showValues;
		bool _autoProportion;
		ProfileType _profileType;
		bool _extendLines;
		/// <summary>
		/// Filter bounds exposed as MinFilter and MaxFilter; both setters store the decimal as
		/// given, including negative values.
		/// </summary>
		decimal _minFilter;
		decimal _maxFilter;
		bool _useFilter;
		bool _fullLine;
		bool _showPeriodSummary;
		bool _extendMaximumLevel;
		bool _extendValueArea;
		TPOModes _tpoMode;
		TPOColorModes _tpoColorMode;
		DrawingModes _drawingMode;
		bool _showMaxLevelValue;
		bool _showMaxLevelDate;
		CandleModes _candleMode;
		/// <summary>
		/// DataMember here applies only to the single declaration that follows, _maxLevelColor; the
		/// public color fields after it carry no attribute of their own.
		/// </summary>
		[DataMember]
		public System.Drawing.Color _maxLevelColor = System.Drawing.Color.Black;
		/// <summary>
		/// These System.Drawing.Color fields are the storage behind the WPF-typed color properties.
		/// Several initial values are replaced in the constructor; for example _areaColor is set
		/// transparent and _valueAreaColor is re-set through its setter with transparency level 9.
		/// </summary>
		public System.Drawing.Color _valueAreaColor = System.Drawing.Color.Gray;
		public System.Drawing.Color gridColor = System.Drawing.Color.FromArgb(50, 128, 128, 128);
		public System.Drawing.Color _color = System.Drawing.Color.FromArgb(125, 41, 98, 255);
		public System.Drawing.Color _areaColor = System.Drawing.Color.FromArgb(25, 30, 144, 255);
		public System.Drawing.Color _textcolor = System.Drawing.Color.Gray;
		public System.Drawing.Color _linesColor = System.Drawing.Color.CornflowerBlue;
		System.Drawing.Color singlePrintsColor = System.Drawing.Color.LightBlue;
		System.Drawing.Color tpoSinglePrintsTextColor = System.Drawing.Color.Black;
		/// <summary>
		/// The width defaults already satisfy their setters' lower bounds: candleWidth 16 is at
		/// least 3 and borderWidth 3 is at least 1.
		/// </summary>
		int borderWidth = 3;
		int candleWidth = 16;
		System.Drawing.Color border = System.Drawing.Color.Gray;
		System.Drawing.Color upCandleColor = System.Drawing.Color.Lime;
		System.Drawing.Color dnCandleColor = System.Drawing.Color.Maroon;
		/// <summary>
		/// initialBalanceStartPeriod 1 and initialBalanceRange 2 both meet the minimum of 1 that
		/// their setters enforce.
		/// </summary>
		int initialBalanceStartPeriod = 1;
		System.Drawing.Color _highlightColor = System.Drawing.Color.Red;
		System.Drawing.Color highlightCloseColor = System.Drawing.Color.Red;
		VisualMode _visualizationMode = VisualMode.Solid;
		/// <summary>
		/// Default custom times are 08:30 and 15:15. The BeginTime and EndTime setters accept any
		/// TimeSpan and do not compare the two.
		/// </summary>
		TimeSpan beginTime = new TimeSpan(8, 30, 0);
		TimeSpan endTime = new TimeSpan(15, 15, 0);
		int initialBalanceRange = 2;
		System.Drawing.Color initialBalanceColor = System.Drawing.Color.Yellow;
		int initialBalanceWidth = 5;
		System.Drawing.Color _bidColor = System.Drawing.Color.FromArgb(125, 255, 0, 0);
		System.Drawing.Color _askColor = System.Drawing.Color.FromArgb(125, 0, 255, 0);
		/// <summary>
		/// valueAreaOpacility and maxLevelOpacility are levels on a 0 to 10 scale, kept in range by
		/// their setters and reapplied to _valueAreaColor and _linesColor respectively.
		/// </summary>
		int valueAreaOpacility = 9;
		bool _onTop = true;
		MarketProfiliesPeriod _period = MarketProfiliesPeriod.Daily;
		System.Drawing.Color filterColor = System.Drawing.Color.FromArgb(88, 220, 20, 60);
		/// <summary>
		/// Starts at BottomRight while _showPeriodSummary starts false; the two are tied together
		/// only when one of their properties is set.
		/// </summary>
		Location cumulativeVauesLocation = Location.BottomRight;
		bool _showMaximumLevel = true;
		int maxLevelOpacility = 5;
		int _timePeriod = 30;
		/// <summary>
		/// Marker characters for TPO. The TPOChars setter leaves this unchanged when given an empty
		/// string.
		/// </summary>
		string tpoChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		/// <summary>
		/// Rows-per-price scale starts at 1, the lowest value the Scale setter allows.
		/// </summary>
		int scale = 1;
		System.Drawing.Color markerLetters = System.Drawing.Color.Gray;
		System.Drawing.Color _tpopocColor = System.Drawing.Color.BlueViolet;
		bool _showTPOpoc = true;
		ValueAreaVisualModes valueAreaVisualMode = ValueAreaVisualModes.Hide;
		System.Drawing.Color _tpovaColor = System.Drawing.Color.Orange;
		/// <summary>
		/// Starts at 10; MinimumLitterWidth keeps it at 3 or above.
		/// </summary>
		int minimumLitterWidth = 10;
		/// <summary>
		/// Default TPO palette. Because it is a ColorsList, edits to it raise change events once
		/// SubscribeToChangeColors has run.
		/// </summary>
		ColorsList _colors = new ColorsList
		{
			System.Windows.Media.Color.FromRgb(255, 1, 0),
			System.Windows.Media.Color.FromRgb(254, 22, 0),
			System.Windows.Media.Color.FromRgb(254, 43, 0),
			System.Windows.Media.Color.FromRgb(254, 65, 1),
			System.Windows.Media.Color.FromRgb(254, 85, 0),
			System.Windows.Media.Color.FromRgb(254, 106, 0),
			System.Windows.Media.Color.FromRgb(254, 126, 0),
			System.Windows.Media.Color.FromRgb(254, 148, 0),
			System.Windows.Media.Color.FromRgb(254, 169, 0),
			System.Windows.Media.Color.FromRgb(253, 190, 0),
			System.Windows.Media.Color.FromRgb(252, 205, 1),
			System.Windows.Media.Color.FromRgb(247, 209, 0),
			System.Windows.Media.Color.FromRgb(244, 215, 1),
			System.Windows.Media.Color.FromRgb(239, 221, 0),
			System.Windows.Media.Color.FromRgb(238, 226, 0),
			System.Windows.Media.Color.FromRgb(233, 231, 0),
			System.Windows.Media.Color.FromRgb(223, 238, 1),
			System.Windows.Media.Color.FromRgb(224, 242, 0),
			System.Windows.Media.Color.FromRgb(255, 247, 0),
			System.Windows.Media.Color.FromRgb(217, 252, 0),
			System.Windows.Media.Color.FromRgb(208, 254, 5),
			System.Windows.Media.Color.FromRgb(196, 254, 11),
			System.Windows.Media.Color.FromRgb(185, 254, 16),
			System.Windows.Media.Color.FromRgb(173, 254, 25),
			System.Windows.Media.Color.FromRgb(162, 254, 31),
			System.Windows.Media.Color.FromRgb(150, 254, 35),
			System.Windows.Media.Color.FromRgb(140, 254, 44),
			System.Windows.Media.Color.FromRgb(129, 254, 49),
			System.Windows.Media.Color.FromRgb(117, 253, 55),
			System.Windows.Media.Color.FromRgb(105, 254, 64),
			System.Windows.Media.Color.FromRgb(94, 250, 78),
			System.Windows.Media.Color.FromRgb(83, 246, 91),
			System.Windows.Media.Color.FromRgb(72, 244, 108),
			System.Windows.Media.Color.FromRgb(59, 241, 122),
			System.Windows.Media.Color.FromRgb(49, 238, 135),
			System.Windows.Media.Color.FromRgb(38, 234, 150),
			System.Windows.Media.Color.FromRgb(26, 231, 164),
			System.Windows.Media.Color.FromRgb(16, 228, 178),
			System.Windows.Media.Color.FromRgb(4, 225, 192)
		};
		/// <summary>
		/// Read and written by TPOPOCTextColor, and profilePOCDescription below by
		/// TPOPOCDescription.
		/// </summary>
		System.Drawing.Color _profilePocColor = System.Drawing.Color.LightBlue;
		System.Drawing.Color _tpoValueAreaTextColor = System.Drawing.Color.LightBlue;
		string profilePOCDescription = "POC";
		string tpoVAHDescription = "VAH";
		string tpoVALDescription = "VAL";
		/// <summary>
		/// Labels for the profile value-area lines, exposed as VAHDescription and VALDescription;
		/// the TPO labels above are exposed by TPOVAHDescription and TPOVALDescription.
		/// </summary>
		string profileVAHDescription = "VAH";
		string profileVALDescription = "VAL";
		System.Drawing.Color _valueAreaTextColor = System.Drawing.Color.LightBlue;
		/// <summary>
		/// Initialised to Max, but the constructor replaces it with Bid+Ask.
		/// </summary>
		string _maxLevelDescription = "Max";
		System.Drawing.Color _summaryTextColor = System.Drawing.Color.LightBlue;
		/// <summary>
		/// Hot keys for this indicator, Key.S by default. HotKeys returns this array itself, so a
		/// caller that changes its elements changes the stored keys.
		/// </summary>
		Key[] hotKeys = new Key[] { Key.S };
		/// <summary>
		/// Runs after all field initializers, so each assignment here overrides a field default.
		/// The assignments go through the property setters, so their rules apply: LinesColor gets
		/// transparency level 5 from maxLevelOpacility, ValueAreaColor gets level 9 from
		/// valueAreaOpacility, and every one of these assignments also calls CreateEvent.
		/// </summary>
		public MarketProfiliesSettings()
		{
			// Marks these settings as not supporting spread charts.
			this.IsSupportedSpreadCharts = false;

			// Attaches to the default palette before anything else, so any later edit of its
			// contents raises CreateEvent.
			this.SubscribeToChangeColors();

			// Replaces the field initializer so the area fill starts fully transparent.
			this.AreaColor = System.Drawing.Color.Transparent.To();
			// Bid and ask colors get SetTransparency(5) before conversion, a different call from
			// the SetTransparencyLevel used inside the lines and value-area setters.
			this.BidColor = OBVENO.Indicators.Drawing.DefaultColors.Red.SetTransparency(5).To();
			this.AskColor = OBVENO.Indicators.Drawing.DefaultColors.Blue.SetTransparency(5).To();
			this.ValuesColor = OBVENO.Indicators.Drawing.DefaultColors.Silver.To();
			this.LinesColor = OBVENO.Indicators.Drawing.DefaultColors.Gray.To();

			this.MaxLevelColor = OBVENO.Indicators.Drawing.DefaultColors.Gray.To();
			// Overrides the Max initializer of _maxLevelDescription.
			this.MaxLevelDescription = "Bid+Ask";
			this.ValueAreaColor = OBVENO.Indicators.Drawing.DefaultColors.Gray.To();
			this.ValueAreTextColor = OBVENO.Indicators.Drawing.DefaultColors.Gray.To();

			this.UpCandleColor = OBVENO.Indicators.Drawing.DefaultColors.Green.To();
			this.DnCandleColor = OBVENO.Indicators.Drawing.DefaultColors.Red.To();
			this.FilterColor = OBVENO.Indicators.Drawing.DefaultColors.Navy.To();
			this.InitialBalanceColor = OBVENO.Indicators.Drawing.DefaultColors.Orange.To();
			this.SummaryTextColor = OBVENO.Indicators.Drawing.DefaultColors.Gray.To();
			this.TPOPOCDescription = "POC";
			this.TPOVAHDescription = "VAH";
			this.TPOVALDescription = "VAL";

			this.TPOPocColor = OBVENO.Indicators.Drawing.DefaultColors.Gray.To();
			this.TPOPOCTextColor = OBVENO.Indicators.Drawing.DefaultColors.Gray.To();

			// The field holds Hide at this point, so the setter's equality check lets Lines
			// through and the change raises an event.
			this.ValueAreaVisualMode = ValueAreaVisualModes.Lines;
			this.TPOVAColor = OBVENO.Indicators.Drawing.DefaultColors.Gray.To();
			this.TPOValueAreTextColor = OBVENO.Indicators.Drawing.DefaultColors.Gray.To();
		}

		/// <summary>
		/// Pattern used by most properties below: the getter returns the backing field, and the
		/// setter stores the value, after any clamp, and then calls CreateEvent.
		/// </summary>
		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Common", Name = "Mode", Order = 10)]
		public TPOModes TPOMode
		{
			get => this._tpoMode;
			set
			{
				this._tpoMode = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Common", Name = nameof(Strings.ExternalPeriod), Order = 20, Description = nameof(Strings.Intervalinminutes))]
		public MarketProfiliesPeriod Period
		{
			get => this._period;
			set
			{
				this._period = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Common", Name = nameof(Strings.CustomBeginTime), Order = 30, Description = nameof(Strings.CustomTimeDescription))]
		public TimeSpan BeginTime
		{
			get => this.beginTime;
			set
			{
				this.beginTime = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Common", Name = nameof(Strings.CustomEndTime), Order = 40, Description = nameof(Strings.CustomTimeDescription))]
		public TimeSpan EndTime
		{
			get => this.endTime;
			set
			{
				this.endTime = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Common", Name = nameof(Strings.ExtendLinesTillStartOfNextProfile), Order = 50)]
		public bool ExtendLinesTillStartOfNextProfile
		{
			get => this._extendLinesTillStartOfNextProfile;
			set
			{
				this._extendLinesTillStartOfNextProfile = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Common", Name = nameof(Strings.ShowLabelsOfFinishedLines), Order = 60)]
		public bool ShowLabelsOfFinishedLines
		{
			get => this._showLabelsOfFinishedLines;
			set
			{
				this._showLabelsOfFinishedLines = value;
				this.CreateEvent();
			}
		}

		/// <summary>
		/// Converts on both sides: the getter turns the stored System.Drawing.Color into a WPF
		/// color and the setter converts back, so the grid edits a WPF color while the field stays
		/// a System.Drawing.Color.
		/// </summary>
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Common", Name = nameof(Strings.AreaColor), Order = 65)]
		public System.Windows.Media.Color AreaColor
		{
			get => this._areaColor.To();
			set
			{
				this._areaColor = value.To();
				this.CreateEvent();
			}
		}

		/// <summary>
		/// Exposed under the name Type but backed by _profileType; the grid label comes from the
		/// HistogrammType resource key.
		/// </summary>
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Profile", Name = nameof(Strings.HistogrammType), Order = 70)]
		public ProfileType Type
		{
			get => this._profileType;
			set
			{
				this._profileType = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Profile", Name = nameof(Strings.ExtendLines), Order = 75)]
		public bool ExtendLines
		{
			get => this._extendLines;
			set
			{
				this._extendLines = value;
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Profile", Name = nameof(Strings.AutoProportion), Order = 80)]
		public bool AutoProportion
		{
			get => this._autoProportion;
			set
			{
				this._autoProportion = value;
				this.CreateEvent();
			}
		}

		/// <summary>
		/// Negative input is raised to 0 before storing in _fixedInterval: -5 is stored as 0, while
		/// 250 is kept as 250.
		/// </summary>
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Profile", Name = nameof(Strings.CustomProportion), Order = 90, Description = nameof(Strings.CustomProportioninlots))]
		public int CustomProportion
		{
			get => this._fixedInterval;
			set
			{
				this._fixedInterval = Math.Max(value, 0);
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "ColorsProfile", Name = nameof(Strings.ProfileColor), Order = 100)]
		public System.Windows.Media.Color Color
		{
			get => this._color.To();
			set
			{
				this._color = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "ColorsProfile", Name = nameof(Strings.Bid), Order = 120)]
		public System.Windows.Media.Color BidColor
		{
			get => this._bidColor.To();
			set
			{
				this._bidColor = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "ColorsProfile", Name = nameof(Strings.Ask), Order = 130)]
		public System.Windows.Media.Color AskColor
		{
			get => this._askColor.To();
			set
			{
				this._askColor = value.To();
				this.CreateEvent();
			}
		}

		/// <summary>
		/// Hidden from the property grid by Browsable(false), but code can still set it and trigger
		/// CreateEvent.
		/// </summary>
		[Browsable(false)]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "ColorsProfile", Name = nameof(Strings.ShowText), Order = 180)]
		public bool ShowValues
		{
			get => this._showValues;
			set
			{
				this._showValues = value;
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "ColorsProfile", Name = nameof(Strings.TextColorProfile), Order = 190)]
		public System.Windows.Media.Color ValuesColor
		{
			get => this._textcolor.To();
			set
			{
				this._textcolor = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "ColorsProfile", Name = nameof(Strings.VisualizationMode), Order = 200)]
		public VisualMode VisualizationMode
		{
			get => this._visualizationMode;
			set
			{
				this._visualizationMode = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "ColorsProfile", Name = nameof(Strings.Gradient), Order = 210, Description = nameof(Strings.GradientDescription))]
		public bool Gradient
		{
			get => this._gradient;
			set
			{
				this._gradient = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MaxLevelProfile", Name = nameof(Strings.Show), Order = 220)]
		public bool ShowMaximumLevel
		{
			get => this._showMaximumLevel;
			set
			{
				this._showMaximumLevel = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MaxLevelProfile", Name = nameof(Strings.Type), Order = 230)]
		public MaxLevelType MaxLeveltype
		{
			get => this._maxLevelType;
			set
			{
				this._maxLevelType = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MaxLevelProfile", Name = nameof(Strings.ExtendMaximumLevel), Order = 240)]
		public bool ExtendMaximumLevel
		{
			get => this._extendMaximumLevel;
			set
			{
				this._extendMaximumLevel = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MaxLevelProfile", Name = nameof(Strings.MaxLevelColor), Order = 250)]
		public System.Windows.Media.Color LinesColor
		{
			get => this._linesColor.To();
			// The setter stores the new color with the current transparency level applied, so the
			// getter returns that adjusted color rather than the one passed in; with
			// maxLevelOpacility at 5, any assigned color is stored at level 5.
			set
			{
				this._linesColor = value.SetTransparencyLevel(this.maxLevelOpacility);
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MaxLevelProfile", Name = nameof(Strings.Transparency), Order = 260)]
		public int MaxLevelOpacility
		{
			get => this.maxLevelOpacility;
			set
			{
				this.maxLevelOpacility = Math.Min(Math.Max(value, 0), 10);
				this._linesColor = this._linesColor.SetTransparencyLevel(this.maxLevelOpacility);
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MaxLevelProfile", Name = nameof(Strings.TextColor), Order = 270)]
		public System.Windows.Media.Color MaxLevelColor
		{
			get => this._maxLevelColor.To();
			set
			{
				this._maxLevelColor = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MaxLevelProfile", Name = nameof(Strings.ShowValue), Order = 280)]
		public bool ShowMaxLevelValue
		{
			get => this._showMaxLevelValue;
			set
			{
				this._showMaxLevelValue = value;
				this.CreateEvent();
			}
		}
		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MaxLevelProfile", Name = nameof(Strings.ShowDate), Order = 285)]
		public bool ShowMaxLevelDate
		{
			get => this._showMaxLevelDate;
			set
			{
				this._showMaxLevelDate = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MaxLevelProfile", Name = nameof(Strings.Label), Order = 290)]
		public string MaxLevelDescription
		{
			get => this._maxLevelDescription;
			set
			{
				this._maxLevelDescription = value ?? string.Empty;
				this.CreateEvent();
			}
		}

		[Browsable(false)]
		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Value_AreaProfile", Name = nameof(Strings.ShowValueArea), Order = 300)]
		public bool ShowValueArea
		{
			get => this.ValueAreaVisualType != ValueAreaVisualizationTypes.None;
			set
			{
				if (!value)
				{
					this.ValueAreaVisualType = ValueAreaVisualizationTypes.None;
				}

				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Value_AreaProfile", Name = nameof(Strings.ExtendMaximumLevel), Order = 310)]
		public bool ExtendValueArea
		{
			get => this._extendValueArea;
			set
			{
				this._extendValueArea = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Value_AreaProfile", Name = nameof(Strings.FillType), Order = 320)]
		public ValueAreaVisualizationTypes ValueAreaVisualType
		{
			get => this._valueAreaType;
			set
			{
				this._valueAreaType = value;
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Value_AreaProfile", Name = nameof(Strings.Color), Order = 330)]
		public System.Windows.Media.Color ValueAreaColor
		{
			get => this._valueAreaColor.To();
			set
			{
				this._valueAreaColor = value.SetTransparencyLevel(this.valueAreaOpacility);
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Value_AreaProfile", Name = nameof(Strings.ValueAreaTransparency), Order = 340)]
		public int ValueAreaOpacility
		{
			get => this.valueAreaOpacility;
			set
			{
				this.valueAreaOpacility = Math.Min(Math.Max(value, 0), 10);
				this._valueAreaColor = this._valueAreaColor.SetTransparencyLevel(this.valueAreaOpacility);
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Value_AreaProfile", Name = nameof(Strings.TextColor), Order = 350)]
		public System.Windows.Media.Color ValueAreTextColor
		{
			get => this._valueAreaTextColor.To();
			set
			{
				this._valueAreaTextColor = value.To();
				this.CreateEvent();
			}
		}
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Value_AreaProfile", Name = nameof(Strings.VAHLabel), Order = 360)]
		public string VAHDescription
		{
			get => this.profileVAHDescription;
			set
			{
				this.profileVAHDescription = value ?? string.Empty;
				this.CreateEvent();
			}
		}
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Value_AreaProfile", Name = nameof(Strings.VALLabel), Order = 370)]
		public string VALDescription
		{
			get => this.profileVALDescription;
			set
			{
				this.profileVALDescription = value ?? string.Empty;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPO", Name = nameof(Strings.TPOChars), Order = 380)]
		public string TPOChars
		{
			get => this.tpoChars;
			set
			{
				if (value.Length == 0)
				{
					return;
				}
				this.tpoChars = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPO", Name = nameof(Strings.PricesPerRow), Order = 390)]
		public int Scale
		{
			get => this.scale;
			set
			{
				this.scale = Math.Max(1, value);
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPO", Name = nameof(Strings.MarkerLetters), Order = 400)]
		public System.Windows.Media.Color MarkerLetters
		{
			get => this.markerLetters.To();
			set
			{
				this.markerLetters = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPO", Name = nameof(Strings.TPOColorMode), Order = 410)]
		public TPOColorModes TPOColorMode
		{
			get => this._tpoColorMode;
			set
			{
				this._tpoColorMode = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[JsonProperty("Colors", ObjectCreationHandling = ObjectCreationHandling.Replace)]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPO", Name = nameof(Strings.Colors), Order = 420)]
		public ColorsList Colors
		{
			get => this._colors;
			set
			{
				if (value == null)
					return;
				this._colors = value;
				this.SubscribeToChangeColors();
				this.CreateEvent();
			}
		}

		/// <summary>
		/// Attaches ColorsCollectionChanged to whichever list _colors holds now. Each call adds
		/// another handler, so calling it twice on the same list makes each change raise
		/// CreateEvent twice.
		/// </summary>
		public void SubscribeToChangeColors()
		{
			this._colors.CollectionChanged += this.ColorsCollectionChanged;
		}

		/// <summary>
		/// Forwards any add, remove, replace, move or reset on the palette as a settings change;
		/// the event arguments are not inspected.
		/// </summary>
		void ColorsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			this.CreateEvent();
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPO", Name = nameof(Strings.MinimumLitterWidth), Order = 430)]
		public int MinimumLitterWidth
		{
			get => this.minimumLitterWidth;
			set
			{
				this.minimumLitterWidth = Math.Max(3, value);
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPO", Name = nameof(Strings.DrawingMode), Order = 440)]
		public DrawingModes DrawingMode
		{
			get => this._drawingMode;
			set
			{
				this._drawingMode = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "SubPeriods", Name = nameof(Strings.SubPeriod), Order = 450)]
		public int TimePeriod
		{
			get => this._timePeriod;
			set
			{
				this._timePeriod = Math.Max(1, value);
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "SubPeriods", Name = nameof(Strings.SplitPeriods), Order = 460)]
		public bool SplitPeriods
		{
			get => this._splitPeriods;
			set
			{
				this._splitPeriods = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "SubPeriods", Name = nameof(Strings.HighlightOpens), Order = 470)]
		public bool HighlightEveryOpen
		{
			get => this._highlightOpen;
			set
			{
				this._highlightOpen = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "SubPeriods", Name = nameof(Strings.HighlightsOpenColor), Order = 475)]
		public System.Windows.Media.Color HighlightColor
		{
			get => this._highlightColor.To();
			set
			{
				this._highlightColor = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "SubPeriods", Name = nameof(Strings.HighlightCloses), Order = 480)]
		public bool HighlightEveryClose
		{
			get => this._highlightClose;
			set
			{
				this._highlightClose = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "SubPeriods", Name = nameof(Strings.HighlightsCloseColor), Order = 483)]
		public System.Windows.Media.Color HighlightCloseColor
		{
			get => this.highlightCloseColor.To();
			set
			{
				this.highlightCloseColor = value.To();
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "SubPeriods", Name = nameof(Strings.HotKey), Order = 485)]
		public Key[] HotKeys
		{
			get => this.hotKeys;
			set => this.hotKeys = value;
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPOPoc", Name = nameof(Strings.ShowTPOPoc), Order = 490)]
		public bool ShowTPOPoc
		{
			get => this._showTPOpoc;
			set
			{
				this._showTPOpoc = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPOPoc", Name = nameof(Strings.TPOPocColor), Order = 500)]
		public System.Windows.Media.Color TPOPocColor
		{
			get => this._tpopocColor.To();
			set
			{
				this._tpopocColor = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPOPoc", Name = nameof(Strings.ExtendPoc), Order = 510)]
		public bool ExtendTPOPoc
		{
			get => this.extendTPOPoc;
			set
			{
				this.extendTPOPoc = value;
				this.CreateEvent();
			}
		}



		/// <summary>
		/// Backed by _profilePocColor; TPOPOCDescription below is likewise backed by
		/// profilePOCDescription.
		/// </summary>
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPOPoc", Name = nameof(Strings.TextColor), Order = 520)]
		public System.Windows.Media.Color TPOPOCTextColor
		{
			get => this._profilePocColor.To();
			set
			{
				this._profilePocColor = value.To();
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPOPoc", Name = nameof(Strings.Label), Order = 530)]
		public string TPOPOCDescription
		{
			get => this.profilePOCDescription;
			set
			{
				this.profilePOCDescription = value ?? string.Empty;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPOValueArea", Name = nameof(Strings.ValueAreaVisualMode), Order = 540)]
		public ValueAreaVisualModes ValueAreaVisualMode
		{
			get => this.valueAreaVisualMode;
			set
			{
				if (this.valueAreaVisualMode == value)
					return;

				this.valueAreaVisualMode = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPOValueArea", Name = nameof(Strings.TPOVAColor), Order = 550)]
		public System.Windows.Media.Color TPOVAColor
		{
			get => this._tpovaColor.To();
			set
			{
				this._tpovaColor = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPOValueArea", Name = nameof(Strings.ExtendValueArea), Order = 560)]
		public bool ExtendTPOValueArea
		{
			get => this._extendTPOValueArea;
			set
			{
				this._extendTPOValueArea = value;
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPOValueArea", Name = nameof(Strings.TextColor), Order = 570)]
		public System.Windows.Media.Color TPOValueAreTextColor
		{
			get => this._tpoValueAreaTextColor.To();
			set
			{
				this._tpoValueAreaTextColor = value.To();
				this.CreateEvent();
			}
		}
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPOValueArea", Name = nameof(Strings.VAHLabel), Order = 580)]
		public string TPOVAHDescription
		{
			get => this.tpoVAHDescription;
			set
			{
				this.tpoVAHDescription = value ?? string.Empty;
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "TPOValueArea", Name = nameof(Strings.VALLabel), Order = 590)]
		public string TPOVALDescription
		{
			get => this.tpoVALDescription;
			set
			{
				this.tpoVALDescription = value ?? string.Empty;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "SinglePrints", Name = nameof(Strings.Show), Order = 600)]
		public bool ShowSinglePrints
		{
			get => this._showSinglePrints;
			set
			{
				this._showSinglePrints = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "SinglePrints", Name = nameof(Strings.Extend), Order = 610)]
		public bool ExtendSinglePrints
		{
			get => this._extendSinglePrints;
			set
			{
				this._extendSinglePrints = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "SinglePrints", Name = nameof(Strings.Color), Order = 620)]
		public System.Windows.Media.Color SinglePrintsColor
		{
			get => this.singlePrintsColor.To();
			set
			{
				this.singlePrintsColor = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "SinglePrints", Name = nameof(Strings.TextColor), Order = 630)]
		public System.Windows.Media.Color TPOSinglePrintsTextColor
		{
			get => this.tpoSinglePrintsTextColor.To();
			set
			{
				this.tpoSinglePrintsTextColor = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "InitialBalance", Name = nameof(Strings.Show), Order = 630)]
		public bool ShowInitialBalance
		{
			get => this._showInitialBalance;
			set
			{
				this._showInitialBalance = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "InitialBalance", Name = nameof(Strings.InitialBalanceStartPeriod), Description = nameof(Strings.InitialBalanceStartPeriodDescription), Order = 635)]
		public int InitialBalanceStartPeriod
		{
			get => this.initialBalanceStartPeriod;
			set
			{
				this.initialBalanceStartPeriod = Math.Max(1, value);
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "InitialBalance", Name = nameof(Strings.InitialBalanceRange), Order = 640)]
		public int InitialBalanceRange
		{
			get => this.initialBalanceRange;
			set
			{
				this.initialBalanceRange = Math.Max(1, value);
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "InitialBalance", Name = nameof(Strings.Color), Order = 650)]
		public System.Windows.Media.Color InitialBalanceColor
		{
			get => this.initialBalanceColor.To();
			set
			{
				this.initialBalanceColor = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "InitialBalance", Name = nameof(Strings.Width), Order = 660)]
		public int InitialBalanceWidth
		{
			get => this.initialBalanceWidth;
			set
			{
				this.initialBalanceWidth = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "CandleBar", Name = nameof(Strings.Mode), Order = 670)]
		public CandleModes CandleMode
		{
			get => this._candleMode;
			set
			{
				this._candleMode = value;
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "CandleBar", Name = nameof(Strings.Width), Order = 680)]
		public int CandleWidth
		{
			get => this.candleWidth;
			set
			{
				this.candleWidth = Math.Max(value, 3);
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "CandleBar", Name = nameof(Strings.Border), Order = 690)]
		public System.Windows.Media.Color Border
		{
			get => this.border.To();
			set
			{
				this.border = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "CandleBar", Name = nameof(Strings.BorderWidth), Order = 700)]
		public int BorderWidth
		{
			get => this.borderWidth;
			set
			{
				this.borderWidth = Math.Max(value, 1);
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "CandleBar", Name = nameof(Strings.UpCandle), Order = 710)]
		public System.Windows.Media.Color UpCandleColor
		{
			get => this.upCandleColor.To();
			set
			{
				this.upCandleColor = value.To();
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "CandleBar", Name = nameof(Strings.DnCandle), Order = 720)]
		public System.Windows.Media.Color DnCandleColor
		{
			get => this.dnCandleColor.To();
			set
			{
				this.dnCandleColor = value.To();
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Grid", Name = nameof(Strings.Show), Order = 725)]
		public bool ShowGrid
		{
			get => this._showGrid;
			set
			{
				this._showGrid = value;
				this.CreateEvent();
			}

		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Grid", Name = nameof(Strings.Color), Order = 727)]
		public System.Windows.Media.Color GridColor
		{
			get => this.gridColor.To();
			set
			{
				this.gridColor = value.To();
				this.CreateEvent();
			}
		}

		[Browsable(false)]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "CumulativeValues", Name = nameof(Strings.ShowCumulativeValues), Order = 730)]
		public bool ShowCumulativeVaues
		{
			get => this._showPeriodSummary;
			set
			{
				this._showPeriodSummary = value;
				if (!value)
				{
					this.CumulativeVauesLocation = Location.Hide;
				}
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "CumulativeValues", Name = nameof(Strings.CumulativeValues), Order = 740)]
		public Location CumulativeVauesLocation
		{
			get => this.cumulativeVauesLocation;
			set
			{
				this.cumulativeVauesLocation = value;
				if (this.cumulativeVauesLocation != Location.Hide)
				{
					this._showPeriodSummary = true;
				}
				this.CreateEvent();
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "CumulativeValues", Name = nameof(Strings.TextColor), Order = 750)]
		public System.Windows.Media.Color SummaryTextColor
		{
			get => this._summaryTextColor.To();
			set
			{
				this._summaryTextColor = value.To();
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Filter", Name = nameof(Strings.Enabled), Order = 760)]
		public bool UseFilter
		{
			get => this._useFilter;
			set
			{
				this._useFilter = value;
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Filter", Name = nameof(Strings.Minimum), Order = 770)]
		public decimal MinFilter
		{
			get => this._minFilter;
			set
			{
				this._minFilter = value;
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Filter", Name = nameof(Strings.Maximum), Order = 780)]
		public decimal MaxFilter
		{
			get => this._maxFilter;
			set
			{
				this._maxFilter = value;
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Filter", Name = nameof(Strings.Color), Order = 790)]
		public System.Windows.Media.Color FilterColor
		{
			get => this.filterColor.To();
			set
			{
				this.filterColor = value.To();
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "Filter", Name = nameof(Strings.FullLines), Order = 800)]
		public bool FullLine
		{
			get => this._fullLine;
			set
			{
				this._fullLine = value;
				this.CreateEvent();
			}
		}

		[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "IndOnTop", Name = nameof(Strings.IndOnTop), Order = 99999999)]
		public bool OnTop
		{
			get => this._onTop;
			set
			{
				this._onTop = value;
				this.CreateEvent();
			}
		}

		/// <summary>
		/// Builds a new Panel on each call, drawn over the price chart with custom drawing, holding
		/// a new Clusters.MarketProfile that receives this settings object and the chart.
		/// </summary>
		public override Panel GetPanel(IChartCore chartBox) => new()
		{
			OverlayOnPrice = true,
			CustomDrawing = true,
			Indicator = new Clusters.MarketProfile(this, chartBox)
		};

		/// <summary>
		/// Returns the same fixed name whatever the options hold.
		/// </summary>
		public override string ToString() => "Market Profiles";
	}
}
