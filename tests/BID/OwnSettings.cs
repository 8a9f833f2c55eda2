using System;
using System.IO;

namespace Tests.BID
{
    /// <summary>
    /// Each test of a class deriving from this one starts with no saved settings (under Mono the
    /// application data folder follows XDG_CONFIG_HOME).
    /// </summary>
    public abstract class OwnSettings : IDisposable
    {
        private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        protected readonly string configHome;

        protected OwnSettings()
        {
            configHome = Path.Combine(Path.GetTempPath(), GetType().Name + "-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            if (Directory.Exists(configHome))
                Directory.Delete(configHome, true);
        }
    }
}
