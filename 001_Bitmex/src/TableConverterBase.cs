/*
 * Base for table converters that stores three Type values given at construction. GetModelType,
 * GetRequestType and GetResponseType return them, alongside a JsonSerializer that only subclasses
 * can set.
 */
using System;
using Newtonsoft.Json;

internal abstract class TableConverterBase
{
	private readonly Type _dtoType;

	private readonly Type _dtoSetType;

	private readonly Type _dtoDtoConvertor;

	/// <summary>
	/// Null until a subclass calls SetSerializer, so GetSerializer returns null before that.
	/// </summary>
	private JsonSerializer _serializer;

	public abstract string TableName { get; }

	protected TableConverterBase(Type dtoType, Type dtoSetType, Type dtoDtoConvertor)
	{
		_dtoType = dtoType;
		_dtoSetType = dtoSetType;
		_dtoDtoConvertor = dtoDtoConvertor;
	}

	public Type GetModelType()
	{
		return _dtoType;
	}

	public Type GetRequestType()
	{
		return _dtoSetType;
	}

	public Type GetResponseType()
	{
		return _dtoDtoConvertor;
	}

	public JsonSerializer GetSerializer()
	{
		return _serializer;
	}

	protected void SetSerializer(JsonSerializer serializer)
	{
		_serializer = serializer;
	}
}
