// Stand-in for the GF API, which no registry serves: only the members the Gain Futures connector calls.
using SimpleInjector;

namespace GF.Api
{
	/// <summary>The API's client.</summary>
	public interface IGFClient
	{
	}
}

namespace GF.Api.Impl
{
	/// <summary>Registers the API's services in the container.</summary>
	public static class ApiCompositionRoot
	{
		public static Container Compose(Container container)
		{
			container.RegisterSingleton<IGFClient, GFClient>();
			return container;
		}
	}

	internal sealed class GFClient : IGFClient
	{
	}
}
