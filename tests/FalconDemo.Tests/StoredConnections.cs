using System;
using System.IO;
using Xunit;

// The stored connection list and the installation are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FalconDemo.Tests
{
    /// <summary>
    /// Points the user's application data folder at a new, empty folder for each test, so that
    /// every test starts with no stored connections.
    /// </summary>
    public abstract class StoredConnections : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "FalconDemo.Tests", Guid.NewGuid().ToString("N"));

        protected StoredConnections()
        {
            Directory.CreateDirectory(_folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
            Environment.SetEnvironmentVariable("APPDATA", _folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }
    }
}
