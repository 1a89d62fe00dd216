// Stand-in for the framework's container builders, on Microsoft.Extensions.DependencyInjection.
using Microsoft.Extensions.DependencyInjection;
using Solribex.Infraestrutura.Dependency;

namespace Solribex.Framework.Infraestrutura.DependencyInversion;

public abstract class ContainerBuilder
{
    /// <summary>A new T per resolution, constructor arguments taken from the container.</summary>
    protected static ContainerRegistration CreateTransient<T>(ServiceContext? context) where T : class
        => new(typeof(T), false);

    /// <summary>Host entry: adds this builder's registrations to the services.</summary>
    public abstract void Registrar(IServiceCollection services);
}

public class ImmutableContainerBuilder(IEnumerable<ContainerRegistration> registrations) : ContainerBuilder
{
    public override void Registrar(IServiceCollection services)
    {
        foreach (var registration in registrations)
        {
            registration.Registrar(services);
        }
    }
}

public class ContainerRegistration
{
    private readonly Type type;
    private readonly bool abstractions;

    internal ContainerRegistration(Type type, bool abstractions) => (this.type, this.abstractions) = (type, abstractions);

    /// <summary>Also registers the type under its base classes (except object) and interfaces.</summary>
    public ContainerRegistration WithAbstractions() => new(type, true);

    internal void Registrar(IServiceCollection services)
    {
        services.AddTransient(type);
        if (!abstractions)
        {
            return;
        }

        for (var baseType = type.BaseType; baseType != null && baseType != typeof(object); baseType = baseType.BaseType)
        {
            services.AddTransient(baseType, type);
        }

        foreach (var abstraction in type.GetInterfaces())
        {
            services.AddTransient(abstraction, type);
        }
    }
}
