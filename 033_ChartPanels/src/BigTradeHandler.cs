/*
 * Declares callback shapes for passing BigTrade values, one at a time or as a list.
 */
using System.Collections.Generic;
using OBVENO.Types;

public delegate void BigTradesListHandler(List<BigTrade> p0);

public delegate void BigTradeHandler(BigTrade p0);
