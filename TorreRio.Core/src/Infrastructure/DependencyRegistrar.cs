using Autofac;
using TorreRio.Core.Infrastructure.DependencyManagement;
using TorreRio.Core.Services;

namespace TorreRio.Core.Infrastructure
{
    /// <summary>
    /// Autofac registrations of the Core services.
    /// </summary>
    public class DependencyRegistrar : IDependencyRegistrar
    {
        public int Order => 0;

        public void Register(ContainerBuilder builder)
        {
            // A single instance, because it holds the slots' request queues.
            builder.RegisterType<GalraVexClient>().As<IGalraVexClient>().SingleInstance();
        }
    }
}
