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
        /// A new empty folder whose path holds an underscore.
        /// </summary>
        public static string Create()
        {
            string path = Path.Combine(Path.GetTempPath(), "erm_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
