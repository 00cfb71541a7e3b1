/*
 * Maps a server record to a database table through LinqToDB attributes and describes it as text.
 * Id is an identity primary key, and Type, Name, EndPoint and Priority carry Column attributes.
 * SupportedMarketDataTypes and IsCompressionSupported have no Column attribute.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using LinqToDB.Mapping;
using BRARIVIA.Core.Models;
using Utils.Common;

namespace BRARIVIA.Core.Server
{
	#region ServerDescription

	/// <summary>
	/// Описывает сервер со ссылками.
	/// </summary>
	[Table(nameof(ServerDescription))]
	public class ServerDescription
	{
		#region fields

		private Int64 _id;
		private ServerTypes _type;
		private String _name;
		private String _endPoint;
		private Int32 _priority;
		private SupportedMarketDataType[] _supportedMarketDataTypes;
		private Boolean _isCompressionSupported;

		#endregion

		#region public properties

		/// <summary>
		/// Идентификатор.
		/// </summary>
		[PrimaryKey, Identity]
		public Int64 Id { get => _id; set => _id = value; }

		/// <summary>
		/// Тип сервера.
		/// </summary>
		[Column]
		public ServerTypes Type { get => _type; set => _type = value; }

		/// <summary>
		/// Название сервера.
		/// </summary>
		[Column]
		public String Name { get => _name; set => _name = value; }

		/// <summary>
		/// Строка подключения к серверу.
		/// </summary>
		[Column]
		public String EndPoint { get => _endPoint; set => _endPoint = value; }

		/// <summary>
		/// Приоритет коннекта.
		/// </summary>
		[Column]
		public Int32 Priority { get => _priority; set => _priority = value; }

		/// <summary>
		/// Поддерживаемые типы торгуемых инструментов.
		/// </summary>
		public SupportedMarketDataType[] SupportedMarketDataTypes { get => _supportedMarketDataTypes; set => _supportedMarketDataTypes = value; }

		/// <summary>
		/// Поддержка компрессии.
		/// </summary>
		public Boolean IsCompressionSupported { get => _isCompressionSupported; set => _isCompressionSupported = value; }

		#endregion

		#region overrided Object members

		/// <summary>
		/// Id and IsCompressionSupported are left out of the text. The interpolation "{{{_}}}"
		/// wraps each market data type's own text in literal braces before the entries are joined.
		/// The result ends with a trailing ", ". Select throws if SupportedMarketDataTypes has been
		/// set to null.
		/// </summary>
		public override String ToString()
			=> $"{nameof(Type)}: {Type}, {nameof(Name)}: {Name}, {nameof(EndPoint)}: {EndPoint}, {nameof(Priority)}: {Priority}, {nameof(SupportedMarketDataTypes)}: [{SupportedMarketDataTypes.Select(_ => $"{{{_}}}").Join(", ")}], ";

		#endregion

		#region prohibited

		/// <summary>
		/// Starts with an empty array so that ToString and collection checks over the supported
		/// types work without a null check. The setter can still assign null later.
		/// </summary>
		public ServerDescription()
			=> SupportedMarketDataTypes	= Array.Empty<SupportedMarketDataType>();

		#endregion
	}

	#endregion
}
