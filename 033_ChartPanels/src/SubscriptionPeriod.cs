/*
 * Immutable value holding one subscription's data type, time span and active flag.
 */
using System;
using BRARIVIA.Core.Models;

internal sealed record SubscriptionPeriod(OBVENO.DataFeedsCore.SubscriptionType DataType, DateTime From, DateTime To, bool IsActive);
