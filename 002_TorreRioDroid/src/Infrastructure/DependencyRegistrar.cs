using TorreRio.Core.Services.Logging;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TorreRio.Droid.Services.Logging;
using TorreRio.Core.Infrastructure.DependencyManagement;
using Autofac;
using TorreRio.Droid.Services.Platforms;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Droid.Infrastructure
{
    /// <summary>
    /// Autofac registrations for the Android implementations of core services.
    /// </summary>
    public class DependencyRegistrar : IDependencyRegistrar
    {
        public int Order => 1;
        public void Register(ContainerBuilder builder)
        {
            // Settings and device services are single instances. The permission service and logger
            // are created per resolve; the logger's buffer is static, so they still share it.
            builder.RegisterType<DroidSettingsService>().As<ISettingsService>().SingleInstance();
            builder.RegisterType<DroidPermissionService>().As<IPermissionService>();
            builder.RegisterType<DroidDeviceSingleSimService>().As<IDeviceService>().As<IDroidDeviceService>().SingleInstance();
            builder.RegisterType<DroidLogger>().As<ILogger>();
        }
    }
}
