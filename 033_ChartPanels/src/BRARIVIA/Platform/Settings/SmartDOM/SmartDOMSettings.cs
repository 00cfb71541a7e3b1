/*
 * Holds the stored state of a SmartDOM view: the account, order-entry values, selected order type
 * and time in force, canvas and column layout, floating size, and the contract and connector it is
 * bound to. The constructor creates the nested trading and canvas settings, so a fresh instance
 * does not have null in those two properties. Properties with nullable types stay null until they
 * are assigned.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Attributes;
using BRARIVIA.Core.Models;
using BRARIVIA.Rendering.Settings;
using System.Windows;
using BRARIVIA.Attributes.Editors;
using System;
using JetBrains.Annotations;
using SyveFen.TradingModule.Columns;
using Newtonsoft.Json;
using BRARIVIA.Controls.Designer;
using BRARIVIA.Platform.CustomProperties;

namespace BRARIVIA.Platform.Settings.SmartDOM
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class SmartDOMSettings : IContractSettings
    {
        public SmartDOMSettings()
        {
            TradingSettings = new TradingSettings();
            CanvasSettings = new DesigningCanvasSettings();
            // Order volume starts at 1, not at the decimal default of 0.
            Volume = 1;
        }

        #region Propeties

        public string SelectedAccountID { get; set; }

        public TradingSettings TradingSettings { get; set; }

        public decimal Volume { get; set; }

        public decimal? LimitPrice { get; set; }

        public decimal? StopPrice { get; set; }

 

        public bool Locked { get; set; }


        public OrderTypeItem SelectedOrderType { get; set; }
        /// <summary>
        /// Json.NET reads and writes this value through TimeInForceConverter instead of its default
        /// handling.
        /// </summary>
        [JsonConverter(typeof(TimeInForceConverter))]
        public TimeInForce SelectedTif { get; set; }

        public DesigningCanvasSettings CanvasSettings { get; set; }
        /// <summary>
        /// Json.NET does not write or read type names for this property, even when the serializer
        /// enables them. The array starts empty rather than null.
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
        public IColumn[] Columns { get; set; } = System.Array.Empty<IColumn>();
        
        public Size? FloatSize { get; set; }

        /// <summary>
        /// The contract is kept both as a numeric id and as a ContractIdentifier. Each is null
        /// until it is set.
        /// </summary>
        public long? ContractId { get; set; }
        public ContractIdentifier? ContractIdentifier { get; set; }

        public Guid? ConnectorId { get; set; }

        public string ConnectorName { get; set; }
        public TPlusLimits? TPlusLimit { get; set; }
        #endregion
    }
}
