/*
 * Maps platform-neutral permission values to Android manifest permissions, checks whether they are
 * granted, and asks the current activity to request the missing ones. SMS and call-log permissions
 * also depend on the assistant role, which HasRoleAssistant reports as held. HasPermission and
 * RequestPermissions log errors through the resolved ILogger and return false instead of throwing.
 * RequestPermissions can still throw for an unmapped value, because it maps permissions outside
 * its try block.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Plugin.CurrentActivity;
using System;
using System.Diagnostics;
using System.Linq;

namespace TorreRio.Droid.Services.Platforms
{
    public class DroidPermissionService : IPermissionService
    {
        public bool HasPermission(PlatformPermission permission)
        {
            try
            {
                // These five count as missing without the assistant role, even when the manifest
                // permission is granted.
                if ((permission == PlatformPermission.SendSMS
                 || permission == PlatformPermission.ReadSMS
                 || permission == PlatformPermission.WriteSMS
                 || permission == PlatformPermission.ReadCallLog
                 || permission == PlatformPermission.WriteCallLog)
                    && HasRoleAssistant() == false)
                {
                    return false;
                }

                var permissionToCheck = GetAndroidPermission(permission);

                // Unmapped values throw inside GetAndroidPermission and land in the catch below,
                // which also answers false.
                if (string.IsNullOrEmpty(permissionToCheck))
                {
                    return false;
                }

                return ContextCompat.CheckSelfPermission(Android.App.Application.Context, permissionToCheck) == Permission.Granted;
            }
            catch (Exception ex)
            {
                EngineContext.Current.Resolve<ILogger>().Warning(0, "HasPermission.Error", ex);
            }

            return false;
        }

        /// <summary>
        /// Stops at the first missing permission, and an empty list returns true.
        /// </summary>
        public bool HasPermissions(params PlatformPermission[] permissions)
        {
            foreach (var permission in permissions)
            {
                if (HasPermission(permission) == false)
                {
                    return false;
                }
            }

            return true;
        }

        public bool RequestPermission(PlatformPermission permission)
        {
            return RequestPermissions(new PlatformPermission[] { permission });
        }

        public bool RequestPermissions(PlatformPermission[] permissions)
        {
            // A null array is treated as empty, which returns false below.
            permissions = permissions ?? new PlatformPermission[0];

            // HasPermission swallows unmapped values, but GetAndroidPermission here is outside the
            // try block, so the exception reaches the caller.
            var permissionsToRequest = permissions.Where(i => HasPermission(i) == false).Select(i => GetAndroidPermission(i)).ToArray();

            if (permissionsToRequest.Any() == false)
            {
                // False also when everything is already granted, so false alone does not mean
                // denial.
                return false;
            }

            try
            {
                var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

                var showRequiredPermissions = new string[0];
                // Nothing is listed in showRequiredPermissions, so this filter keeps every missing
                // permission.
                var permissionsRequestToRequest = permissionsToRequest.Where(i => showRequiredPermissions.Contains(i) == false).ToArray();

                Debug.WriteLine($"Request permissions: {string.Join(";", permissionsRequestToRequest)}");
                Debug.WriteLine($"Show required permissions: {string.Join(";", showRequiredPermissions)}");

                if (showRequiredPermissions.Any())
                {
                    return false;
                }

                if (permissionsRequestToRequest.Any())
                {
                    // The request is asynchronous, so returning true only means the dialog was
                    // asked for, and the outcome reaches the activity's permission result handler
                    // under code 16388.
                    ActivityCompat.RequestPermissions(activity, permissionsRequestToRequest, 16388);
                }

                return true;
            }
            catch (Exception ex)
            {
                EngineContext.Current.Resolve<ILogger>().Warning(0, "RequestPermissions.Error", ex);
            }

            return false;
        }

        /// <summary>
        /// Reports the role as held, so the SMS and call-log check in HasPermission always falls
        /// through to the manifest check.
        /// </summary>
        public bool HasRoleAssistant()
        {
            return true;            
        }

        /// <summary>
        /// Returns true without requesting anything.
        /// </summary>
        public bool RequestRoleAssistant()
        {
            return true;
        }

        private string GetAndroidPermission(PlatformPermission permission)
        {
            switch (permission)
            {
                case PlatformPermission.ReadPhoneStatus: return Manifest.Permission.ReadPhoneState;
                case PlatformPermission.SendSMS: return Manifest.Permission.SendSms;
                // AccessLocation maps to coarse location only.
                case PlatformPermission.AccessLocation: return Manifest.Permission.AccessCoarseLocation;
                case PlatformPermission.AccessNetworkState: return Manifest.Permission.AccessNetworkState;
                case PlatformPermission.ReadSMS: return Manifest.Permission.ReadSms;
                case PlatformPermission.WriteSMS: return Manifest.Permission.WriteSms;
                case PlatformPermission.ReadBatteryStats: return Manifest.Permission.BatteryStats;
                case PlatformPermission.ReadContacts: return Manifest.Permission.ReadContacts;
                case PlatformPermission.ReadCallLog: return Manifest.Permission.ReadCallLog;
                case PlatformPermission.WriteCallLog: return Manifest.Permission.WriteCallLog;
                case PlatformPermission.ReadVoicemail: return Manifest.Permission.ReadVoicemail;
                case PlatformPermission.WriteVoicemail: return Manifest.Permission.WriteVoicemail;
                case PlatformPermission.READ_EXTERNAL_STORAGE: return Manifest.Permission.ReadExternalStorage;
                case PlatformPermission.WRITE_EXTERNAL_STORAGE: return Manifest.Permission.WriteExternalStorage;
            }

            // Reached for any enum value without a case above.
            throw new NotImplementedException($"Unknown permission: {permission}");
        }
    }
}
