using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Maintenance.Tests
{
    /// <summary>
    /// Points Mono's emulated registry at a folder of the tests' own, for this process and the programs it starts
    /// </summary>
    public static class TestRegistry
    {
        static TestRegistry()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "maintenance-tests-registry-" + Process.GetCurrentProcess().Id));
        }

        public static void Use()
        {
        }
    }
}
