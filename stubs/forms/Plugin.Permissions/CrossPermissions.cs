// Stand-in for the Permissions plugin (assembly Plugin.Permissions). The user's answers come from the setting
// MILETRO_PERMISSIONS, e.g. "Location=Denied" (comma-separated); a permission it does not name is granted.
// Checks and requests answer that status; once a refused permission was requested, the rationale is due.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Location }

    public enum PermissionStatus { Unknown, Denied, Granted }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        readonly Dictionary<Permission, PermissionStatus> answers = new Dictionary<Permission, PermissionStatus>();
        readonly HashSet<Permission> asked = new HashSet<Permission>();

        CrossPermissions()
        {
            foreach (var entry in (Environment.GetEnvironmentVariable("MILETRO_PERMISSIONS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = entry.Split('=');
                if (pair.Length == 2 && Enum.TryParse(pair[0].Trim(), true, out Permission p) && Enum.TryParse(pair[1].Trim(), true, out PermissionStatus s))
                    answers[p] = s;
            }
        }

        PermissionStatus Answer(Permission p) => answers.TryGetValue(p, out var s) ? s : PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Answer(permission));

        // The system explains a permission again once the user has refused it.
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) =>
            Task.FromResult(asked.Contains(permission) && Answer(permission) == PermissionStatus.Denied);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions)
            {
                asked.Add(p);
                result[p] = Answer(p);
            }
            return Task.FromResult(result);
        }
    }
}
