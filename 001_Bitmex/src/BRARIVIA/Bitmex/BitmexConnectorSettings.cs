/*
 * Holds the settings for the exchange connector that a settings editor shows: endpoint address,
 * key, secret, display currency and stop trigger price type, all in a fixed order. There is also a
 * hidden command processor interval that defaults to 500 ms. OnApplySettings copies every value
 * onto a BitmexConnector and turns the secure key and secret into plain strings first. IsDemo is
 * worked out from Address alone. The EndpointItemsSource dropdown gives the two address values
 * that Address and IsDemo use.
 */
namespace BRARIVIA.Bitmex
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.Security;
	using BRARIVIA.Attributes;
	using BRARIVIA.Core;
	using BRARIVIA.Bitmex.Common;
	using Utils.Common;

	[DisplayName("BitMEX")]
	[Category("Crypto")]
	[HelpLink("https://support.example/knowledge-bases/2/articles/17164-podklyuchenie-bitmex")]
	public class BitmexConnectorSettings : BaseConnectorSettings<BitmexConnector>
	{
		public override ConnectorFeatures Features => ConnectorFeatures.Connection | ConnectorFeatures.Portfolio | ConnectorFeatures.History;
		/// <summary>
		/// True only when Address matches the value paired with the second dropdown entry, so a
		/// custom address that matches neither entry counts as non-demo.
		/// </summary>
		public override bool IsDemo => this.Address.CompareInvariant(StringLookup.Get(-770916370));
		[Display(Order = 10)]
		[Required(ErrorMessage = "Not specified.")]
		[Editor(typeof(EndpointItemsSource), typeof(EndpointItemsSource))]
		public string Address { get; set; } = StringLookup.Get(-770917453);
		[Display(Order = 20)]
		[Required(ErrorMessage = "Not specified.")]
		public SecureString Key { get; set; }
		[Display(Order = 30)]
		[Required(ErrorMessage = "Not specified.")]
		public SecureString Secret { get; set; }
		[Display(Order = 40, Name = "Display currency")]
		public BitmexDisplayCurrencies DisplayCurrency { get; set; }
		[Browsable(false)]
		public TimeSpan CommandProcessorInterval { get; set; } = TimeSpan.FromMilliseconds(500);
		[Display(Order = 50, Name = "Triggering price type")]
		public StopOrderPriceTypes StopOrderPriceType { get; set; } = StopOrderPriceTypes.LastPrice;
		protected override void OnApplySettings(BitmexConnector connector)
		{
			connector.Address = this.Address;
			connector.Key = this.Key.ToSimpleString();
			connector.Secret = this.Secret.ToSimpleString();
			connector.DisplayCurrency = this.DisplayCurrency;
			connector.CommandProcessorInterval = this.CommandProcessorInterval;
			connector.StopOrderPriceType = this.StopOrderPriceType;
		}
		/// <summary>
		/// Each tuple pairs a label shown in the Address editor with the value stored in Address.
		/// </summary>
		private sealed class EndpointItemsSource : ItemsSource
		{
			public override System.Collections.Generic.IEnumerable<Tuple<string, object>> GetValues()
			{
				return new Tuple<string, object>[]
				{
					new Tuple<string, object>(StringLookup.Get(-770916438), StringLookup.Get(-770917453)),
					new Tuple<string, object>(StringLookup.Get(-770916402), StringLookup.Get(-770916370))
				};
			}
		}
	}
}
