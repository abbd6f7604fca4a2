/*
 * Reads the machine-level GARMERIO_DIR variable, matches its letter case to the file system, and
 * copies key, certificate, passphrase, CSV and config files from its liso_files subfolder into
 * GarmerioHomeBackup beside it. Main resolves the path, BackupFiles builds both folders, and
 * CopyFiles mirrors the subtree.
 */
using System;
using System.IO;
using System.Linq;

namespace PrerequisitesRepair
{
    class Program
    {
        static void CopyFiles(string sourcePath, string destinationPath)
        {
            // Each pattern runs its own recursive search, and the results are joined into one
            // array.
            string[] sourceFiles = "encryption-passphrase|*.crt|*.key|*.p12|*.csv|*.asc|env.json|*.conf".Split('|').SelectMany(filter => Directory.GetFiles(sourcePath, filter, SearchOption.AllDirectories)).ToArray();

            foreach (var sourceFile in sourceFiles)
            {
                Console.WriteLine($"Copying file from {sourceFile}");
                // Swapping the prefix keeps relative layout, so sourcePath\a\x.key becomes
                // destinationPath\a\x.key.
                string newFilePathName = sourceFile.Replace(sourcePath, destinationPath);
                string newFileDirPath = Path.GetDirectoryName(newFilePathName);

                if (!Directory.Exists(newFileDirPath))
                {
                    Console.WriteLine($"Creating directory {newFileDirPath}");
                    Directory.CreateDirectory(newFileDirPath);
                }

                File.Copy(sourceFile, newFilePathName, true);
            }
        }

        private static string GetExactPathName(string pathName)
        {
            if (string.IsNullOrWhiteSpace(pathName))
                return null;

            // Paths that do not exist come back unchanged.
            if (!(File.Exists(pathName) || Directory.Exists(pathName)))
                return pathName;

            var di = new DirectoryInfo(pathName);

            if (di.Parent != null)
            {
                // Recurses to the root, taking each entry's name as stored on disk.
                return Path.Combine(
                    GetExactPathName(di.Parent.FullName),
                    di.Parent.GetFileSystemInfos(di.Name)[0].Name);
            }
            else
            {
                // A root such as "c:\" becomes "C:\".
                return di.Name.ToUpper();
            }
        }

        private static void BackupFiles(string oldInstallDir)
        {
            var dirPath = Path.Combine(oldInstallDir, "liso_files");
            // For D:\Garmerio this gives D:\GarmerioHomeBackup\liso_files.
            var newDirPath = Path.Combine(Directory.GetParent(oldInstallDir).FullName, "GarmerioHomeBackup", "liso_files");

            if(Directory.Exists(dirPath))
            {
                Console.WriteLine("Creating backup of important files!");
                CopyFiles(dirPath, newDirPath);
            }
        }

        static int Main()
        {
            string oldInstallDir = GetExactPathName(Environment.GetEnvironmentVariable("GARMERIO_DIR", EnvironmentVariableTarget.Machine));

            // An unset variable ends the run with exit code 0 and no copying.
            if (string.IsNullOrWhiteSpace(oldInstallDir))
                return 0;

            BackupFiles(oldInstallDir);
            return 0;
        }
    }
}
