/*
 * Autofac module that registers one supplied storage object and each feed returned by its
 * GetRegistries as container services; ExternallyOwned stops the container from disposing any of
 * them.
 */
using System;

using OBVENO.DataFeedsCore;

using Autofac;

[Level(1)]
[ByteValues(0)]
internal sealed class EntityFactoryModule : Module
{
    private readonly IDataStorage _instance;
    public EntityFactoryModule(IDataStorage instance)
    {
        // Rejecting null here means Load never registers a null instance.
        if (instance is null)
            throw new ArgumentNullException("instance");
        _instance = instance;
    }
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterInstance(_instance).As<IEntityFactory, IDataStorage>().ExternallyOwned();

        foreach (IDataFeedBase feed in _instance.GetRegistries())
            builder.RegisterInstance(feed).AsSelf().AsImplementedInterfaces().ExternallyOwned();
    }
}
