using Autofac;

namespace TorreRio.Core.Infrastructure.DependencyManagement
{
    /// <summary>
    /// Registers one assembly's services in the engine's container; registrars run by Order.
    /// </summary>
    public interface IDependencyRegistrar
    {
        int Order { get; }

        void Register(ContainerBuilder builder);
    }
}
