/*
 * Base class for a column drawn inside a DOM control. It keeps the header and body fonts and
 * colors as editable properties that raise PropertyChanged, and copies each value into the
 * protected render fields that drawing reads. It also supplies do-nothing virtual hooks for
 * drawing, mouse and keyboard input, and trade or depth updates, which subclasses override. Colors
 * are stored as System.Drawing colors and converted to and from WPF media colors only at the
 * property boundary. Init attaches the DOM control, which DrawHeader needs for row height, and
 * then fills the brush fields through SettingsChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.Controls.SmartDom;
using BRARIVIA.Localization;
using OBVENO.Types;
using Point = System.Windows.Point;


namespace SyveFen.TradingModule.Columns;

public class BaseColumn : IColumn, INotifyPropertyChanged
{
	private FontSetting _font;

	private FontSetting _headerFont;

	/// <summary>
	/// Default render fonts, used until a FontSetting is assigned and SetFont replaces them with
	/// that setting's RenderObject.
	/// </summary>
	protected RenderFont RenderFont = new RenderFont("OBVENO", 8f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 204);

	protected RenderFont FontTop = new RenderFont("OBVENO", 8f, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, 204);

	/// <summary>
	/// The brush fields are written only by the color setters, so they hold the default Color until
	/// a setter or SettingsChanged runs.
	/// </summary>
	protected Color ColumnBrush;

	protected Color TextBrush;

	protected Color HeaderTextBrush;

	protected Color TopBrush;

	protected IDomControl Dombox;

	protected string Headertext = string.Empty;

	private string _visualName = string.Empty;

	private int _width = 50;

	private Color _fontColor = Color.Black;

	/// <summary>
	/// Protected so subclasses can read the body background directly without the WPF conversion.
	/// </summary>
	protected Color _columnColor = Color.FromArgb(227, 227, 227);

	private Color _headerColor = Color.FromArgb(227, 227, 227);

	private Color _headerfontColor = Color.Black;

	private bool _isWaitingForRedrawHeader;

	private bool _isSupportedFlush;

	public BaseColumn()
	{
		Font = new FontSetting("OBVENO", 8);
		HeaderFont = new FontSetting("OBVENO", 8)
		{
			Bold = true
		};
	}

	[Display(ResourceType = typeof(Strings), Name = "Header", GroupName = "Header", Order = 10)]
	public string Header
	{
		get
		{
			return Headertext;
		}
		set
		{
			Headertext = value;
			OnPropertyChanged("Header");
		}
	}

	[Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Header", Order = 20)]
	public System.Windows.Media.Color HeaderColor
	{
		get
		{
			// The getter converts the stored System.Drawing color to a WPF color, and the setter
			// converts it back, so the property grid sees WPF colors only.
			return System.Windows.Media.Imaging.CommonExtensions.To(_headerColor);
		}
		set
		{
			_headerColor = System.Windows.Media.Imaging.CommonExtensions.To(value);
			TopBrush = _headerColor;
			OnPropertyChanged("HeaderColor");
		}
	}

	[Display(ResourceType = typeof(Strings), Name = "Font", GroupName = "Header", Order = 30)]
	public FontSetting HeaderFont
	{
		get
		{
			return _headerFont;
		}
		set
		{
			SetFont(ref _headerFont, value, ref FontTop, delegate(object sender, PropertyChangedEventArgs e)
			{
				FontOnChanged(sender, e, ref FontTop);
			}, "HeaderFont");
		}
	}

	[Display(ResourceType = typeof(Strings), Name = "FontColor", GroupName = "Header", Order = 40)]
	public System.Windows.Media.Color HeaderFontColor
	{
		get
		{
			return System.Windows.Media.Imaging.CommonExtensions.To(_headerfontColor);
		}
		set
		{
			_headerfontColor = System.Windows.Media.Imaging.CommonExtensions.To(value);
			HeaderTextBrush = _headerfontColor;
			OnPropertyChanged("FontColor");
		}
	}

	[Display(ResourceType = typeof(Strings), Name = "Font", GroupName = "CommonSettings", Order = 100)]
	public FontSetting Font
	{
		get
		{
			return _font;
		}
		set
		{
			SetFont(ref _font, value, ref RenderFont, delegate(object sender, PropertyChangedEventArgs e)
			{
				FontOnChanged(sender, e, ref RenderFont);
			}, "Font");
		}
	}

	[Display(ResourceType = typeof(Strings), Name = "FontColor", GroupName = "CommonSettings", Order = 110)]
	public System.Windows.Media.Color FontColor
	{
		get
		{
			return System.Windows.Media.Imaging.CommonExtensions.To(_fontColor);
		}
		set
		{
			_fontColor = System.Windows.Media.Imaging.CommonExtensions.To(value);
			TextBrush = _fontColor;
			OnPropertyChanged("FontColor");
		}
	}

	[Display(ResourceType = typeof(Strings), Name = "BackGround", GroupName = "CommonSettings", Order = 120)]
	public System.Windows.Media.Color ColumnColor
	{
		get
		{
			return System.Windows.Media.Imaging.CommonExtensions.To(_columnColor);
		}
		set
		{
			_columnColor = System.Windows.Media.Imaging.CommonExtensions.To(value);
			ColumnBrush = _columnColor;
			OnPropertyChanged("ColumnColor");
		}
	}

	/// <summary>
	/// The 5 to 1000 range is a data-annotation check for editors, and the setter itself accepts
	/// any int.
	/// </summary>
	[Display(ResourceType = typeof(Strings), Name = "Width", GroupName = "CommonSettings", Order = 20)]
	[Range(typeof(int), "5", "1000", ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "ColumnWitdhError")]
	public int Width
	{
		get
		{
			return _width;
		}
		set
		{
			_width = value;
			OnPropertyChanged("Width");
		}
	}

	[Browsable(false)]
	public string VisualName
	{
		get
		{
			// An unset visual name falls back to ToString, so each column still has a display
			// name.
			if (!(_visualName == string.Empty))
			{
				return _visualName;
			}
			return ToString();
		}
		set
		{
			_visualName = value;
			OnPropertyChanged("VisualName");
		}
	}

	[Browsable(false)]
	public bool IsWaitingForRedrawHeader
	{
		get
		{
			return _isWaitingForRedrawHeader;
		}
		set
		{
			_isWaitingForRedrawHeader = value;
		}
	}

	[Browsable(false)]
	public bool IsSupportedFlush
	{
		get
		{
			return _isSupportedFlush;
		}
		protected set
		{
			_isSupportedFlush = value;
		}
	}

	/// <summary>
	/// Falls back to a scale of 1.0 while no DOM control is attached.
	/// </summary>
	protected double DpiY
	{
		get
		{
			if (Dombox != null)
			{
				return Dombox.DpiY;
			}
			return 1.0;
		}
	}

	/// <summary>
	/// The base column never asks for a flush redraw, and flush-capable subclasses override this.
	/// </summary>
	public virtual bool IsWaitingForUpdateFlush()
	{
		return false;
	}

	protected void RaiseNewAlert(ColumnAlertParameter parameter)
	{
		NewAlert?.Invoke(this, new ColumnAlertEventArgs(parameter));
	}

	/// <summary>
	/// Detaches the change handler from the old setting before attaching it to the new one, so font
	/// edits only reach the current setting. Assigning a value equal to the stored one by ==
	/// returns early with no event. A null value clears the store but keeps the previous render
	/// font.
	/// </summary>
	protected void SetFont(ref FontSetting store, FontSetting value, ref RenderFont renderFont, PropertyChangedEventHandler onFontChanged, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
	{
		if (store == value)
		{
			return;
		}
		if (store != null)
		{
			store.PropertyChanged -= onFontChanged;
		}
		store = value;
		if (store != null)
		{
			store.PropertyChanged += onFontChanged;
			renderFont = value.RenderObject;
		}
		OnPropertyChanged(propertyName);
	}

	/// <summary>
	/// Reacts only to RenderObject changes and writes the new font through the ref into the field
	/// the caller chose, FontTop or RenderFont.
	/// </summary>
	protected void FontOnChanged(object sender, PropertyChangedEventArgs e, ref RenderFont renderFont)
	{
		FontSetting fontSetting = (FontSetting)sender;
		if (e.PropertyName == "RenderObject")
		{
			renderFont = fontSetting.RenderObject;
			OnPropertyChanged("RenderFont");
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged(string name)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}

	public event EventHandler<ColumnAlertEventArgs> NewAlert;

	public virtual void Init(IDomControl domBox)
	{
		Dombox = domBox;
		Font = Font;
		HeaderFont = HeaderFont;
		// Re-runs the color setters so the brush fields are filled from the stored colors.
		SettingsChanged();
	}

	public virtual void DrawHeader(RenderContext g, int x, int y, int width)
	{
		// The rectangle is one pixel short in width and height to leave grid lines between cells,
		// so width 50 with row height 20 gives 49 by 19. It reads Dombox, so Init must have run
		// first.
		Rectangle rect = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);
		g.FillRectangle(TopBrush, rect);
		g.DrawString(Headertext, FontTop, HeaderTextBrush, rect, System.Windows.Media.Imaging.ColorHelper.StringCenterFormat);
	}

	/// <summary>
	/// Empty in the base class, and columns that paint per-price cells override it.
	/// </summary>
	public virtual void Draw(RenderContext g, decimal price, int x, int y, int width)
	{
	}

	public virtual void DrawButton(RenderContext g, int x, int y, int height, int width)
	{
		// Only the width is reduced by one pixel, and the button fills its full given height.
		g.FillRectangle(TopBrush, new Rectangle(x, y, width - 1, height));
	}

	public virtual void DrawFlush(RenderContext b, decimal low, decimal high, int width)
	{
	}

	public virtual void SettingsChanged()
	{
		// The color setters do not compare old and new values, so assigning each property to
		// itself recomputes its brush and raises its change event.
		HeaderColor = HeaderColor;
		HeaderFontColor = HeaderFontColor;
		FontColor = FontColor;
		ColumnColor = ColumnColor;
	}

	public virtual bool ProcessKeyDown(KeyEventArgs e)
	{
		return false;
	}

	public virtual void MouseMove(Point e)
	{
	}

	public virtual void MouseClick(Point e, RenderControlMouseEventArgs arg)
	{
	}

	public virtual void MouseDoubleClick(Point e)
	{
	}

	public virtual void MouseDown(Point e)
	{
	}

	public virtual void MouseUp(Point e)
	{
	}

	public virtual void NewTrades(IEnumerable<Tick> ticks)
	{
	}

	public virtual void MarketDepthChanged(IEnumerable<OBVENOMarketDepthEventArgs> updates)
	{
	}

	public virtual void BestBidAskUpdates(OBVENOMarketDepthEventArgs bestQuote)
	{
	}

	public virtual void OnChangeInstrument()
	{
	}

	public virtual void OnMouseLeave()
	{
	}

	/// <summary>
	/// Pins VisualName to the current ToString, after which the getter no longer falls back.
	/// </summary>
	protected void SetVisualName()
	{
		VisualName = ToString();
	}
}
