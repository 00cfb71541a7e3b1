/*
 * These nested helpers hold the state the depth-of-market view draws from. They cover the live
 * order book per side with its largest level volume, the user's active orders grouped by price,
 * the open position split into price levels rebuilt from the user's own trades, a capped list of
 * recent single and cumulative trades, send-to-acknowledge latency for recent orders, and running
 * trade volume totals. A heatmap colour calculator maps a level's volume onto a 0–100 sample
 * index. Most of these types guard their collections with a private lock or the SyncDictionary's
 * SyncRoot, so updates and reads of the same data are serialized.
 */
namespace OBVENO.Indicators.Technical
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Linq;
	using System.Windows.Media;
	using BRARIVIA.Attributes;
	using BRARIVIA.Attributes.Editors;
	using BRARIVIA.Localization;
	using BRARIVIA.Rendering.Context;
	using BRARIVIA.Rendering.Heatmap;
	using BRARIVIA.Rendering.Settings;
	using OBVENO.DataFeedsCore;
	using Utils.Common.Extension;

	using OBVENO.Indicators.Filters;
	using Utils.Common;
	using Utils.Common.Collections.Synchronized;

	using Color = System.Drawing.Color;
	using Pen = System.Drawing.Pen;
	using Brushes = System.Drawing.Brushes;
	using Font = System.Drawing.Font;
	using SolidBrush = System.Drawing.SolidBrush;
	using LinearGradientBrush = System.Drawing.Drawing2D.LinearGradientBrush;
	using Rectangle = System.Drawing.Rectangle;
	using SmoothingMode = System.Drawing.Drawing2D.SmoothingMode;
	using RectangleF = System.Drawing.RectangleF;

	using MySettings = Settings;
	using PenStyle = BRARIVIA.Rendering.Settings.PenStyle;

	public partial class TradingDepthOfMarket
	{
		#region Nested Types

		#region Class TradingDepthOfMarketHeatmapColorCalculator

		partial class TradingDepthOfMarketHeatmapColorCalculator : IHeatmapColorCalculator
		{
			/// <summary>
			/// Scales volume linearly from _min (0%) to _min + _range (100%), clamped to 0..100.
			/// For example, with _min 10, _range 90 and volume 55, 100 / 90 * 45 gives 50. Volumes
			/// at or below _min stay at 0, which skips the division. The height is passed through
			/// unchanged.
			/// </summary>
			public (Color, int) GetColorAndHeight(in HeatmapSampler sampler, bool isAsk, decimal volume, int baseHeight)
			{
				decimal res = 0;
				// min and max at 100%
				if (volume > _min)
					res = Math.Max(0, Math.Min(100, 100 / _range * (volume - _min)));

				if (_customColorStep != null)
				{
					// With a custom step, the percentage rounds up to the next multiple of
					// _oneRange. For example, with _oneRange 20 and res 50, Ceiling(2.5) = 3 gives
					// 60.
					var r = Math.Ceiling(res / _oneRange);
					res = _oneRange * r;
				}

				// A combined heatmap shares one scale between both sides. Asks use the lower half,
				// with higher volume giving a lower index, and bids use the upper half. For
				// example, res 60 halves to 30, so an ask samples 20 and a bid samples 80.
				// Math.Max keeps an ask at full volume at index 1 rather than 0.
				if (_heatmapType.IsCombinedHeatmap())
				{
					res /= 2;
					if (isAsk)
						res = Math.Max(1, 50 - res);
					else
						res += 50;
				}

				// The decimal percentage is truncated toward zero when cast to the int sample
				// index.
				var color = sampler.Sample((int)res);
				return (color, baseHeight);
			}
		}

		#endregion

		#region Class MarketDepth

		/// <summary>
		/// Current book per side, keyed by price, plus the largest volume found on either side.
		/// </summary>
		class MarketDepth
		{
			private readonly object _syncRoot = new object();

			/// <summary>
			/// Starts at one and is recomputed from a floor of one, so it never drops below one.
			/// </summary>
			public decimal MaxVolume { get; private set; } = decimal.One;

			public readonly SyncDictionary<decimal, MarketDataArg> Bids = new SyncDictionary<decimal, MarketDataArg>();
			public readonly SyncDictionary<decimal, MarketDataArg> Asks = new SyncDictionary<decimal, MarketDataArg>();

			public void MarketDepthChanged(MarketDataArg arg)
			{
				// Any data type other than Ask is stored on the bid side.
				var depth = arg.DataType == MarketDataType.Ask ? Asks : Bids;
				lock (_syncRoot)
				{
					// Zero volume deletes the level. Any other volume replaces the stored argument
					// at that price, so the latest update per price wins.
					if (arg.Volume == 0)
						depth.Remove(arg.Price);
					else
						depth[arg.Price] = arg;

					// Rescans both sides on every update, so each change costs time linear in the
					// book size. An empty book leaves the value at 1.
					decimal maxVolume = 1;
					if (Bids.Any())
						maxVolume = Math.Max(maxVolume, Bids.Max(t => t.Value.Volume));

					if (Asks.Any())
						maxVolume = Math.Max(maxVolume, Asks.Max(t => t.Value.Volume));

					MaxVolume = maxVolume;
				}
			}

			public List<MarketDataArg> GetLevels(decimal high, decimal low)
			{
				lock (_syncRoot)
				{
					// Both bounds are inclusive. Bids come first in the returned list, followed by
					// asks, and the list is new on each call.
					var res = Bids.Cache.Where(t => t.Price >= low && t.Price <= high).ToList();
					var res1 = Asks.Cache.Where(t => t.Price >= low && t.Price <= high).ToList();

					res.AddRange(res1);

					return res;
				}
			}

			public void Clear()
			{
				lock (_syncRoot)
				{
					Asks.Clear();
					Bids.Clear();
				}

				// Reset to the same floor of one that the constructor uses.
				MaxVolume = decimal.One;
			}
		}

		#endregion

		#region Class OrdersStore

		/// <summary>
		/// Groups the user's active orders into buckets keyed by effective price, with each bucket
		/// tracking its unfilled total.
		/// </summary>
		class OrdersStore
		{
			#region Properties		

			public SyncDictionary<decimal, OrdersByPriceInfo> Orders { get; } = new SyncDictionary<decimal, OrdersByPriceInfo>();

			#endregion

			#region Public methods

			/// <summary>
			/// A limit order uses its Price, a stop or stop-limit order uses its TriggerPrice, and
			/// any other type falls into the bucket at price 0.
			/// </summary>
			public void ProcessOrder(Order order)
			{
				var price = 0m;
				if (order.Type == OrderTypes.Limit)
					price = order.Price;
				else if (order.Type == OrderTypes.Stop || order.Type == OrderTypes.StopLimit)
					price = order.TriggerPrice;

				lock (Orders.SyncRoot)
				{
					var isChangingPrice = false;

					var orderPriceInfo = new KeyValuePair<decimal, OrdersByPriceInfo>();
					// An order already held by a bucket stays in that bucket even if its price has
					// changed. The loop breaks right after a match, so removing the bucket does
					// not disturb further enumeration.
					foreach (var kv in Orders)
					{
						if (kv.Value.Orders.Contains(order))
						{
							isChangingPrice = true;
							orderPriceInfo = kv;
							kv.Value.ProcessOrder(order);

							if (kv.Value.TotalVolume == 0)
							{
								Orders.Remove(kv);
							}

							break;
						}
					}

					if (!isChangingPrice)
					{
						// Reuses the bucket at this price or creates an empty one. A new bucket
						// for an inactive order ends with zero total and is removed just below.
						if (Orders.ContainsKey(price))
							orderPriceInfo = Orders.FirstOrDefault(t => t.Key == price);
						else
						{
							orderPriceInfo = new KeyValuePair<decimal, OrdersByPriceInfo>(price, new OrdersByPriceInfo());
							Orders.Add(orderPriceInfo);
						}
					}

					// Processing the same order again is idempotent, so a bucket found in the scan
					// ends in the same state.
					orderPriceInfo.Value.ProcessOrder(order);

					if (orderPriceInfo.Value.TotalVolume == 0)
					{
						Orders.Remove(orderPriceInfo);
					}
				}
			}

			public void Clear()
			{
				foreach (var info in Orders.Values)
					info.Dispose();

				Orders.Clear();
			}

			#endregion

			#region Nested Types

			/// <summary>
			/// Active orders resting at one price, with two rectangles held alongside them and
			/// their summed unfilled volume.
			/// </summary>
			public class OrdersByPriceInfo
			{
				#region Properties

				public List<Order> Orders { get; set; } = new List<Order>();

				public Rectangle MoveRectangle { get; set; }
				public Rectangle CloseRectangle { get; set; }

				public decimal TotalVolume { get; private set; }

				#endregion

				#region Public methods

				/// <summary>
				/// Adds the order only while it is active, then prunes every order that is no
				/// longer active, including this one. It then sums Unfilled across the rest. For
				/// example, active orders with 3 and 2 unfilled give 5, and once the second is
				/// filled the total becomes 3.
				/// </summary>
				public void ProcessOrder(Order order)
				{
					if (order.State == OrderStates.Active)
					{
						if (!Orders.Contains(order))
							Orders.Add(order);
					}

					Orders.RemoveAll(t => t.State != OrderStates.Active);

					TotalVolume = Orders.Sum(t => t.Unfilled);
				}

				public void Dispose()
				{
					Orders.Clear();
				}

				#endregion
			}

			#endregion
		}

		#endregion

		#region Class MyTradesStore

		/// <summary>
		/// Rebuilds, from the user's trades and the current position, which price levels make up
		/// the open position, matched either FIFO or LIFO.
		/// </summary>
		class MyTradesStore
		{
			#region Fields

			private readonly List<MyTrade> _myTrades = new List<MyTrade>();

			private Position _position = new Position();

			private bool _isFIFO = true;

			#endregion

			#region Properties

			private object SyncRoot { get; } = new object();

			public List<PositionValue> PositionsByPrice = new List<PositionValue>();

			public PositionValue PositionToClose { get; private set; }

			public bool IsFIFO
			{
				get => _isFIFO;
				// Changing the matching mode recalculates the levels right away.
				set
				{
					_isFIFO = value;
					UpdatePositions();
				}
			}

			#endregion

			#region Public methods

			public void AddMyTrade(MyTrade trade)
			{
				lock (SyncRoot)
				{
					_myTrades.Add(trade);
				}

				UpdatePositions();
			}

			public void ProcessPosition(Position position)
			{
				// A null position is ignored, and the previous position stays in effect.
				if (position is null)
					return;

				_position = position;
				UpdatePositions();
			}

			public void Clear()
			{
				lock (SyncRoot)
				{
					_myTrades.Clear();
					PositionsByPrice.Clear();
				}
			}

			#endregion

			#region Private methods

			/// <summary>
			/// Builds a new list and assigns it at the end. With no trades or a flat position, the
			/// result is empty.
			/// </summary>
			private void UpdatePositions()
			{
				var calculatedPositions = new List<PositionValue>();

				if (_myTrades.Any() && _position.Volume != 0)
				{
					// Walks the trades from newest to oldest, skipping trades against the
					// position's direction, and slices each trade into unit steps until the
					// absolute position is covered. Steps at the same price merge into one level.
					// For example, long 3 with buy 2 @101 (newest) and buy 2 @100 gives unit 1,
					// then 101:2 and 100:1.
					if (_isFIFO)
					{
						decimal calculatedVolume = 0;

						var posvol = Math.Abs(_position.Volume);
						lock (SyncRoot)
						{
							// The unit is at most 1, and it shrinks to the smallest trade volume
							// when that is below 1.
							var volume = Math.Min(1, _myTrades.Min(t => t.Volume));
							foreach (var myTrade in _myTrades.OrderByDescending(t => t.Time))
							{
								if (_position.Volume > 0 && myTrade.OrderDirection == OrderDirections.Sell ||
								    _position.Volume < 0 && myTrade.OrderDirection == OrderDirections.Buy)
									continue;

								var myTradeVolume = volume;
								while (calculatedVolume < posvol && myTradeVolume <= myTrade.Volume)
								{
									// The step is capped at the uncovered remainder, so the final
									// slice can be partial.
									var step = Math.Min(volume, posvol - calculatedVolume);
									calculatedVolume += step;
									var priceValue =
										calculatedPositions.FirstOrDefault(t => t.Price == myTrade.Price);
									if (priceValue == null)
									{
										priceValue = new PositionValue(myTrade.Price, step);
										PositionToClose = priceValue;
										calculatedPositions.Add(priceValue);
									}
									else
									{
										priceValue.Volume += step;
										PositionToClose = priceValue;
									}

									if (calculatedVolume == posvol)
										break;

									if (calculatedVolume > posvol)
										throw new Exception("total position is bigger than calculated");

									myTradeVolume += volume;

								}
							}
						}
					}

					else // LIFO
					{
						// Collects signed unit slices from newest to oldest until their net sum
						// equals the position, with trades against the position counted as
						// negative. It then replays the slices oldest first. For example, long 1
						// after buy 1 @100, buy 1 @101 and sell 1 @102 yields +@102? no: −1,
						// +@101, +@100. Replayed oldest first, 101 is added and then cancelled,
						// leaving 100:1.
						decimal calculatedLIFOVolume = 0;
						var posvol = Math.Abs(_position.Volume);
						lock (SyncRoot)
						{
							var volume = _myTrades.Min(t => t.Volume);
							var fullTradeList = new List<PositionValue>();
							foreach (var myTrade in _myTrades.OrderByDescending(t => t.Time))
							{
								var isMinSell = _position.Volume > 0 && myTrade.OrderDirection == OrderDirections.Sell
								                || _position.Volume < 0 && myTrade.OrderDirection == OrderDirections.Buy;

								var myTradeVolume = volume;
								while (calculatedLIFOVolume < posvol && myTradeVolume <= myTrade.Volume)
								{
									// A trade against the position direction contributes a
									// negative slice.
									var v = volume * (isMinSell ? -1 : 1);

									calculatedLIFOVolume += v;
									fullTradeList.Add(new PositionValue(myTrade.Price, v));

									if (calculatedLIFOVolume == posvol)
										break;

									myTradeVolume += volume;
								}
							}

							// Reversal makes the replay run from the oldest trade to the newest.
							fullTradeList.Reverse();

							foreach (var priceValue in fullTradeList)
							{
								if (priceValue.Volume < 0)
								{
									// A negative slice reduces the level added last, and a level
									// is dropped once it reaches zero. PositionToClose then falls
									// back to the previous last level, or null if none is left.
									var priceVal = calculatedPositions.LastOrDefault();
									if (priceVal != null)
									{
										priceVal.Volume -= volume;
										if (priceVal.Volume <= 0)
										{
											calculatedPositions.Remove(priceVal);
											PositionToClose = calculatedPositions.LastOrDefault();
										}
									}

									continue;
								}

								var positionValue = calculatedPositions.FirstOrDefault(t => t.Price == priceValue.Price);
								if (positionValue == null)
								{
									positionValue = new PositionValue(priceValue.Price, volume);
									PositionToClose = positionValue;
									calculatedPositions.Add(positionValue);
								}
								else
								{
									PositionToClose = positionValue;
									positionValue.Volume += volume;
								}
							}
						}
					}
				}

				// Assigned as a fresh list rather than being modified in place.
				PositionsByPrice = calculatedPositions;
			}

			#endregion
		}

		#endregion

		/// <summary>
		/// A mutable price/volume pair, whose Volume grows or shrinks while positions are
		/// aggregated.
		/// </summary>
		class PositionValue
		{
			public decimal Price { get; set; }
			public decimal Volume { get; set; }

			public PositionValue(decimal price, decimal volume)
			{
				Price = price;
				Volume = volume;
			}
		}

		#region Class CalbeVanCollector

		/// <summary>
		/// Keeps recent trades for display, both single prints and cumulative trades that keep
		/// growing, in arrival order in one shared list.
		/// </summary>
		class CalbeVanCollector
		{
			#region Nested types

			/// <summary>
			/// For a price range, MiddlePrice is the mean and Min/Max are set. For example, first
			/// 100 and last 102 give a middle of 101. A single price sets IsOnePrice, and the
			/// constructor leaves Min/Max at zero.
			/// </summary>
			public class TradeInfo
			{
				#region Properties

				public decimal Volume { get; set; }

				public bool ShowVolume { get; set; }

				public decimal FirstPrice { get; set; }

				public decimal LastPrice { get; set; }

				public decimal MiddlePrice { get; set; }

				public bool IsBuy { get; set; }

				public bool IsOnePrice { get; set; }

				public Rectangle Rectangle { get; set; }
				public string StrVol { get; set; }

				public decimal MinPrice { get; set; }
				public decimal MaxPrice { get; set; }
				#endregion

				#region Constructors

				public TradeInfo(decimal firstPrice, decimal lastPrice, decimal volume, bool isBuy)
				{
					FirstPrice = firstPrice;
					LastPrice = lastPrice;

					if (FirstPrice != LastPrice)
					{
						MiddlePrice = (FirstPrice + LastPrice) / 2;
						MinPrice = Math.Min(FirstPrice, LastPrice);
						MaxPrice = Math.Max(FirstPrice, LastPrice);
					}
					else
					{
						MiddlePrice = FirstPrice;
						IsOnePrice = true;
					}

					Volume = volume;
					IsBuy = isBuy;
					ShowVolume = true;
				}

				/// <summary>
				/// FirstPrice stays fixed, while the last price and volume are replaced and the
				/// derived prices recomputed.
				/// </summary>
				public void Update(decimal lastPrice, decimal volume)
				{
					LastPrice = lastPrice;
					Volume = volume;

					if (FirstPrice != LastPrice)
					{
						MiddlePrice = (FirstPrice + LastPrice) / 2;
						IsOnePrice = false;
						MinPrice = Math.Min(FirstPrice, LastPrice);
						MaxPrice = Math.Max(FirstPrice, LastPrice);
					}
					else
					{
						MiddlePrice = FirstPrice;
						IsOnePrice = true;
					}
				}

				#endregion
			}

			#endregion

			#region Fields

			private readonly List<TradeInfo> _trades = new List<TradeInfo>();

			private TradeInfo _lastTradeInfo;
			private Filter _calbeVanFilter;

			#endregion

			#region Public methods

			public void OnNewTrade(MarketDataArg trade)
			{
				lock (_trades)
				{
					// A single trade becomes a one-price entry and leaves _lastTradeInfo
					// untouched.
					_trades.Add(new TradeInfo(trade.Price, trade.Price, trade.Volume, trade.Direction == TradeDirection.Buy));

					// Past 550 entries, the oldest 50 are dropped.
					if (_trades.Count > 550)
						_trades.RemoveRange(0, 50);
				}
			}

			public void OnCumulativeTrade(CumulativeTrade trade)
			{
				lock (_trades)
				{
					var info = new TradeInfo(trade.FirstPrice, trade.Lastprice, trade.Volume,
						trade.Direction == TradeDirection.Buy);

					_trades.Add(info);
					_lastTradeInfo = info;

					// Cumulative trades trim the shared list at a lower threshold, 150 entries,
					// again dropping the oldest 50.
					if (_trades.Count > 150)
						_trades.RemoveRange(0, 50);
				}
			}

			/// <summary>
			/// Extends the most recent cumulative entry in place. If there is none, a new entry is
			/// started.
			/// </summary>
			public void OnUpdateCumulativeTrade(CumulativeTrade trade)
			{
				if (_lastTradeInfo == null)
				{
					OnCumulativeTrade(trade);
					return;
				}

				_lastTradeInfo.Update(trade.Lastprice, trade.Volume);
			}

			public void OnNewSmallCumulativeTrade()
			{
				// Forgetting the last entry makes the next update start a new one.
				_lastTradeInfo = null;
			}

			public IEnumerable<TradeInfo> GetTrades(int count)
			{
				lock (_trades)
				{
					var totalCount = _trades.Count;
					// Returns the newest count entries, oldest first, as a new list. A count
					// larger than the list returns everything, and zero returns nothing.
					var firstIndex = Math.Max(totalCount - count, 0);

					return _trades.GetRange(firstIndex, totalCount - firstIndex);
				}
			}

			public void Clear()
			{
				lock (_trades)
				{
					_trades.Clear();
				}
			}

			#endregion
		}

		#endregion

		#region Class PingWatcher

		/// <summary>
		/// Measures latency for recently sent orders as the time from sending to the first "new"
		/// notification.
		/// </summary>
		class PingWatcher
		{
			#region Fields

			private class PingOrderInfo
			{
				public Order Order { get; private set; }
				public DateTime SendOrderTime { get; set; }
				public DateTime? FirstChangingOrderTime { get; set; }
				public DateTime? FirstNewOrderTime { get; set; }
				public DateTime? FirstActiveStateOrderTime { get; set; }

				public PingOrderInfo(Order order)
				{
					Order = order;
					SendOrderTime = DateTime.Now;
				}
			}

			private readonly List<PingOrderInfo> _orders = new List<PingOrderInfo>();
			
			private object _syncRoot = new object();

			#endregion

			#region Public methods

			public void OnOpenOrder(Order order)
			{
				lock (_syncRoot)
				{
					_orders.Add(new PingOrderInfo(order));
					// Only the three most recent orders are tracked.
					if (_orders.Count > 3)
						_orders.RemoveAt(0);
				}
			}

			public void OnNewOrder(Order order)
			{
				lock (_syncRoot)
				{
					// Matches by reference, so only the same Order instance is found.
					var info = _orders.FirstOrDefault(t => ReferenceEquals(t.Order, order));
					if (info != null)
						info.FirstNewOrderTime = DateTime.Now;
				}
			}

			public void OnChangingOrder(Order order)
			{
				lock (_syncRoot)
				{
					var info = _orders.FirstOrDefault(t => ReferenceEquals(t.Order, order));
					if (info != null)
					{
						// Only the first change time and the first time the order is seen Active
						// are recorded.
						info.FirstChangingOrderTime ??= DateTime.Now;
						if (order.State == OrderStates.Active && info.FirstActiveStateOrderTime == null)
							info.FirstActiveStateOrderTime = DateTime.Now;
					}
				}
			}

			public List<int?> GetPings()
			{
				var pings = new List<int?>();

				lock (_syncRoot)
				{
					// Gives one entry per tracked order, oldest first, as whole milliseconds. An
					// entry is null until the new-order callback arrives. For example, sent at
					// .000 and acknowledged at .250 gives 250.
					foreach (var info in _orders)
					{
						if (info.FirstNewOrderTime == null)
							pings.Add(null);
						else
							pings.Add((int)(info.FirstNewOrderTime.Value - info.SendOrderTime).TotalMilliseconds);
					}
				}

				return pings;
			}

			#endregion
		}

		#endregion

		#region Class DomFilter
		
		/// <summary>
		/// Pairs a filter with a WPF colour and keeps a System.Drawing copy of that colour for
		/// rendering.
		/// </summary>
		public class DomFilter : INotifyPropertyChanged
		{
			private System.Windows.Media.Color _color;

			[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Filter), Order = 5)]
			public Filter Filter { get; set; }

			[Browsable(false)]
			public Color DrawingColor { get; private set; }

			[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), Order = 5)]
			public System.Windows.Media.Color Color
			{
				get => _color;
				set
				{
					_color = value;
					// Converted on every set, so DrawingColor always matches Color.
					DrawingColor = System.Drawing.Color.FromArgb(_color.A, _color.R, _color.G, _color.B);
					OnPropertyChanged();
				}
			}

			public override string ToString() => "";

			public event PropertyChangedEventHandler PropertyChanged;

			protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}

			private void OnFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				OnPropertyChanged(nameof(Filter));
			}
		}
		#endregion

		#region Class PaceCalculator

		partial class PaceCalculator
		{
			#region Fields

			/// <summary>
			/// Each batch is stored with the local time it arrived.
			/// </summary>
			private readonly List<Tuple<DateTime, IEnumerable<MarketDataArg>>> _trades 
				= new List<Tuple<DateTime, IEnumerable<MarketDataArg>>>();

			private object _syncRoot;

			private FilterInt _interval;

			#endregion

			#region Properties

			public decimal Speed { get; private set; }
			public decimal BidsSpeed { get; private set; }
			public decimal AsksSpeed { get; private set; }

			public FilterInt Interval { get => _interval; set =>_interval = value; }

			#endregion

			/// <summary>
			/// Every trade adds to Speed. Buy trades also add to AsksSpeed and sell trades to
			/// BidsSpeed, while other directions count only in Speed.
			/// </summary>
			public void AddTrades(IEnumerable<MarketDataArg> trades)
			{
				lock (_syncRoot)
				{
					_trades.Add(new Tuple<DateTime, IEnumerable<MarketDataArg>>(DateTime.Now, trades));
				}

				foreach (var trade in trades)
				{
					Speed += trade.Volume;
					if (trade.Direction == TradeDirection.Buy)
						AsksSpeed += trade.Volume;
					else if (trade.Direction == TradeDirection.Sell)
						BidsSpeed += trade.Volume;
				}
			}
		}

		#endregion

		#endregion
	}
}
