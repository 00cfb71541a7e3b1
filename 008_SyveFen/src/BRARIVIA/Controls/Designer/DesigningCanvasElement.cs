/*
 * Describes one element placed on a designer canvas as a serializable, change-notifying object
 * that a property grid can edit. The X, Y, Width and Height setters raise change notification
 * through SetProperty. While IsFrozen is false, they also copy the new value into the matching
 * Design property. IsFrozen starts true and is reset to true before deserialization, so values
 * loaded into X, Y, Width and Height do not overwrite the stored Design values. The
 * ICustomTypeDescriptor implementation passes every query to the default type description. For
 * property lists, it also trims the result to the names in EditProperties.
 */
using BRARIVIA.Controls.Editors;
using BRARIVIA.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Controls.Designer
{
    [DataContract]
    public class DesigningCanvasElement : NotifyPropertyChangedBase, ICustomTypeDescriptor
    {
        #region Fields

        private double _x;
        private double _y;

        private double _width;
        private double _height;

        private bool _stretchVertically;
        private bool _stretchHorizontally;

        private bool _fixedY;
        private bool _fixedX;

        private ElementVisibility _visibility;

        private BrushInfo _background = new BrushInfo();

        private BrushInfo _foreground = new BrushInfo();

        private double _fontSize = 11;

        private string _content;

        private Color? _positiveColor;

        private Color? _positiveBackground;

        private Color? _negativeColor;

        private Color? _negativeBackground;

        private Color? _zeroColor;

        private Color? _zeroBackground;

        private decimal _volume;

        /// <summary>
        /// Starts true, so a new element does not mirror X, Y, Width or Height into the Design
        /// values until a caller sets it to false. It is not serialized.
        /// </summary>
        private bool _isFrozen = true;

        /// <summary>
        /// Stays NaN until an unfrozen setter copies a value in or the value is assigned directly.
        /// The three fields below follow the same rule.
        /// </summary>
        private double _designX = double.NaN;

        private double _designY = double.NaN;

        private double _designWidth = double.NaN;

        private double _designHeight = double.NaN;

        private string _name;

        /// <summary>
        /// When null, the property grid shows every browsable property. A non-null set restricts
        /// the grid to the listed names, and an empty set hides them all.
        /// </summary>
        private IEnumerable<string> _editProperties;
        #endregion

        #region Properties

        /// <summary>
        /// Name, IsFrozen, the Design values and EditProperties are marked not browsable, so a
        /// property grid hides them. Name and the Design values still serialize.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public string Name { get => _name; set => _name = value; }

        [Browsable(false)]
        [IgnoreDataMember]
        public bool IsFrozen { get => _isFrozen; set => _isFrozen = value; }

        [Browsable(false)]
        [DataMember]
        public double DesignX { get => _designX; set => _designX = value; }

        [Browsable(false)]
        [DataMember]
        public double DesignY { get => _designY; set => _designY = value; }

        [Browsable(false)]
        [DataMember]
        public double DesignWidth { get => _designWidth; set => _designWidth = value;}

        [Browsable(false)]
        [DataMember]
        public double DesignHeight { get => _designHeight; set => _designHeight = value; }

        [Browsable(false)]
        [IgnoreDataMember]
        public IEnumerable<string> EditProperties { get => _editProperties; set => _editProperties = value; }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerX", Order = 1)]
        public double X
        {
            get => _x;
            // The callback passed to SetProperty copies into DesignX only when unfrozen. With
            // IsFrozen true, X can move while DesignX keeps its earlier value. Y, Width and Height
            // below follow the same pattern.
            set => SetProperty(ref _x, value, nameof(X), () =>
            {
                if (!IsFrozen)
                    DesignX = value;
            });
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerY", Order = 2)]
        public double Y
        {
            get => _y;
            set => SetProperty(ref _y, value, nameof(Y), () =>
            {
                if(!IsFrozen)
                    DesignY = value;
            });
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerFixedX", Order = 3)]
        public bool FixedX { get => _fixedX; set => SetProperty(ref _fixedX, value, nameof(FixedX)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerFixedY", Order = 4)]
        public bool FixedY { get => _fixedY; set => SetProperty(ref _fixedY, value, nameof(FixedY)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerWidth", Order = 5)]
        public double Width
        {
            get => _width;
            set => SetProperty(ref _width, value, nameof(Width), () =>
            {
                if (!IsFrozen)
                    DesignWidth = value;
            });
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerHeight", Order = 6)]
        public double Height
        {
            get => _height;
            set => SetProperty(ref _height, value, nameof(Height), () =>
            {
                if (!IsFrozen)
                    DesignHeight = value;
            });
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerVisibility", Order = 7)]
        public ElementVisibility Visibility { get => _visibility; set => SetProperty(ref _visibility, value, nameof(Visibility)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerStretchHorizontally", Order = 8)]
        public bool StretchHorizontally { get => _stretchHorizontally; set => SetProperty(ref _stretchHorizontally, value, nameof(StretchHorizontally)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerStretchVertically", Order = 9)]
        public bool StretchVertically { get => _stretchVertically; set => SetProperty(ref _stretchVertically, value, nameof(StretchVertically)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerBackground", Order = 10)]
        public BrushInfo Background { get => _background; set => SetProperty(ref _background, value, nameof(Background)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerForeground", Order = 11)]
        public BrushInfo Foreground { get => _foreground; set => SetProperty(ref _foreground, value, nameof(Foreground)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerFontSize", Order = 12)]
        public double FontSize { get => _fontSize; set => SetProperty(ref _fontSize, value, nameof(FontSize)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerContent", Order = 13)]
        public string Content { get => _content; set => SetProperty(ref _content, value, nameof(Content)); }

        /// <summary>
        /// Display Order jumps from 13 to 60 here and then rises in steps of five. This places the
        /// color and volume entries after the layout and content entries when the grid sorts by
        /// Order.
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerPositiveColor", Order = 60)]
        public Color? PositiveColor { get => _positiveColor; set => SetProperty(ref _positiveColor, value, nameof(PositiveColor)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerPositiveBackground", Order = 65)]
        public Color? PositiveBackground { get => _positiveBackground; set => SetProperty(ref _positiveBackground, value, nameof(PositiveBackground)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerNegativeColor", Order = 70)]
        public Color? NegativeColor { get => _negativeColor; set => SetProperty(ref _negativeColor, value, nameof(NegativeColor)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerNegativeBackground", Order = 75)]
        public Color? NegativeBackground { get => _negativeBackground; set => SetProperty(ref _negativeBackground, value, nameof(NegativeBackground)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerZeroColor", Order = 80)]
        public Color? ZeroColor { get => _zeroColor; set => SetProperty(ref _zeroColor, value, nameof(ZeroColor)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerZeroBackground", Order = 85)]
        public Color? ZeroBackground { get => _zeroBackground; set => SetProperty(ref _zeroBackground, value, nameof(ZeroBackground)); }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "DesignerVolume", Order = 90)]
        public decimal Volume { get => _volume; set => SetProperty(ref _volume, value, nameof(Volume)); }

        #endregion

        #region Public methods
        /// <summary>
        /// Returns null when Name has not been set.
        /// </summary>
        public override string ToString() => Name;
        #endregion

        #region Private methods
        /// <summary>
        /// DataContractSerializer does not run field initializers or constructors, so without this
        /// _isFrozen would be false. The X, Y, Width and Height setters invoked while loading could
        /// then overwrite the deserialized Design values. The element stays frozen after loading
        /// until a caller sets IsFrozen to false.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            _isFrozen = true;
        }
        /// <summary>
        /// Keeps only the descriptors whose Name appears in EditProperties, checked with a
        /// case-sensitive linear Contains for each descriptor. For example, EditProperties of X and
        /// Width reduces the full list to just those two entries. Names that match no property are
        /// ignored.
        /// </summary>
        private PropertyDescriptorCollection FilterEditProperties(PropertyDescriptorCollection source) =>
            EditProperties == null
                ? source
                : new PropertyDescriptorCollection(
                    source.OfType<PropertyDescriptor>().Where(i => EditProperties.Contains(i.Name)).ToArray());
        #endregion

        #region ICustomTypeDescriptor implementation

        /// <summary>
        /// Each member passes true as noCustomTypeDesc, so TypeDescriptor uses the type's reflected
        /// description instead of calling back into this implementation. Without it, the call would
        /// recurse without end.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes() =>
            TypeDescriptor.GetAttributes(this, true);

        string ICustomTypeDescriptor.GetClassName() =>
            TypeDescriptor.GetClassName(this, true);

        string ICustomTypeDescriptor.GetComponentName() =>
            TypeDescriptor.GetComponentName(this, true);

        TypeConverter ICustomTypeDescriptor.GetConverter() =>
            TypeDescriptor.GetConverter(this, true);

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() =>
            TypeDescriptor.GetDefaultEvent(this, true);

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() =>
            TypeDescriptor.GetDefaultProperty(this, true);

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) =>
            TypeDescriptor.GetEditor(this, editorBaseType, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() =>
            TypeDescriptor.GetEvents(this, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) =>
            TypeDescriptor.GetEvents(this, attributes, true);

        /// <summary>
        /// Both GetProperties overloads apply the EditProperties filter after TypeDescriptor has
        /// done its own attribute filtering. A property must therefore pass the attributes and also
        /// be listed in EditProperties to appear.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            var props = TypeDescriptor.GetProperties(this, true);
            return FilterEditProperties(props);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            var props = TypeDescriptor.GetProperties(this, attributes, true);
            return FilterEditProperties(props);
        }

        /// <summary>
        /// Every descriptor returned above describes a property of this object, so this object is
        /// the owner for all of them.
        /// </summary>
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) =>
            this;
        #endregion
    }
}
