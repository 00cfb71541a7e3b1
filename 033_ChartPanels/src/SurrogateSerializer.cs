/*
 * A data contract serializer whose surrogate provider can be swapped at runtime. The override
 * returns whatever was last passed to SetSurrogateProvider, which is null until that call is made.
 */
using System.Runtime.Serialization;

public sealed class SurrogateSerializer : Utils.Common.Serialization.DataContractSerializer
{
	private ISerializationSurrogateProvider _serializationSurrogateProvider;

	public ISerializationSurrogateProvider GetSurrogateProvider() => _serializationSurrogateProvider;

	public void SetSurrogateProvider(ISerializationSurrogateProvider serializationSurrogateProvider)
	{
		_serializationSurrogateProvider = serializationSurrogateProvider;
	}

	/// <inheritdoc/>
	protected override ISerializationSurrogateProvider GetSerializationSurrogateProvider() =>
		GetSurrogateProvider();
}
