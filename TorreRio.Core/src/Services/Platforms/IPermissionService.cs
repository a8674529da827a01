namespace TorreRio.Core.Services.Platforms
{
    public interface IPermissionService
    {
        bool HasPermission(PlatformPermission permission);
        bool HasPermissions(params PlatformPermission[] permissions);
        bool RequestPermission(PlatformPermission permission);
        bool RequestPermissions(PlatformPermission[] permissions);
        bool HasRoleAssistant();
        bool RequestRoleAssistant();
    }
}
