/*
 * Service-resolution helpers exposed as extension methods on any object. Plain type lookups and
 * string-named lookups go through the CommonServiceLocator's current locator. Object-keyed
 * lookups, lifetime scopes and registration checks fetch the Autofac root container from
 * AutofacContainerProvider. The IResolveScope overloads cast the scope to AutofacResolveScope, so
 * they work only with scopes of that type, such as those returned by the BeginLifetimeScope and
 * BeginRequest methods here.
 */
using System;
using Autofac;
using Autofac.Core;
using Autofac.Core.Lifetime;
using CommonServiceLocator;
using BRARIVIA.Docking.Providers;

namespace BRARIVIA.Docking.Extensions;

public static class ResolveExtension
{
    public static object Resolve( this object item, Type serviceType )
    {
        // A null type is rejected before the locator is consulted.
        if( serviceType == null )
        {
            throw new ArgumentNullException( nameof( serviceType ) );
        }

        return ServiceLocator.Current.GetInstance( serviceType );
    }

    public static TService Resolve<TService>( this object item )
    {
        return ServiceLocator.Current.GetInstance<TService>();
    }

    public static TService TryResolve<TService>( this object item )
    {
        TService service;
        // ServiceLocator.Current is read outside the try block, so a failure to obtain the locator
        // still propagates; only failures from GetInstance become default.
        var locator = ServiceLocator.Current;

        try
        {
            service = locator.GetInstance<TService>();
        }
        catch
        {
            // Every exception is swallowed, so a null result (or zero for value types) cannot tell
            // an unregistered service apart from one whose construction failed.
            service = default;
        }

        return service;
    }

    public static TService Resolve<TService>( this object item, string key )
    {
        return ServiceLocator.Current.GetInstance<TService>( key );
    }

    public static TService TryResolve<TService>( this object item, string key )
    {
        TService service;

        try
        {
            // Unlike the unkeyed TryResolve, Current is read inside the try block here, so a
            // failure to obtain the locator also yields default.
            service = ServiceLocator.Current.GetInstance<TService>( key );
        }
        catch
        {
            service = default;
        }

        return service;
    }

    public static TService Resolve<TService>( this object item, object key )
    {
        // A string argument always binds to the string overload, so a string key reaches
        // ResolveKeyed only if it is cast to object.
        return ServiceLocator.Current.GetInstance<AutofacContainerProvider>().GetContainer().ResolveKeyed<TService>( key );
    }

    public static IResolveScope BeginLifetimeScope( this object item )
    {
        return new AutofacResolveScope( ServiceLocator.Current.GetInstance<AutofacContainerProvider>()
                                                       .GetContainer()
                                                       .BeginLifetimeScope() );
    }

    public static IResolveScope BeginLifetimeScope( this object item, object tag )
    {
        // Tagged scopes let registrations bound to a matching lifetime scope resolve inside them.
        return new AutofacResolveScope( ServiceLocator.Current.GetInstance<AutofacContainerProvider>()
                                                       .GetContainer()
                                                       .BeginLifetimeScope( tag ) );
    }

    public static IResolveScope BeginRequest( this object item )
    {
        // The scope uses Autofac's request tag, so services registered per request resolve within
        // it.
        return new AutofacResolveScope( ServiceLocator.Current.GetInstance<AutofacContainerProvider>()
                                                       .GetContainer()
                                                       .BeginLifetimeScope( MatchingScopeLifetimeTags.RequestLifetimeScopeTag ) );
    }

    public static TService Resolve<TService>( this IResolveScope scope )
    {
        if( scope == null )
        {
            throw new ArgumentNullException( nameof( scope ) );
        }

        // Any other IResolveScope implementation fails here with InvalidCastException.
        return ((AutofacResolveScope)scope).LifetimeScope.Resolve<TService>();
    }
    public static TService Resolve<TService>( this IResolveScope scope, string name )
    {
        if( scope == null )
        {
            throw new ArgumentNullException( nameof( scope ) );
        }

        return ((AutofacResolveScope)scope).LifetimeScope.ResolveNamed<TService>( name );
    }

    public static TService Resolve<TService>( this IResolveScope scope, object key )
    {
        if( scope == null )
        {
            throw new ArgumentNullException( nameof( scope ) );
        }

        return ((AutofacResolveScope)scope).LifetimeScope.ResolveKeyed<TService>( key );
    }

    public static bool IsRegistred<TService>( this object item )
    {
        // The check runs against the root container's registrations without creating an instance.
        return ServiceLocator.Current.GetInstance<AutofacContainerProvider>().GetContainer().IsRegisteredService( new TypedService( typeof( TService ) ) );
    }

    public static bool IsRegistred<TService>( this object item, object key )
    {
        // Autofac represents named services as KeyedService with a string key, so a string key
        // here also matches named registrations.
        return ServiceLocator.Current.GetInstance<AutofacContainerProvider>().GetContainer().IsRegisteredService( new KeyedService( key, typeof( TService ) ) );
    }
}
