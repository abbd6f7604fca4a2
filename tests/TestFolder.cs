using System;
using System.IO;
using Xunit;

// LogHelper, the environment and the working directory are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class TestFolder
    {
        /// <summary>
        /// The repository's stubs folder, found above the test's build output.
        /// </summary>
        public static string Stubs
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                    dir = dir.Parent;
                return Path.Combine(dir.FullName, "stubs");
            }
        }

        /// <summary>
        /// A new empty folder whose path holds an underscore.
        /// </summary>
        public static string Create()
        {
            string path = Path.Combine(Path.GetTempPath(), "erm_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// An install folder laid out as the README says, with the service's config and the stand-ins.
        /// </summary>
        public static string CreateInstallFolder()
        {
            string install = Create();
            foreach (string dir in new[] { "logs", "liso_files", "bundle", "mongodb/log" })
                Directory.CreateDirectory(Path.Combine(install, dir));
            foreach (string file in new[] { "ecosystem.config.js", "bundle/app.js", "7z.exe", "crypto.exe" })
                File.Copy(Path.Combine(Stubs, file), Path.Combine(install, file));
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, Path.Combine(install, "ErmService.exe.config"));
            return install;
        }
    }
}
