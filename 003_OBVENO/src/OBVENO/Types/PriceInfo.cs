/*
 * Decodes and encodes fixed-size price-level records. The byte constructor reads one 24-byte slot
 * and scales its three volume fields by a multiplier, while GetBytes writes either that 24-byte
 * layout or a longer 36-byte one. Time in seconds and Milliseconds are two views of one timestamp,
 * and each setter updates the other.
 */
using System;
using System.Collections.Generic;

namespace OBVENO.Types
{
	public class PriceInfo
	{
		private uint _time;
		
		private double _milliseconds;
		
		public PriceInfo()
		{
		}

		/// <summary>
		/// Number selects the slot. For example, number 2 starts at byte 48, so Bid is read from
		/// byte 56 and Time from byte 68.
		/// </summary>
		public PriceInfo(byte[] bytes, int number, decimal multiplier)
		{
			Price = BitConverter.ToInt32(bytes, number * 24);
			
			Ticks = BitConverter.ToInt32(bytes, number * 24 + 4);
			
			Bid = BitConverter.ToInt32(bytes, number * 24 + 8) * multiplier;
			
			Ask = BitConverter.ToInt32(bytes, number * 24 + 12) * multiplier;
			
			Between = BitConverter.ToInt32(bytes, number * 24 + 16) * multiplier;
			
			Time = BitConverter.ToUInt32(bytes, number * 24 + 20);
			
			// A zero time is stored as 1 second, which is 1000 ms.
			if (Time == 0)
				Time += 1;
		}
		
		public int Price { get; set; }
		
		public decimal Bid { get; set; }
		
		public decimal Ask { get; set; }
		
		public decimal Between { get; set; }
		
		public int Ticks { get; set; }
		
		public uint Time
		{ 
			get => _time;
			set
			{
				_time = value;
				_milliseconds = value * 1000.0;
			}
		}
		
		public decimal Vol => Ask + Bid + Between;
		
		public decimal Delta => Ask - Bid;
		
		public double Milliseconds
		{
			get => _milliseconds;
			set
			{
				_milliseconds = value;
				// Truncates: setting 2500 ms gives Time 2, while Milliseconds keeps 2500.
				_time = (uint)(value / 1000);
			}
		}
		
		#region methods
		
		/// <summary>
		/// Sums counts and volumes into this level and leaves Price unchanged. The time is added
		/// through Milliseconds, so Time is recomputed from the total.
		/// </summary>
		public void AddPriceInfo(PriceInfo inf)
		{
			Ticks += inf.Ticks;
			Ask += inf.Ask;
			Between += inf.Between;
			Bid += inf.Bid;
			Milliseconds += inf.Milliseconds;
		}
		
		public PriceInfo GetCopy() => (PriceInfo)MemberwiseClone();

		public List<byte> GetBytes(bool isNewVersion, int OI = 0)
		{
			var bfr = new List<byte>();
			if(isNewVersion)
			{
				bfr.AddRange(BitConverter.GetBytes(Price));
				bfr.AddRange(BitConverter.GetBytes(Ticks));
				// Volumes are written as their decimal values cast to int, which drops any
				// fraction.
				bfr.AddRange(BitConverter.GetBytes((int)Bid));
				bfr.AddRange(BitConverter.GetBytes((int)Ask));
				bfr.AddRange(BitConverter.GetBytes((int)Between));	
				bfr.AddRange(BitConverter.GetBytes(Time));	
			}
			else
			{
				// Older 36-byte layout: a zero word follows Price, and OI is written twice before
				// Time.
				bfr.AddRange(BitConverter.GetBytes(Price));	
				bfr.AddRange(BitConverter.GetBytes(0));	
				bfr.AddRange(BitConverter.GetBytes(Ticks));	
				bfr.AddRange(BitConverter.GetBytes((int)Bid));	
				bfr.AddRange(BitConverter.GetBytes((int)Ask));	
				bfr.AddRange(BitConverter.GetBytes((int)Between));	
				bfr.AddRange(BitConverter.GetBytes(OI));	
				bfr.AddRange(BitConverter.GetBytes(OI));		
				bfr.AddRange(BitConverter.GetBytes(Time));	
			}
			return bfr;
		}
		
		public override string ToString() => $"Price:{Price}, Vol:{Vol:F0}, Ticks:{Ticks}, Ask:{Ask:F0}, Bid:{Bid:F0}, Between:{Between:F0}, Delta:{Delta:F0}";

		#endregion
	}
}
