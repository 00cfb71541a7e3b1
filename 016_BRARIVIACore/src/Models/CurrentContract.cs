using LinqToDB.Mapping;
using Utils.Common.Database;
using System;

namespace BRARIVIA.Core.Models
{
	/// <summary>
	/// Текущий контракт
	/// </summary>
	[Table("CurrentContract")]
	public class CurrentContract : IDatabaseEntity
	{
		long id;
		long continuousId;
		Contract continuous;
		long currentId;
		Contract current;
		DateTime date;

		/// <summary>
		/// Идентификатор
		/// </summary>
		[Column]
		[PrimaryKey]
		public long Id
		{
			get => id;
			set => id = value;
		}

		/// <summary>
		/// Идентификатор непрерывного контракта
		/// </summary>
		[Column]
		public long ContinuousId
		{
			// A loaded Continuous contract takes precedence over the stored key; setting the
			// association does not update that key.
			get => Continuous?.Id ?? continuousId;
			set => continuousId = value;
		}

		/// <summary>
		/// Непрерывный контракт
		/// </summary>
		[Association(ThisKey = "ContinuousId", OtherKey = "Id")]
		public Contract Continuous
		{
			get => continuous;
			set => continuous = value;
		}

		/// <summary>
		/// Идентификатор текущего контракта
		/// </summary>
		[Column]
		public long CurrentId
		{
			// Same rule as ContinuousId: the loaded Current contract's Id wins, and the raw key is
			// only a fallback.
			get => Current?.Id ?? currentId;
			set => currentId = value;
		}

		/// <summary>
		/// Текущий контракт
		/// </summary>
		[Association(ThisKey = "CurrentId", OtherKey = "Id")]
		public Contract Current
		{
			get => current;
			set => current = value;
		}

		/// <summary>
		/// Дата
		/// </summary>
		[Column]
		public DateTime Date
		{
			// Stored as given; no time zone or time-of-day handling is applied here.
			get => date;
			set => date = value;
		}
	}
}
