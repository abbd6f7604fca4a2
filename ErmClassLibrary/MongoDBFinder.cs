using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ErmClassLibrary
{
    /// <summary>
    /// Looks for a mongod.exe whose file version starts with 7.0, on C: first and then on drives a
    /// to z.
    /// </summary>
    public class MongoDBFinder
    {
        private static readonly string mongoDbVersion = "7.0";

        // Reference http://stackoverflow.com/questions/21404566/environment-getfolderpathprogramfilesx86-returns-program-files-32-in-version-of-windows-o

        // List of known install paths
        private static readonly List<string> knownPaths = new List<string>
        {
            Path.Combine(new string[]{"Program Files", "MongoDB", "Server", mongoDbVersion, "bin"}), // 64bit Windows
            Path.Combine(new string[]{"Program Files (x86)", "MongoDB", "Server", mongoDbVersion, "bin"}), // 32bit Windows
            Path.Combine("MongoDB", "Server", mongoDbVersion, "bin"), // possible windows 64bit
        };

        // List of paths that we won't go looking into
        private static readonly List<string> blacklistPaths = new List<string>
        {
            @"\$Recycle.Bin",
            @"\Jenkins",
        };

        private static string CheckAllDriveLetters()
        {
            string retVal = string.Empty;
            // Drive C: is searched again in this loop after FindMongoDbInstallFolder has already
            // tried it.
            for (char driveLetter = 'a'; driveLetter <= 'z'; driveLetter++)
            {
                string searchResult = FindMongoDBOnDrive(driveLetter.ToString());
                if (!string.IsNullOrWhiteSpace(searchResult))
                {
                    retVal = searchResult;
                    break;
                }
            }

            return retVal;
        }

        private static string FindMongoExe(string driveLetter, List<string> directories)
        {
            string searchResult = string.Empty;
            foreach (var path in directories)
            {
                try
                {
                    // Skips any directory whose path contains a blacklisted segment.
                    if (blacklistPaths.Any(path.Contains))
                        continue;

                    // Known paths are relative and get the drive prefix; paths from GetDirectories
                    // already start with it.
                    string searchFolder = path.StartsWith(driveLetter) ? path : string.Format("{0}\\{1}", driveLetter, path);
                    if (Directory.Exists(searchFolder))
                    {
                        List<string> searchResults = Directory.GetFiles(searchFolder, "mongod.exe").ToList();
                        foreach (var dir in Directory.GetDirectories(searchFolder))
                        {
                            // Only subfolders are searched recursively, so one access-denied
                            // folder aborts just that subtree's search and the loop moves on to
                            // the next subfolder.
                            try
                            {
                                searchResults.AddRange(Directory.GetFiles(dir, "mongod.exe", SearchOption.AllDirectories));
                            }
                            catch (UnauthorizedAccessException)
                            {
                            }
                        }

                        // The first match of the right version is taken; the folder is skipped when
                        // none fits.
                        var mongodPath = searchResults.FirstOrDefault(file => FileVersionInfo.GetVersionInfo(file).FileVersion.StartsWith(mongoDbVersion));
                        if (mongodPath != null)
                        {
                            searchResult = Path.GetDirectoryName(mongodPath);
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    //Directory access might be denied.
                }
            }

            return searchResult;
        }

        private static string FindMongoDBOnDrive(string driveLetter)
        {
            string searchResult = string.Empty;

            // Accepts "c" or "c:".
            if(!driveLetter.EndsWith(":"))
            {
                driveLetter += ":";
            }

            if (!Directory.Exists(driveLetter))
            {
                return searchResult;
            }

            searchResult = FindMongoExe(driveLetter, knownPaths);

            if (!string.IsNullOrWhiteSpace(searchResult))
            {
                return searchResult;
            }

            // We didn't find a known path, so searching subfolders
            var paths = Directory.GetDirectories($@"{driveLetter}\").ToList();
            return FindMongoExe(driveLetter, paths);
        }

        /// <summary>
        /// Find the installation folder for MongoDB
        /// </summary>
        /// <returns>The installation folder for MongoDB</returns>
        public static string FindMongoDbInstallFolder()
        {
            // On no result this gets an empty string, Directory.Exists is false, and the full
            // drive scan follows.
            string retVal = FindMongoDBOnDrive("C:");

            if (Directory.Exists(retVal))
            {
                return retVal;
            }

            return CheckAllDriveLetters();
        }
    }
}
