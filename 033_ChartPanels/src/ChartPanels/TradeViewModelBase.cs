/*
 * Editable view model for a single trade, used to create or edit a MyTrade. The constructor builds
 * lookup lists of portfolios and securities, deduplicated by key. OnModelChanged copies a model's
 * fields into the notifying properties, and CreateItem writes them back into the model. CopyTo
 * also turns the chosen account and security ids into the matching Portfolio and Security objects
 * from those lookup lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DevExpress.Mvvm.POCO;
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;

namespace ChartPanels;

internal abstract class TradeViewModelBase : ItemFactoryBase<MyTrade>
{
	private string id;

	private string orderId;

	private string accountId;

	private string securityId;

	private DateTime time;

	private OrderDirections orderDirection;

	private decimal price;

	private decimal volume;

	/// <summary>
	/// Lookup list built once in the constructor; the setter is protected and raises no change
	/// notification.
	/// </summary>
	private IEnumerable<PortfolioViewModel> portfoliosSource;

	private IEnumerable<SecurityProxy> securitiesSource;

	[System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = "Account")]
	[Required]
	public string AccountID
	{
		get
		{
			return accountId;
		}
		set
		{
			// Notification is raised only when the value really changes, so reassigning the same
			// id stays silent.
			if (accountId != value)
			{
				accountId = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805263015));
			}
		}
	}

	[System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = "Instrument")]
	[Required]
	public string SecurityId
	{
		get
		{
			return securityId;
		}
		set
		{
			if (securityId != value)
			{
				securityId = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805257429));
			}
		}
	}

	[System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = "Time")]
	[DateRange("01/01/1900", "12/31/9999")]
	public DateTime Time
	{
		get
		{
			return time;
		}
		set
		{
			if (!(time == value))
			{
				time = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805382146));
			}
		}
	}

	[System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = "Direction")]
	public OrderDirections OrderDirection
	{
		get
		{
			return orderDirection;
		}
		set
		{
			if (orderDirection != value)
			{
				orderDirection = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805254993));
			}
		}
	}

	[System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = "Price")]
	public decimal Price
	{
		get
		{
			return price;
		}
		set
		{
			if (price != value)
			{
				price = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805262984));
			}
		}
	}

	[System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = "Volume")]
	public decimal Volume
	{
		get
		{
			return volume;
		}
		set
		{
			if (volume != value)
			{
				volume = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805329795));
			}
		}
	}

	[Browsable(false)]
	public IEnumerable<PortfolioViewModel> PortfoliosSource
	{
		get
		{
			return portfoliosSource;
		}
		protected set
		{
			portfoliosSource = value;
		}
	}

	[Browsable(false)]
	public IEnumerable<SecurityProxy> SecuritiesSource
	{
		get
		{
			return securitiesSource;
		}
		protected set
		{
			securitiesSource = value;
		}
	}

	[Browsable(false)]
	public string Id
	{
		get
		{
			return id;
		}
		set
		{
			if (!(id == value))
			{
				id = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805331737));
			}
		}
	}

	[Browsable(false)]
	public string OrderId
	{
		get
		{
			return orderId;
		}
		set
		{
			if (orderId != value)
			{
				orderId = value;
				base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805254983));
			}
		}
	}

	/// <summary>
	/// Both lookup lists are built before any model is loaded, so the id-to-object resolution in
	/// CopyTo already has data to search.
	/// </summary>
	protected TradeViewModelBase(IEnumerable<Portfolio> portfolios, IEnumerable<Security> securities)
	{
		PortfoliosSource = CreatePortfolioViewModels(portfolios);
		SecuritiesSource = CreateSecurityViewModels(securities);
	}

	/// <inheritdoc />
	public override MyTrade CreateItem()
	{
		// No new trade is made here: the object from Model gets the edited values and is returned.
		MyTrade myTrade = Model;
		CopyTo(myTrade);
		return myTrade;
	}

	protected void CopyTo(MyTrade model)
	{
		model.Id = Id;
		model.OrderId = OrderId;
		model.Time = Time;
		model.AccountID = AccountID;
		model.SecurityId = SecurityId;
		model.OrderDirection = OrderDirection;
		model.Price = Price;
		model.Volume = Volume;
		// Each lookup returns null when its list is null or no entry carries the chosen id.
		// Because ids are unique after grouping, at most one entry can match. For example, an
		// AccountID absent from every portfolio sets Portfolio to null.
		model.Portfolio = PortfoliosSource?.FirstOrDefault((PortfolioViewModel p) => p.AccountID == AccountID)?.Model;
		model.Security = SecuritiesSource?.FirstOrDefault((SecurityProxy sv) => sv.SecurityId == SecurityId)?.Model;
	}

	/// <summary>
	/// Assigning through the setters lets each changed field notify the view; the lookup lists are
	/// left untouched.
	/// </summary>
	protected override void OnModelChanged(MyTrade model)
	{
		Id = model.Id;
		OrderId = model.OrderId;
		Time = model.Time;
		AccountID = model.AccountID;
		SecurityId = model.SecurityId;
		OrderDirection = model.OrderDirection;
		Price = model.Price;
		Volume = model.Volume;
	}

	private IEnumerable<SecurityProxy> CreateSecurityViewModels(IEnumerable<Security> securities)
	{
		// GroupBy keeps the first security for each SecurityId, so duplicates collapse to one
		// proxy. ToArray runs the query once, so the same proxy instances are returned on every
		// read. A null argument makes GroupBy throw.
		return securities.GroupBy((Security s) => s.SecurityId).Select((IGrouping<string, Security> g) => new SecurityProxy(g.First()).SetParentViewModel(this)).ToArray();
	}

	private IEnumerable<PortfolioViewModel> CreatePortfolioViewModels(IEnumerable<Portfolio> portfolios)
	{
		// Same scheme for portfolios, keyed by AccountID.
		return portfolios.GroupBy((Portfolio p) => p.AccountID).Select((IGrouping<string, Portfolio> g) => new PortfolioViewModel(g.First()).SetParentViewModel(this)).ToArray();
	}
}
