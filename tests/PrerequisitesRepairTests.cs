/*
 * Tests the private static BackupFiles of the PrerequisitesRepair program, reached by reflection.
 * Given an install folder, it should copy env.json, dbkey.asc and the certs folder from liso_files
 * into GarmerioHomeBackup beside the install folder, leave other files behind, and create nothing
 * when liso_files is absent.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    public class PrerequisitesRepairTests
    {
        private static void BackupFiles(string installFolder)
        {
            // An assembly-qualified type name makes Type.GetType load the PrerequisitesRepair
            // assembly, and the null target suits a static method.
            Type.GetType("PrerequisitesRepair.Program, PrerequisitesRepair")
                .GetMethod("BackupFiles", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { installFolder });
        }

        [Fact]
        public void BackupCopiesTheImportantFilesBesideTheInstallFolder()
        {
            string root = TestFolder.Create();
            // The install folder's name holds a space, and the backup is expected in its parent,
            // root.
            string install = Path.Combine(root, "Garmerio Home");
            string liso = Path.Combine(install, "liso_files");
            Directory.CreateDirectory(Path.Combine(liso, "certs"));
            File.WriteAllText(Path.Combine(liso, "env.json"), "{}");
            File.WriteAllText(Path.Combine(liso, "dbkey.asc"), "key");
            File.WriteAllText(Path.Combine(liso, "certs", "server.crt"), "crt");
            // notes.txt is the control: a file in liso_files that must not be copied.
            File.WriteAllText(Path.Combine(liso, "notes.txt"), "no");

            BackupFiles(install);

            string backup = Path.Combine(root, "GarmerioHomeBackup", "liso_files");
            Assert.Equal("{}", File.ReadAllText(Path.Combine(backup, "env.json")));
            Assert.Equal("key", File.ReadAllText(Path.Combine(backup, "dbkey.asc")));
            Assert.Equal("crt", File.ReadAllText(Path.Combine(backup, "certs", "server.crt")));
            Assert.False(File.Exists(Path.Combine(backup, "notes.txt")));
        }

        [Fact]
        public void NoLisoFilesMeansNoBackup()
        {
            string root = TestFolder.Create();
            string install = Path.Combine(root, "Garmerio Home");
            Directory.CreateDirectory(install);

            BackupFiles(install);

            // Not even the backup root may be created when there is nothing to copy.
            Assert.False(Directory.Exists(Path.Combine(root, "GarmerioHomeBackup")));
        }
    }
}
