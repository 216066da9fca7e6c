// Stand-in for Xamarin.Essentials (device API; the served package's portable build throws for
// every device call): the permissions the app asks for. This device grants them all.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Granted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }

        public class Photos : BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(PermissionStatus.Granted);
    }
}
