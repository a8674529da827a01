/*
 * Registers the Android settings, permission, device and logging services with the Autofac
 * container. The device service class is chosen once, at registration, from the SIM slot count the
 * telephony manager reports.
 */
using TorreRio.Core.Services.Logging;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using TorreRio.Droid.Services.Logging;
using TorreRio.Core.Infrastructure.DependencyManagement;
using Autofac;
using TorreRio.Droid.Services.Platforms;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Droid.Infrastructure
{
    public class DependencyRegistrar : IDependencyRegistrar
    {
        public int Order => 1;
        public void Register(ContainerBuilder builder)
        {
            // Settings and device services are single shared instances, while the permission
            // service and the logger get a new instance on each resolve.
            builder.RegisterType<DroidSettingsService>().As<ISettingsService>().SingleInstance();
            builder.RegisterType<DroidPermissionService>().As<IPermissionService>();
            // The multi-SIM receiver and listener act only with the multi-SIM service, so a phone
            // with more than one SIM slot gets it.
            var telephonyManager = (TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);
            // Both interfaces come from one registration, so they resolve to the same singleton
            // object.
            builder.RegisterType(telephonyManager.PhoneCount > 1 ? typeof(DroidDeviceMultiSimService) : typeof(DroidDeviceSingleSimService)).As<IDeviceService>().As<IDroidDeviceService>().SingleInstance();
            builder.RegisterType<DroidLogger>().As<ILogger>();
        }
    }
}
