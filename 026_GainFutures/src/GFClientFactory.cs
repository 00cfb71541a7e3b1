/*
 * Builds an IGFClient from a container composed by ApiCompositionRoot, with ProtoConnector as the
 * connector.
 */
using GF.Api;
using GF.Api.Impl;
using GF.Api.Impl.Connection;
using SimpleInjector;


internal static class GFClientFactory
{
	public static IGFClient CreateClient()
	{
		Container container = ApiCompositionRoot.Compose(new Container
		{
			Options = { AllowOverridingRegistrations = true }
		});
		// Overriding is allowed above so this registration can replace one made by Compose.
		container.RegisterSingleton<IConnectProtoClient, ProtoConnector>();
		container.Verify();
		return container.GetInstance<IGFClient>();
	}
}
