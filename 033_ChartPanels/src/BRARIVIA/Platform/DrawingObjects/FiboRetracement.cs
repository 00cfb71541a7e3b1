/*
 * Draws a two-anchor retracement tool on a chart: an anchor line between two (bar, price) points,
 * and up to twelve horizontal level lines placed at percentages of the price span between them,
 * each with its own color, width, dash style, visibility and label. Placement runs through the
 * mouse handlers. A left click while IsUnderCursor pins both anchors, mouse moves drag the second
 * anchor until the next left click, and later presses on a handle or on the line move one anchor
 * or both. OnRender calls DrawRetracement, which stores pixel coordinates, clip bounds and the
 * line's slope and intercept in fields. HitTest, GetHitDistance, GetCursor and DrawHandles read
 * those fields, so they reflect the most recent render. Bar times are saved with the anchors and
 * turned back into bar indices when a chart is attached.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using SyveFen.Indicators.other;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using StdCursor = BRARIVIA.Rendering.StdCursor;
using System.ComponentModel.DataAnnotations;
using CommonExtensions = System.Windows.Media.Imaging.CommonExtensions;
namespace BRARIVIA.Platform.DrawingObjects {
	/// <summary>
	/// Serialized through data contracts, so only members marked DataMember are written: the
	/// settings, plus the anchor times, prices and bar positions. The pixel fields below are
	/// rebuilt on each render.
	/// </summary>
	[DataContract]
	[ChartKind(1)]
	[MarketKind(0)]
	internal class FiboRetracement : DrawingObject {
		/// <summary>
		/// Per-level line colors. Levels 3, 4, 6 and 7 default to a half-transparent gray (alpha
		/// 0x80), and the others to DodgerBlue.
		/// </summary>
		private Color color1 = System.Drawing.Color.DodgerBlue;
		private Color color10 = System.Drawing.Color.DodgerBlue;
		private Color color11 = System.Drawing.Color.DodgerBlue;
		private Color color12 = System.Drawing.Color.DodgerBlue;
		private Color color2 = System.Drawing.Color.DodgerBlue;
		private Color color3 = System.Drawing.Color.FromArgb(0x80, 0x80, 0x80, 0x80);
		private Color color4 = System.Drawing.Color.FromArgb(0x80, 0x80, 0x80, 0x80);
		private Color color5 = System.Drawing.Color.DodgerBlue;
		private Color color6 = System.Drawing.Color.FromArgb(0x80, 0x80, 0x80, 0x80);
		private Color color7 = System.Drawing.Color.FromArgb(0x80, 0x80, 0x80, 0x80);

		private Color color8 = System.Drawing.Color.DodgerBlue;
		private Color color9 = System.Drawing.Color.DodgerBlue;
		/// <summary>
		/// Slope and intercept of the anchor line in pixel space (y = lineSlope * x +
		/// lineIntercept). DrawRetracement caches them, and HitTest and GetHitDistance read them
		/// between renders.
		/// </summary>
		private double lineIntercept;
		private double lineSlope;
		/// <summary>
		/// Right, bottom and top pixel bounds of the drawing area. DrawRetracement sets them from
		/// the panel rectangle or, without a panel, from the chart area; DrawLevel and DrawHandles
		/// clip against them.
		/// </summary>
		private int clipRight;
		private int clipBottom;
		private int clipTop;
		/// <summary>
		/// Bar index and price under the mouse at the previous step of a whole-line drag.
		/// ProcessMouseMove shifts both anchors by the change since then and then overwrites these
		/// values.
		/// </summary>
		private int dragBar;
		private double dragPrice;
		/// <summary>
		/// Pixel rectangles around the two anchors and their midpoint, rebuilt on every render;
		/// HitTest checks the first two.
		/// </summary>
		private Rectangle firstHandle;
		private Rectangle secondHandle;
		private Rectangle middleHandle;
		/// <summary>
		/// Dash style of the anchor line; style1 to style12 belong to the levels. All of them start
		/// at Solid, the enum's default value.
		/// </summary>
		private DashStyle lineStyle;
		private DashStyle style1;
		private DashStyle style10;
		private DashStyle style11;
		private DashStyle style12;
		private DashStyle style2;
		private DashStyle style3;
		private DashStyle style4;
		private DashStyle style5;
		private DashStyle style6;
		private DashStyle style7;
		private DashStyle style8;
		private DashStyle style9;
		/// <summary>
		/// Level line widths: levels 1, 5, 8, 9, 10, 11 and 12 start at 2 pixels, and the rest at
		/// 1.
		/// </summary>
		private int width1 = 2;
		private int width10 = 2;
		private int width11 = 2;
		private int width12 = 2;
		private int width2 = 1;
		private int width3 = 1;
		private int width4 = 1;
		private int width5 = 2;
		private int width6 = 1;
		private int width7 = 1;
		private int width8 = 2;
		private int width9 = 2;
		/// <summary>
		/// Pixel ends of the anchor line for the current render. DrawRetracement sets them from the
		/// anchors and DrawLevel reads them unclipped. The line clipping later moves them onto the
		/// clip bounds, and that is the state HitTest and DrawHandles then see.
		/// </summary>
		private int startX;
		private int endX;
		private int startY;
		private int endY;
		/// <summary>
		/// Arguments of the last left press, compared with the release position in ProcessMouseUp
		/// to tell a click from a drag.
		/// </summary>
		private RenderControlMouseEventArgs mouseDownArgs;
		protected Color lineColor = System.Drawing.Color.FromArgb(0x80, 0x80, 0x80, 0x80);
		protected int lineWidth = 1;

		/// <summary>
		/// True from the placing click until the next left click; while it is set, every mouse move
		/// puts the second anchor under the cursor.
		/// </summary>
		[DataMember] private bool _autoSetSecondPos;
		/// <summary>
		/// Bar times of the anchors, saved with the object so OnChartAttached can recompute
		/// FirstPos and SecondPos with GetBarIndex.
		/// </summary>
		[DataMember] public DateTime _firstTime;
		[DataMember] public DateTime _secondTime;
		/// <summary>
		/// Which part of the drawing the left button is holding; NONE when nothing is being
		/// dragged.
		/// </summary>
		[DataMember] public Selection _pressedElement = Selection.NONE;
		[DataMember] public double FirstPrice;
		/// <summary>
		/// Bar indices of the anchors; -1 until the object is placed.
		/// </summary>
		[DataMember] public int FirstPos = -1;
		[DataMember] public double SecondPrice;
		[DataMember] public int SecondPos = -1;

		/// <summary>
		/// The folder path comes from the embedded string table.
		/// </summary>
		public FiboRetracement(ChartViewModel chart) : base(chart) => folderPath = EmbeddedStringLoader.Lookup(1805320758);

		/// <summary>
		/// Where DrawLevel places each level's label: at the inner left or right end of the anchor
		/// span, at the extended line ends, or nowhere.
		/// </summary>
		public enum TextLocation {
			InsideLeft,

			InsideRight,

			ExtremeLeft,

			ExtremeRight,

			DoNotShow
		}

		/// <summary>
		/// Result of HitTest: FirstRect and SecondRect mean the handles of the stored first and
		/// second anchors, and Line means the anchor line itself.
		/// </summary>
		public enum Selection {
			FirstRect,

			SecondRect,

			NONE,

			Line,

			ThirdRect
		}

		#region Properties

		// Anchor line
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Anchorline),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color {
			get => lineColor.To();
			set => lineColor = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Anchorline),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width {
			get => lineWidth;
			// Values below 1 are raised to 1, so a zero or negative width from a property editor
			// still gives a visible pen; every level width setter does the same.
			set => lineWidth = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Anchorline),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style {
			get => lineStyle;
			set {
				// The object keeps no dash pattern, so a Custom style is turned into Solid before
				// it is stored; Style1 to Style12 follow the same rule.
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				lineStyle = value;
			}
		}

		/// <summary>
		/// Applies to every level. DoNotShow suppresses all labels, while the per-level ShowText
		/// flags hide single ones.
		/// </summary>
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Main),
			Name = nameof(Strings.TextLocation))]
		[DataMember]
		public TextLocation Textlocation { get; set; }

		/// <summary>
		/// When set, every level line starts at x 0 instead of at the leftmost anchor.
		/// </summary>
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Main),
			Name = nameof(Strings.ExtendLinesLeft))]
		[DataMember]
		public bool ExtendLinesLeft { get; set; }

		/// <summary>
		/// When set, every level line runs to the right edge of the chart area. DrawLevel then also
		/// keeps drawing levels whose anchors both lie left of x 0.
		/// </summary>
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Main),
			Name = nameof(Strings.ExtendLinesRight))]
		[DataMember]
		public bool ExtendLinesRight { get; set; }


		// Level_01
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_01),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color1 {
			get => color1.To();
			set => color1 = value.To();
		}

		/// <summary>
		/// DrawLevel receives this flag as hideText: when it is true, the level's label is not
		/// drawn, but the line still is. ShowText2 to ShowText12 behave the same way.
		/// </summary>
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_01),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_01),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width1 {
			get => width1;
			set => width1 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_01),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style1 {
			get => style1;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style1 = value;
			}
		}

		/// <summary>
		/// Percent of the anchor span: 0 places the level at the end anchor's price and 100 at the
		/// start anchor's. Other values are interpolated or extrapolated linearly; see DrawLevel.
		/// </summary>
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_01),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage1 { get; set; } = 100d;

		/// <summary>
		/// Levels 1 to 8 are shown by default and levels 9 to 12 are hidden. Level 8 defaults to 0
		/// percent, which puts it on the end anchor.
		/// </summary>
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_01),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show1 { get; set; } = true;

		// Level_02
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_02),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText2 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_02),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color2 {
			get => color2.To();
			set => color2 = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_02),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width2 {
			get => width2;
			set => width2 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_02),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style2 {
			get => style2;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style2 = value;
			}
		}

		/// <summary>
		/// Defaults to 200, so this level lies one full span past the start anchor: with start 110
		/// and end 100 it is drawn at 100 + 10 * 200 / 100 = 120.
		/// </summary>
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_02),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage2 { get; set; } = 200d;

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_02),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show2 { get; set; } = true;

		// Level_03
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_03),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText3 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_03),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color3 {
			get => color3.To();
			set => color3 = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_03),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width3 {
			get => width3;
			set => width3 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_03),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style3 {
			get => style3;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style3 = value;
			}
		}

		/// <summary>
		/// Levels 3 to 7 default to 23.6, 38.2, 50, 61.8 and 76.4 percent of the span.
		/// </summary>
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_03),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage3 { get; set; } = 23.6;

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_03),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show3 { get; set; } = true;

		// Level_04
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_04),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText4 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_04),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color4 {
			get => color4.To();
			set => color4 = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_04),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width4 {
			get => width4;
			set => width4 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_04),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style4 {
			get => style4;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style4 = value;
			}
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_04),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage4 { get; set; } = 38.2;

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_04),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show4 { get; set; } = true;

		// Level_05
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_05),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText5 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_05),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color5 {
			get => color5.To();
			set => color5 = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_05),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width5 {
			get => width5;
			set => width5 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_05),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style5 {
			get => style5;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style5 = value;
			}
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_05),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage5 { get; set; } = 50d;

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_05),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show5 { get; set; } = true;

		// Level_06
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_06),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText6 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_06),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color6 {
			get => color6.To();
			set => color6 = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_06),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width6 {
			get => width6;
			set => width6 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_06),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style6 {
			get => style6;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style6 = value;
			}
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_06),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage6 { get; set; } = 61.8;

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_06),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show6 { get; set; } = true;

		// Level_07
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_07),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText7 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_07),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color7 {
			get => color7.To();
			set => color7 = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_07),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width7 {
			get => width7;
			set => width7 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_07),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style7 {
			get => style7;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style7 = value;
			}
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_07),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage7 { get; set; } = 76.4;

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_07),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show7 { get; set; } = true;

		// Level_08
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_08),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText8 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_08),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color8 {
			get => color8.To();
			set => color8 = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_08),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width8 {
			get => width8;
			set => width8 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_08),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style8 {
			get => style8;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style8 = value;
			}
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_08),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage8 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_08),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show8 { get; set; } = true;

		// Level_09
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_09),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText9 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_09),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color9 {
			get => color9.To();
			set => color9 = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_09),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width9 {
			get => width9;
			set => width9 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_09),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style9 {
			get => style9;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style9 = value;
			}
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_09),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage9 { get; set; }

		/// <summary>
		/// Levels 9 to 12 start hidden at 0 percent, so they need a percentage and Show set before
		/// they add a line apart from the end anchor.
		/// </summary>
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_09),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show9 { get; set; }

		// Level_10
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_10),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText10 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_10),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color10 {
			get => color10.To();
			set => color10 = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_10),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width10 {
			get => width10;
			set => width10 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_10),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style10 {
			get => style10;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style10 = value;
			}
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_10),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage10 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_10),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show10 { get; set; }

		// Level_11
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_11),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText11 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_11),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color11 {
			get => color11.To();
			set => color11 = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_11),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width11 {
			get => width11;
			set => width11 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_11),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style11 {
			get => style11;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style11 = value;
			}
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_11),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage11 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_11),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show11 { get; set; }

		// Level_12
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_12),
			Name = nameof(Strings.HideText))]
		[DataMember]
		public bool ShowText12 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_12),
			Name = nameof(Strings.Color))]
		[DataMember]
		public System.Windows.Media.Color Color12 {
			get => color12.To();
			set => color12 = value.To();
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_12),
			Name = nameof(Strings.Width))]
		[DataMember]
		public int Width12 {
			get => width12;
			set => width12 = Math.Max(value, 1);
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_12),
			Name = nameof(Strings.DashStyle))]
		[DataMember]
		public DashStyle Style12 {
			get => style12;
			set {
				if (value == DashStyle.Custom) value = DashStyle.Solid;
				style12 = value;
			}
		}

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_12),
			Name = nameof(Strings.Percentage))]
		[DataMember]
		public double Percentage12 { get; set; }

		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings.Level_12),
			Name = nameof(Strings.Show))]
		[DataMember]
		public bool Show12 { get; set; }

		// FiboReverse
		[Display(ResourceType = typeof(Strings),
			GroupName = nameof(Strings._Main),
			Name = nameof(Strings.FiboReverse))]
		[DataMember]
		public bool Reverse { get; set; }

		#endregion

		#region Overrides of DrawingObject

		/// <summary>
		/// Draws nothing while the object still follows the cursor before its first click. With
		/// Reverse set, the anchors are swapped, so percentages are measured from the other end and
		/// the first handle appears at the stored second anchor; HitTest swaps them back. Handles
		/// are drawn after the lines, so the markers sit on top.
		/// </summary>
		protected override void OnRender(RenderContext context) {
			if (IsUnderCursor) return;
			int startBar = Reverse ? SecondPos : FirstPos;
			int endBar = Reverse ? FirstPos : SecondPos;
			double startPrice = Reverse ? SecondPrice : FirstPrice;
			double endPrice = Reverse ? FirstPrice : SecondPrice;
			DrawRetracement(context, startBar, endBar, startPrice, endPrice, true);
			DrawHandles(context);
		}

		/// <summary>
		/// Records the chart scale for OnChartAttached. A left click while the object follows the
		/// cursor places both anchors and turns on _autoSetSecondPos; any later left click turns it
		/// off, which ends placement. A right click is passed to HandleDoubleClick.
		/// </summary>
		public override bool ProcessMouseClick(RenderControlMouseEventArgs e) {
			_lastScale = GetChartParameters().ChartScale;
			if (e.Button == MouseButtons.Left) {
				if (IsUnderCursor) {
					IPanel panel = GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType);
					IsUnderCursor = false;
					FirstPos = SecondPos = GetChartParameters().CurrentCandle;
					_firstTime = _secondTime = GetBarTime(FirstPos, false);
					Panel = panel;
					// The price comes from the panel when there is one, otherwise from the chart.
					// Both anchors start on the same point, so the span has zero length until the
					// mouse moves.
					FirstPrice = SecondPrice = panel?.GetValueByY(e.Y) ?? GetChartParameters().CurrentPriceBelowMouse;
					_autoSetSecondPos = true;
					return true;
				}

				_autoSetSecondPos = false;
			} else if (e.Button == MouseButtons.Right)
				if (HandleDoubleClick(e))
					return true;
			return false;
		}

		/// <summary>
		/// MouseOver is refreshed from the hit test on every move. During placement the second
		/// anchor follows the cursor. While a part is held, a handle drag moves its anchor to the
		/// current candle and mouse price, and a line drag moves both anchors by the same bar and
		/// price offsets. Returns true when the drawing changed; otherwise true only when the hover
		/// state flipped.
		/// </summary>
		public override bool ProcessMouseMove(RenderControlMouseEventArgs e) {
			bool wasMouseOver = MouseOver;
			MouseOver = IsDoubleClickHandled(e);
			if (_autoSetSecondPos) {
				SecondPos = GetChartParameters().CurrentCandle;
				_secondTime = GetBarTime(SecondPos, false);
				SecondPrice = ((IPanel)Panel)?.GetValueByY(e.Y) ?? GetChartParameters().CurrentPriceBelowMouse;
			}

			if (_pressedElement != Selection.NONE) {
				// TryFinishCreation gets the move first; when it reports true, the held part is
				// released and the handle and line moves below are skipped.
				if (TryFinishCreation(e)) {
					_pressedElement = Selection.NONE;
					return true;
				}
				if (_pressedElement == Selection.FirstRect) {
					int currentCandle = GetChartParameters().CurrentCandle;
					double price = GetValueAtMouse(e);
					// FindNearestPoint receives the price and candle by reference and may replace
					// both before they become the anchor.
					FindNearestPoint(ref price, ref currentCandle);
					FirstPos = currentCandle;
					_firstTime = GetBarTime(FirstPos, false);
					FirstPrice = price;
					return true;
				}
				if (_pressedElement == Selection.SecondRect) {
					int currentCandle = GetChartParameters().CurrentCandle;
					double price = GetValueAtMouse(e);
					FindNearestPoint(ref price, ref currentCandle);
					SecondPos = currentCandle;
					_secondTime = GetBarTime(SecondPos, false);
					SecondPrice = price;
					return true;
				}
				if (_pressedElement == Selection.Line) {
					double currentPrice = GetValueAtMouse(e);
					// Offsets are measured from the previous move, not from the press, and the
					// drag reference is reset afterwards, so each call moves by one step only.
					// Example: dragBar 50 and current candle 53 give barShift -3, so both
					// positions grow by 3; dragPrice 100 and a mouse price of 102 give priceShift
					// -2, so both prices grow by 2.
					double priceShift = dragPrice - currentPrice;
					int barShift = dragBar - GetChartParameters().CurrentCandle;
					FirstPos -= barShift;
					SecondPos -= barShift;
					FirstPrice -= priceShift;
					SecondPrice -= priceShift;
					// Times are refreshed from the new positions so the moved anchors are restored
					// correctly by OnChartAttached.
					_secondTime = GetBarTime(SecondPos, false);
					_firstTime = GetBarTime(FirstPos, false);
					dragPrice = currentPrice;
					dragBar = GetChartParameters().CurrentCandle;
					return true;
				}
			}
			if (_autoSetSecondPos) return true;
			return wasMouseOver != MouseOver;
		}

		/// <summary>
		/// Means the mouse is over the drawing: either anchor handle or the line counts.
		/// </summary>
		public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e) {
			return HitTest(e.Location) != Selection.NONE;
		}

		/// <summary>
		/// Only the left button is handled, and during placement the press is consumed without
		/// changes. Otherwise the press is stored for click detection. If the object is already
		/// selected and the press lands on it, the held part and the drag start are recorded for
		/// ProcessMouseMove. A press on the drawing is consumed; anywhere else the base class
		/// decides.
		/// </summary>
		public override bool ProcessMouseDown(RenderControlMouseEventArgs e) {
			if (e.Button != MouseButtons.Left) return false;
			if (IsUnderCursor || _autoSetSecondPos) return true;
			if (!_autoSetSecondPos) mouseDownArgs = e;
			else return true;
			if (IsDoubleClickHandled(e) && Selected) {
				// isCreating is raised only when the chart context reports a pressed key that it
				// is processing.
				if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
					isCreating = true;
				_pressedElement = HitTest(e.Location);
				dragPrice = GetValueAtMouse(e);
				dragBar = GetChartParameters().CurrentCandle;
			}

			if (IsDoubleClickHandled(e)) return true;
			return base.ProcessMouseDown(e);
		}

		/// <summary>
		/// Forwards the release to lastCreated once and clears it; middle-button releases are
		/// ignored. Any held part is released. A left release at exactly the press pixel over the
		/// drawing toggles Selected, which the drag path in ProcessMouseDown requires. Otherwise
		/// the release is consumed during placement, over the drawing, or when a part had been
		/// held.
		/// </summary>
		public override bool ProcessMouseUp(RenderControlMouseEventArgs e) {
			if (lastCreated != null) lastCreated.ProcessMouseUp(e);
			lastCreated = null;
			if (e.Button == MouseButtons.Middle) return false;
			var result = _pressedElement != Selection.NONE;
			_pressedElement = Selection.NONE;
			if (e.Button == MouseButtons.Left)
				if (mouseDownArgs != null && mouseDownArgs.X == e.X && mouseDownArgs.Y == e.Y && IsDoubleClickHandled(e)) {
					Selected = !Selected;
					return true;
				}

			if (_autoSetSecondPos || IsUnderCursor || IsDoubleClickHandled(e)) return true;
			return result;
		}

		/// <summary>
		/// Cross while placing, or when hovering over an unselected drawing. Once the drawing is
		/// selected: SizeAll over the line for moving it, and PanWest over either anchor handle.
		/// Anything else falls back to the base cursor.
		/// </summary>
		public override StdCursor GetCursor(RenderControlMouseEventArgs e) {
			if (IsUnderCursor || _autoSetSecondPos) return StdCursor.Cross;
			if (Selected) {
				Selection selection = HitTest(e.Location);
				if (selection == Selection.Line)
					return StdCursor.SizeAll;
				if (selection == Selection.FirstRect || selection == Selection.SecondRect)
					return StdCursor.PanWest;
			} else if (MouseOver) {
				return StdCursor.Cross;
			}

			return base.GetCursor(e);
		}

		/// <summary>
		/// Returns -2 while placing and -1 over an anchor handle. Over the line it returns the
		/// vertical pixel gap between the mouse and the cached line, as long as that gap is within
		/// DefaultLabelHeight. Every other case goes to the base class.
		/// </summary>
		public override double GetHitDistance(Point point) {
			if (IsUnderCursor || _autoSetSecondPos) return -2d;
			Selection selection = HitTest(point);
			if (selection == Selection.FirstRect || selection == Selection.SecondRect || selection == Selection.ThirdRect)
				return -1d;
			if (selection == Selection.Line) {
				// Example: lineSlope -0.5 and lineIntercept 250 at point (200, 160) give lineY 150
				// and a distance of 10, if 10 is within DefaultLabelHeight.
				double lineY = lineSlope * point.X + lineIntercept;
				if (Math.Abs(lineY - point.Y) <= DefaultLabelHeight)
					return Math.Abs(point.Y - lineY);
			}

			return base.GetHitDistance(point);
		}

		/// <summary>
		/// Rebuilds FirstPos and SecondPos from the stored times. When the chart scale differs from
		/// the last recorded one, both prices are multiplied by the old scale over the new one and
		/// the new scale is recorded. Example: a last scale of 100 and a new scale of 10 turn a
		/// price of 1.5 into 15.
		/// </summary>
		public override void OnChartAttached(ChartViewModel chart) {
			ChartCore = chart;
			FirstPos = GetBarIndex(_firstTime);
			SecondPos = GetBarIndex(_secondTime);
			if (_lastScale != GetChartParameters().ChartScale) {
				double scaleRatio = _lastScale / (double) GetChartParameters().ChartScale;
				FirstPrice *= scaleRatio;
				SecondPrice *= scaleRatio;
				_lastScale = GetChartParameters().ChartScale;
			}
		}

		/// <summary>
		/// The display name comes from the embedded string table.
		/// </summary>
		public override string ToString() {
			return EmbeddedStringLoader.Lookup(1805320708);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Turns the anchors into pixel coordinates, draws each shown level and rebuilds the handle
		/// rectangles. When drawLine is true, it also draws the anchor line clipped to the right,
		/// top and bottom bounds. Its pixel results stay in fields for HitTest, GetHitDistance and
		/// DrawHandles. Levels and handles use the unclipped end points, because the clipping below
		/// rewrites startX, startY, endX and endY.
		/// </summary>
		protected void DrawRetracement(RenderContext context, int startBar, int endBar, double startPrice, double endPrice, bool drawLine) {
			startX = GetChartCoordinates().GetXByBar(startBar);
			endX = GetChartCoordinates().GetXByBar(endBar);
			clipRight = GetChartCoordinates().RightBottom.X;
			clipTop = 0;
			// Without a panel, the chart coordinates map the prices after converting them to int,
			// and the clip bottom is the chart area's height. With a panel, the panel maps the
			// values and its rectangle sets the top and bottom bounds.
			if (Panel == null) {
				startY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(startPrice));
				endY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(endPrice));
				clipBottom = GetChartCoordinates().ChartArea.Height;
			} else {
				IPanel ipanel = (IPanel)Panel;
				startY = ipanel.GetYByValue(startPrice);
				endY = ipanel.GetYByValue(endPrice);
				clipTop = ipanel.Rectangle.Y;
				clipBottom = ipanel.Rectangle.Y + ipanel.Rectangle.Height;
			}

			if (Show1)
				DrawLevel(style1, width1, context, color1, Percentage1, ShowText, startPrice, endPrice);
			if (Show2)
				DrawLevel(style2, width2, context, color2, Percentage2, ShowText2, startPrice, endPrice);
			if (Show3)
				DrawLevel(style3, width3, context, color3, Percentage3, ShowText3, startPrice, endPrice);
			if (Show4)
				DrawLevel(style4, width4, context, color4, Percentage4, ShowText4, startPrice, endPrice);
			if (Show5)
				DrawLevel(style5, width5, context, color5, Percentage5, ShowText5, startPrice, endPrice);
			if (Show6)
				DrawLevel(style6, width6, context, color6, Percentage6, ShowText6, startPrice, endPrice);
			if (Show7)
				DrawLevel(style7, width7, context, color7, Percentage7, ShowText7, startPrice, endPrice);
			if (Show8)
				DrawLevel(style8, width8, context, color8, Percentage8, ShowText8, startPrice, endPrice);
			if (Show9)
				DrawLevel(style9, width9, context, color9, Percentage9, ShowText9, startPrice, endPrice);
			if (Show10)
				DrawLevel(style10, width10, context, color10, Percentage10, ShowText10, startPrice, endPrice);
			if (Show11)
				DrawLevel(style11, width11, context, color11, Percentage11, ShowText11, startPrice, endPrice);
			if (Show12)
				DrawLevel(style12, width12, context, color12, Percentage12, ShowText12, startPrice, endPrice);
			// The middle handle sits at the integer midpoint of the unclipped anchors; for
			// example, (100, 200) and (300, 100) give (200, 150).
			firstHandle = GetHandleRect(startX, startY);
			secondHandle = GetHandleRect(endX, endY);
			middleHandle = GetHandleRect((startX + endX) / 2, (startY + endY) / 2);
			if (!drawLine) return;
			// A vertical segment has no finite slope, so slope 1 is stored as a placeholder, and
			// the vertical flag keeps X unchanged when Y is clipped.
			bool vertical = endX == startX;
			// Example: start (100, 200) and end (300, 100) give slope -100 / 200 = -0.5 and
			// intercept 200 - (-0.5 * 100) = 250.
			lineSlope = (endX - startX != 0) ? (endY - startY) / (double) (endX - startX) : 1;
			lineIntercept = startY - lineSlope * startX;
			// When both ends lie beyond the same bound, the segment cannot cross the drawing area,
			// so no anchor line is drawn; the levels and handles have already been handled.
			if (startX > clipRight && endX > clipRight || startY > clipBottom && endY > clipBottom || startY < clipTop && endY < clipTop) return;
			// Each end beyond a bound is moved onto it along the line. Example: with the line
			// above and clipRight 250, the end at x 300 moves to (250, -0.5 * 250 + 250 = 125).
			if (startX > clipRight) {
				startX = clipRight;
				startY = Convert.ToInt32(lineSlope * startX + lineIntercept);
			}
			if (endX > clipRight) {
				endX = clipRight;
				endY = Convert.ToInt32(lineSlope * endX + lineIntercept);
			}
			// Top and bottom clipping solve the line equation for X at the bound instead; the left
			// edge is not clipped here.
			if (startY < clipTop) {
				startY = clipTop;
				startX = vertical ? startX : Convert.ToInt32((startY - lineIntercept) / lineSlope);
			}
			if (endY < clipTop) {
				endY = clipTop;
				endX = vertical ? endX : Convert.ToInt32((endY - lineIntercept) / lineSlope);
			}
			if (startY > clipBottom) {
				startY = clipBottom;
				startX = vertical ? startX : Convert.ToInt32((startY - lineIntercept) / lineSlope);
			}
			if (endY > clipBottom) {
				endY = clipBottom;
				endX = vertical ? endX : Convert.ToInt32((endY - lineIntercept) / lineSlope);
			}
			context.DrawLine(new RenderPen(lineColor, lineWidth) {
				DashStyle = Style
			}, startX, startY, endX, endY);
		}

		/// <summary>
		/// Markers appear while the drawing is selected, hovered or being placed, and only for
		/// points inside the clip bounds. The checks use the end points left by the last
		/// DrawRetracement, which are the clipped ones.
		/// </summary>
		private void DrawHandles(RenderContext context) {
			if (Selected || MouseOver || _autoSetSecondPos) {
				if (startX < clipRight && startY >= clipTop && startY <= clipBottom) RenderSelectionMarker(context, firstHandle);
				if (endX < clipRight && endY >= clipTop && endY <= clipBottom) RenderSelectionMarker(context, secondHandle);
				if ((startX + endX) / 2 < clipRight && (startY + endY) / 2 >= clipTop && (startY + endY) / 2 <= clipBottom) RenderSelectionMarker(context, middleHandle);
			}
		}

		/// <summary>
		/// Draws one horizontal level line and, unless it is hidden, its label. The level price is
		/// interpolated between the anchors: start 110, end 100 and 61.8 percent give 100 + 10 *
		/// 61.8 / 100 = 106.18. Nothing is drawn when that price maps outside the vertical clip
		/// bounds. Nothing is drawn either when both anchors lie left of x 0 and lines are not
		/// extended right, or when both lie right of the chart area.
		/// </summary>
		private void DrawLevel(DashStyle style, int width, RenderContext context, Color color, double percentage, bool hideText, double startPrice, double endPrice) {
			int textX, levelY, lineEnd, textWidth, lineStart;
			string priceLabel, levelLabel;
			RenderPen pen;
			Size textSize;
			string priceText;
			double levelPrice = endPrice + ((startPrice - endPrice) * percentage / 100d);
			// The label text is built from a format and a suffix taken from the embedded string
			// table.
			levelLabel = percentage.ToString(EmbeddedStringLoader.Lookup(1805320723)) + EmbeddedStringLoader.Lookup(1805320734);
			levelY = ((IPanel)Panel)?.GetYByValue(levelPrice) ?? GetChartCoordinates().GetYByPrice(Convert.ToInt32(levelPrice));
			if (levelY > clipBottom || levelY < clipTop) return;
			if (startX < 0 && endX < 0 && !ExtendLinesRight) return;
			if (startX > GetChartCoordinates().RightBottom.X && endX > GetChartCoordinates().RightBottom.X) return;
			// Prices on the main chart go through FormatPrice; panel values use a fixed format
			// string from the table.
			if (Panel == null)
				priceText = FormatPrice(levelPrice);
			else
				priceText = levelPrice.ToString(EmbeddedStringLoader.Lookup(1805325085));
			priceLabel = priceText;
			pen = new RenderPen(color, width) {
				DashStyle = style
			};
			// The line spans the anchors' X range, capped at the right edge. ExtendLinesLeft
			// replaces the start with x 0, and ExtendLinesRight replaces the end with the right
			// edge. Negative ends are then raised to 0.
			if (!ExtendLinesLeft)
				lineStart =
					Math.Min(GetChartCoordinates().RightBottom.X,
						Math.Min(
							startX,
							endX
						));
			else
				lineStart = 0;
			if (!ExtendLinesRight)
				lineEnd =
					Math.Min(GetChartCoordinates().RightBottom.X,
						Math.Max(
							startX,
							endX
						));
			else
				lineEnd = GetChartCoordinates().RightBottom.X;
			if (lineStart < 0)
				lineStart = 0;

			if (lineEnd < 0)
				lineEnd = 0;

			// A span collapsed to x 0 draws neither the line nor the label.
			if ((lineStart == lineEnd) && (lineStart == 0)) return;

			textX = 0;
			// The width is measured, in the axis font, from a string built around the price label;
			// it is used to right-align labels.
			textSize = context.MeasureString(EmbeddedStringLoader.Lookup(1805320934) + priceLabel + EmbeddedStringLoader.Lookup(1805320950), GetChartParameters().Settings.Axisfont);
			textWidth = textSize.Width;
			// Example of right placement: with anchors at x 200 and 900, right edge 800 and
			// textWidth 120, InsideRight gives 780. The clamp below then lowers it to 680, so the
			// label ends at the edge.
			if (Textlocation == TextLocation.InsideLeft) {
				textX = Math.Min(startX, endX);
			} else if (Textlocation == TextLocation.InsideRight) {
				textX = Math.Max(startX, endX) - textWidth;
			} else if (Textlocation == TextLocation.ExtremeLeft) {
				textX = ExtendLinesLeft ? 0 : Math.Min(startX, endX);
			} else if (Textlocation == TextLocation.ExtremeRight) {
				if (!ExtendLinesRight)
					textX = Math.Max(startX, endX) - textWidth;
				else
					textX = GetChartCoordinates().RightBottom.X - textWidth;
			}
			textX = Math.Min(GetChartCoordinates().RightBottom.X - textWidth, textX);
			// Labels sit 15 pixels above the level line and are skipped for DoNotShow or when the
			// level's hide flag is set; the line is drawn either way.
			if (Textlocation != TextLocation.DoNotShow && !hideText)
				context.DrawString(levelLabel + EmbeddedStringLoader.Lookup(1805320608) + priceLabel + EmbeddedStringLoader.Lookup(1805320950), GetChartParameters().Settings.Axisfont, color, textX, levelY - 15);
			context.DrawLine(pen, lineStart, levelY, lineEnd, levelY);
		}

		/// <summary>
		/// Maps a point to the part of the drawing under it, using the handle rectangles, end
		/// points and slope left by the last render. Points right of the chart area, or outside the
		/// panel's vertical range, hit nothing. Handles are checked before the line, so a point on
		/// both counts as a handle.
		/// </summary>
		private Selection HitTest(Point point) {
			int areaRight = GetChartCoordinates().RightBottom.X;
			int areaTop = 0;
			Rectangle rect;
			int areaBottom;
			if (Panel == null) {
				rect = GetChartCoordinates().ChartArea;
				areaBottom = rect.Height;
			} else {
				IPanel panel = (IPanel)Panel;
				rect = panel.Rectangle;
				areaTop = rect.Y;
				rect = panel.Rectangle;
				int panelTop = rect.Y;
				rect = panel.Rectangle;
				areaBottom = panelTop + rect.Height;
			}
			if (point.X > areaRight || point.Y < areaTop || point.Y > areaBottom) return Selection.NONE;
			// The first handle is drawn at the start point, which is the stored second anchor when
			// Reverse is set. The result is therefore swapped back, so a drag edits the anchor
			// that was actually grabbed.
			if (point.Y >= firstHandle.Y && point.Y <= firstHandle.Y + firstHandle.Height && point.X >= firstHandle.X && point.X <= firstHandle.X + firstHandle.Width)
				if (!Reverse)
					return Selection.FirstRect;
				else
					return Selection.SecondRect;
			if (point.Y >= secondHandle.Y && point.Y <= secondHandle.Y + secondHandle.Height && point.X >= secondHandle.X && point.X <= secondHandle.X + secondHandle.Width)
				if (!Reverse)
					return Selection.SecondRect;
				else
					return Selection.FirstRect;
			// The line only counts between the end points' Y values. Within that range, a vertical
			// segment matches by horizontal distance and any other segment by the vertical gap to
			// the line, both within DefaultLabelHeight.
			if (point.Y >= Math.Min(startY, endY) && point.Y <= Math.Max(startY, endY)) {
				if (endX == startX && Math.Abs(startX - point.X) <= DefaultLabelHeight)
					return Selection.Line;
				if (Math.Abs(lineSlope * point.X + lineIntercept - point.Y) <= DefaultLabelHeight)
					return Selection.Line;
			}
			return Selection.NONE;
		}

		#endregion
	}
}
