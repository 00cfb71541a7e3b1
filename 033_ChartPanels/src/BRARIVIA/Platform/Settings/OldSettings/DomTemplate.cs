/*
 * Describes a column layout template that can be saved and loaded: canvas settings, three size
 * values, shared trading settings and a list of columns held only as interfaces. The KnownType
 * attributes tell data contract serialization which concrete column and drawing types may appear
 * behind those interface and object members. Without them, deserializing a template whose data
 * names an unlisted column type fails.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SyveFen.TradingModule.Columns;
using BRARIVIA.Controls.Designer;
using BRARIVIA.Platform.Settings.SmartDOM;

namespace BRARIVIA.Platform.Settings.OldSettings
{
    [KnownType(typeof(BaseColumn))]
    [KnownType(typeof(IColumn))]
    [KnownType(typeof(Limits))]
    [KnownType(typeof(InformationalColumn))]
    [KnownType(typeof(SyveFen.TradingModule.Columns.Orders))]
    [KnownType(typeof(BothOrders))]
    [KnownType(typeof(PriceColumn))]
    [KnownType(typeof(BuySellColumn))]
    [KnownType(typeof(SyveFen.TradingModule.Columns.Queue))]
    [KnownType(typeof(PnL))]
    [KnownType(typeof(System.Drawing.FontStyle))]
    [KnownType(typeof(System.Drawing.GraphicsUnit))]
    [KnownType(typeof(HistogramColumn))]
    [KnownType(typeof(NotesColumn))]
    [KnownType(typeof(DomChanges))]
    [KnownType(typeof(LatestTradeQuantityColumn))]
    public class DomTemplate
    {
        /// <summary>
        /// Canvas is created with the instance, so a new template starts with it non-null.
        /// CommonSettings and Columns stay null until assigned.
        /// </summary>
        public DesigningCanvasSettings Canvas = new DesigningCanvasSettings();

        private double _height;

        private double _realHeight;

        private double _width;

        private TradingSettings _commonSettings;

        /// <summary>
        /// Elements are typed as IColumn, so each concrete column class stored here needs its own
        /// KnownType entry on the class.
        /// </summary>
        private List<IColumn> _columns;

        public double RealHeight
        {
            get => _realHeight;
            set => _realHeight = value;
        }

        public double Width
        {
            get => _width;
            set => _width = value;
        }

        public double Height
        {
            get => _height;
            set => _height = value;
        }

        public TradingSettings CommonSettings
        {
            get => _commonSettings;
            set => _commonSettings = value;
        }

        public List<IColumn> Columns
        {
            get => _columns;
            set => _columns = value;
        }
    }
}
