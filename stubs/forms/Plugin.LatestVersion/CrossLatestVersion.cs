// Stand-in for the LatestVersion plugin (assembly Plugin.LatestVersion). The installed version is the running
// program's; the version the store offers comes from the setting MILETRO_LATEST_VERSION (e.g. "2.1.0"), and
// with no setting the installed version is the latest.
using System;
using System.Reflection;
using System.Threading.Tasks;
using Plugin.LatestVersion.Abstractions;

namespace Plugin.LatestVersion.Abstractions
{
    public interface ILatestVersion
    {
        string InstalledVersionNumber { get; }
        Task<string> GetLatestVersionNumber();
        Task<bool> IsUsingLatestVersion();
    }
}

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static ILatestVersion Current { get; } = new StoreVersion();

        class StoreVersion : ILatestVersion
        {
            public string InstalledVersionNumber =>
                (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();

            public Task<string> GetLatestVersionNumber() =>
                Task.FromResult(Environment.GetEnvironmentVariable("MILETRO_LATEST_VERSION") ?? InstalledVersionNumber);

            public async Task<bool> IsUsingLatestVersion()
            {
                var latest = Version.Parse(await GetLatestVersionNumber());
                var installed = Version.Parse(InstalledVersionNumber);
                return installed.CompareTo(latest) >= 0;
            }
        }
    }
}
