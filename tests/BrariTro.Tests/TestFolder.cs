using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The program keeps its IDs and settings in singletons, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace BrariTro.Tests
{
    /// <summary>
    /// Points the program's folder (application data under Mono: XDG_CONFIG_HOME, where the log
    /// and the storage live) at a temporary folder before any test runs.
    /// </summary>
    internal static class TestFolder
    {
        internal static readonly string path = Path.Combine(Path.GetTempPath(), "BrariTro.Tests." + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void init()
        {
            Directory.CreateDirectory(path);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", path);
            // Mono keeps the registry that the messages read the Windows version from in files.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(path, "registry"));
        }
    }
}
