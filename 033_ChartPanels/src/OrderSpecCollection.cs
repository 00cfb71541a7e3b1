/*
 * Holds a replaceable list of order templates: AddOrderSpec builds the list up, and ToString
 * renders it as text.
 */
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;

/// <summary>
/// 订单模板集合
/// </summary>
public sealed class OrderSpecCollection
{
	private List<OrderTemplate> _orderSpecs = new List<OrderTemplate>();

	public OrderSpecCollection()
	{
	}

	/// <summary>
	/// 获取订单模板列表
	/// </summary>
	public List<OrderTemplate> GetOrderSpecs()
	{
		return _orderSpecs;
	}

	/// <summary>
	/// 设置订单模板列表
	/// </summary>
	public void SetOrderSpecs(List<OrderTemplate> orderSpecs)
	{
		// The given list object itself is stored, so the caller's list and later additions share
		// one instance.
		_orderSpecs = orderSpecs;
	}

	/// <summary>
	/// 添加订单模板,数量为0或名称为空时忽略
	/// </summary>
	public void AddOrderSpec(string name, int quantity, bool isBuy)
	{
		// A zero quantity or an exactly empty name is skipped silently; negative quantities are
		// still added.
		if (quantity != 0 && name != string.Empty)
		{
			GetOrderSpecs().Add(new OrderTemplate
			{
				Direction = isBuy ? OrderDirections.Buy : OrderDirections.Sell,
				FallbackName = name,
				Quantity = quantity
			});
		}
	}

	public override string ToString()
	{
		// Concatenates each template's text followed by a string looked up by a fixed key; a null
		// entry contributes only that looked-up string.
		return GetOrderSpecs().Aggregate(string.Empty,
			(current, spec) => current + spec?.ToString() + EmbeddedStringLoader.Lookup(1805336453));
	}
}
