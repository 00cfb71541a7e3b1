using Autofac;

public sealed class ServicesModule : Module
{
	protected override void Load(ContainerBuilder builder)
	{
		// Registers nothing beyond what the base module does.
		base.Load(builder);
	}
}
