/*
 * Runs the service's work: it starts the pm2-managed application, keeps MongoDB running, and
 * rotates, zips and deletes logs on timers. Start reads GARMERIO_DIR, points LogHelper at a file
 * and calls StartErm, whose background task starts pm2, the timers and the watcher. Stop cancels
 * the token, and the callback registered on it stops pm2 and disposes all of them. The weekly
 * restart timer runs the same stop-then-start cycle. Every pm2 command goes through the shared
 * _cmdHelper, called from the start task, timer callbacks and the watcher.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Configuration;
using System.IO;
using MongoDB.Driver;
using System.Xml;

namespace ErmClassLibrary
{
    public class ErmClass
    {
        // The instance of the cmdHelper class uses to run shell commands
        private readonly CmdHelper _cmdHelper = new CmdHelper();
        /// <summary>
        /// Replaced on each StartErm; cancelling it runs the shutdown callback registered in that
        /// start, so StopErm always cancels the newest one.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private string _localDir;
        private Timer LogDeleteTimer;
        private Timer ApplicationLogRotateTimer;
        private Timer ApplicationWeeklyRestartTimer;
        private Timer MongoHealthCheckTimer;
        private FileSystemWatcher ApplicationLogSizeMonitorWatcher;
        /// <summary>
        /// Stays false while the start task runs; StopErm waits when it is still false so that
        /// shutdown does not overlap a start in progress.
        /// </summary>
        private bool _serviceStartCompleted;

        public ErmClass()
        {
        }

        /// <summary>
        /// Reads the pm2 executable path from the Pm2Path app setting.
        /// </summary>
        public string GetPm2Path(string localDir)
        {
           return ConfigurationManager.AppSettings["Pm2Path"];
        }

        public void Start()
        {
            // GARMERIO_DIR must be set; every log and pm2 path below is built from it.
            _localDir = Environment.GetEnvironmentVariable("GARMERIO_DIR");

            LogHelper.SetLogFile(Path.Combine(_localDir, "logs", "ERMService.log"));
            // With a null callback, LogHelper writes only to the file set above.
            LogHelper.SetPrintCallback(null);
            StartErm();
        }

        public void Stop()
        {
            LogHelper.LogInfoMessage("Service is requested to stop.");
            StopErm();
        }

        /// <summary>
        /// Creates a new token source, then runs the whole start sequence off the caller's thread
        /// so Start returns at once. An exception is logged and skips the remaining steps, and
        /// _serviceStartCompleted is set in every case.
        /// </summary>
        private void StartErm()
        {
            _cancellationTokenSource = new CancellationTokenSource();

            // If the token is already cancelled when the task is scheduled, Task.Run never runs
            // the body.
            Task.Run(() =>
            {
                try
                {
                    _serviceStartCompleted = false;

                    // Cancel runs this callback synchronously on the thread that calls it, so pm2
                    // is stopped and the timers are disposed before StopErm returns.
                    _cancellationTokenSource.Token.Register(() =>
                    {
                        try
                        {
                            LogHelper.LogInfoMessage("Stopping ErmService...");
                            StopPm2();
                            DisposeTimersAndWatchers();
                            LogHelper.LogInfoMessage("ErmService stopped!");
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogErrorMessage(e);
                        }
                    });

                    LogHelper.LogInfoMessage("Starting ErmService...");
                    // pm2 starts first; ZipApplicationLogs then archives rotated logs left from an
                    // earlier run before any timer is created.
                    StartPm2();
                    ZipApplicationLogs();

                    StartApplicationWeeklyRestartTimer();
                    StartApplicationLogSizeWatcher();
                    StartLogDeleteTimer();                
                    StartMongoHealthCheckTimer();
                    // Started last, and it logs the started message, so that line appears only
                    // after every earlier step has succeeded.
                    StartApplicationLogRotateTimer();
                }
                catch (Exception exception)
                {
                    LogHelper.LogErrorMessage(exception);
                }
                finally
                {
                    _serviceStartCompleted = true;
                }
            }, _cancellationTokenSource.Token);
        }

        private void StartApplicationLogRotateTimer()
        {
            DateTime now = DateTime.Now;
            // Computes the hours and minutes left until 23:59 today, ignoring seconds: at 22:30:45
            // this is 1 h 29 min, so the first rotation runs at 23:59:45. A period of zero makes
            // the timer fire once; MidnightRotation reschedules it.
            TimeSpan midnight = new TimeSpan(((24 - now.Hour) - 1), (60 - now.Minute) - 1, 0);
            ApplicationLogRotateTimer = new Timer((state) =>
            {
                MidnightRotation();
            }, null, midnight, TimeSpan.Zero);

            LogHelper.LogInfoMessage("ErmService started!");
        }
        private void StartLogDeleteTimer()
        {
            // A due time of zero runs the first cleanup as soon as the timer is created.
            LogDeleteTimer = new Timer((state) =>
            {
                LogDelete();
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(3600));  // 3600 sec, 1 hour
        }

        private void StartMongoHealthCheckTimer()
        {
            // A due time of zero checks right away, then every 30 seconds, through the shared
            // static MongoHelper.
            MongoHealthCheckTimer = new Timer((state) =>
            {
                StartMongoServiceIfTerminated();
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(30));
        }

        private void StartApplicationLogSizeWatcher()
        {
            // Only last-write changes to *.log files in the logs folder raise Changed; the handler
            // narrows this to the active application log.
            ApplicationLogSizeMonitorWatcher = new FileSystemWatcher();
            ApplicationLogSizeMonitorWatcher.Path = Path.Combine(_localDir, "logs");
            ApplicationLogSizeMonitorWatcher.NotifyFilter = NotifyFilters.LastWrite;
            ApplicationLogSizeMonitorWatcher.Filter = "*.log";
            ApplicationLogSizeMonitorWatcher.Changed += new FileSystemEventHandler(ApplicationLogSizeMonitor);
            ApplicationLogSizeMonitorWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Without readable settings, the defaults give a restart on Monday (DayOfWeek 1) at 00:05.
        /// </summary>
        private void StartApplicationWeeklyRestartTimer()
        {
            // Enable weekly restart based on information from DB
            LogHelper.LogInfoMessage("Scheduling weekly restart.");
            DateTime now = DateTime.Now;
            bool weeklyRestartEnable = true;
            int weeklyRestartDay = 1;
            int weeklyRestartHours = 0;
            int weeklyRestartMinutes = 5;

            try
            {
                var db = GetMongoDatabase();
                if(db != null)
                {
                    var filter = Builders<MongoDB.Bson.BsonDocument>.Filter.Eq("type", "global");
                    var settings = db.GetCollection<MongoDB.Bson.BsonDocument>("settings");
                    // FirstOrDefault gives null when no global settings document exists; the next
                    // line then throws and the catch logs it. A missing field throws the same way,
                    // so values read before it are kept and the rest keep their defaults.
                    MongoDB.Bson.BsonDocument document = settings.Find(filter).FirstOrDefault();

                    weeklyRestartEnable = document.GetElement("weeklyRestartEnable").Value.ToBoolean();
                    weeklyRestartDay = document.GetElement("weeklyRestartDay").Value.ToInt32();
                    weeklyRestartHours = document.GetElement("weeklyRestartHours").Value.ToInt32();
                    weeklyRestartMinutes = document.GetElement("weeklyRestartMinutes").Value.ToInt32();
                }
            }
            catch(Exception exception)
            {
                LogHelper.LogInfoMessage("Failed to read scheduling info from MongoDb.");
                LogHelper.LogErrorMessage(exception);
            }

            if(weeklyRestartEnable)
            {
                // Counts the days from today to the target weekday, 0 to 6, with DayOfWeek
                // counting Sunday as 0: a target of 1 on a Wednesday (3) gives (1 - 3 + 7) % 7 =
                // 5, the next Monday.
                int daysToAdd = ((weeklyRestartDay - (int)DateTime.Today.DayOfWeek) + 7) % 7;
                DateTime nextScheduledRestart = now.AddDays(daysToAdd).Date.AddHours(weeklyRestartHours).AddMinutes(weeklyRestartMinutes);
                // On the target day but after the restart time, the result lies in the past, so it
                // moves a week ahead.
                if (nextScheduledRestart < now)
                {
                    nextScheduledRestart = nextScheduledRestart.AddDays(7);
                }
                LogHelper.LogInfoMessage("Next restart scheduled for: " + nextScheduledRestart.ToString());

                TimeSpan restart = nextScheduledRestart - now;
                // Runs on a timer thread. StopErm cancels the token, whose callback stops pm2 and
                // disposes every timer, this one included. StartErm then builds a fresh token,
                // task and timers, which schedules the following week's restart.
                ApplicationWeeklyRestartTimer = new Timer((state) =>
                {
                    LogHelper.LogInfoMessage("Scheduled restart of pm2 started.");
                    System.Threading.Thread.Sleep(2000);
                    StopErm();
                    if (ApplicationWeeklyRestartTimer != null)
                    {
                        ApplicationWeeklyRestartTimer.Dispose();
                    }
                    StartErm();
                    LogHelper.LogInfoMessage("Scheduled restart done.");
                }, null, restart, TimeSpan.Zero);

                LogHelper.LogInfoMessage("Scheduling restart done.");
            }
            else
            {
                LogHelper.LogInfoMessage("Scheduled restart disabled, not configuring it.");
            }
        }

        /// <summary>
        /// Each object is disposed and set to null under its own check, so a partly started service
        /// can also be torn down; an exception stops the remaining disposals and is only logged.
        /// </summary>
        private void DisposeTimersAndWatchers()
        {
            try
            {
                LogHelper.LogInfoMessage("Disposing of timers and watchers...");
                if (LogDeleteTimer != null) { LogDeleteTimer.Dispose(); LogDeleteTimer = null; }
                if (ApplicationLogRotateTimer != null) { ApplicationLogRotateTimer.Dispose(); ApplicationLogRotateTimer = null; }
                if (MongoHealthCheckTimer != null) {MongoHealthCheckTimer.Dispose(); MongoHealthCheckTimer = null;}
                if (ApplicationLogSizeMonitorWatcher != null) {ApplicationLogSizeMonitorWatcher.Dispose(); ApplicationLogSizeMonitorWatcher = null;}
                if (ApplicationWeeklyRestartTimer != null) { ApplicationWeeklyRestartTimer.Dispose(); ApplicationWeeklyRestartTimer = null;}
                LogHelper.LogInfoMessage("All timers and watchers disposed.");
            }
            catch(Exception e)
            {
                LogHelper.LogErrorMessage(e);
            }
        }

        /// <summary>
        /// Static, so one MongoHelper serves every ErmClass instance and every health-check tick.
        /// </summary>
        private static readonly MongoHelper _mongoHelper = new MongoHelper(true);

        /// <summary>
        /// Errors are logged so a failed check does not escape the timer callback, and the next
        /// tick tries again.
        /// </summary>
        private void StartMongoServiceIfTerminated()
        {
            try
            {
                _mongoHelper.StartMongoDBService();
            }
            catch (Exception e)
            {
                LogHelper.LogErrorMessage(e);
            }
        }

        private void MidnightRotation()
        {
            // An infinite period turns off repeating, so the timer fires once again 24 hours from
            // now.
            ApplicationLogRotateTimer.Change(new TimeSpan(24, 0, 0), Timeout.InfiniteTimeSpan);
            LogHelper.LogInfoMessage("Nightly log rotation.");

            // Copies and flushes the application log, then asks MongoDB to rotate its log, then
            // zips the rotated application logs; each step logs its own errors, so a failure does
            // not stop the next step.
            ApplicationLogRotation();
            MongoDbLogRotation();
            ZipApplicationLogs();
        }

        /// <summary>
        /// Deletes files last written more than 14 days ago: MongoDB logs, only when the configured
        /// endpoint is local, and the zipped application logs.
        /// </summary>
        private void LogDelete()
        {
            try
            {
                MongoHelper mongo = new MongoHelper(false);
                string endpoint = ConfigurationManager.AppSettings["MongoDbEndpoint"];
                if(!mongo.IsDatabaseRemote(endpoint))
                {
                    // The MongoDB log folder is taken as the "log" folder in the parent directory
                    // of the configured MongoDbInstallFolder.
                    string[] mongoLogarray = System.IO.Directory.GetFiles(Path.Combine(System.IO.Directory.GetParent(ConfigurationManager.AppSettings["MongoDbInstallFolder"]).FullName, "log"));
                    foreach (string logFilePath in mongoLogarray)
                    {
                        FileInfo fi = new FileInfo(logFilePath);
                        if (fi.LastWriteTime < DateTime.Now.AddDays(-14))
                        {
                            LogHelper.LogInfoMessage("Deleting old mongoDb log: " + fi.Name);
                            fi.Delete();
                        }
                    }
                }

                string [] EHLogArray = System.IO.Directory.GetFiles(Path.Combine(_localDir, "logs"), "Garmerio-Home_*.zip");
                foreach (string logFilePath in EHLogArray)
                {
                    FileInfo fi = new FileInfo(logFilePath);
                    if (fi.LastWriteTime < DateTime.Now.AddDays(-14))
                    {
                        LogHelper.LogInfoMessage("Deleting old EH log: " + fi.Name);
                        fi.Delete();
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.LogErrorMessage(exception);
            }
        }

        /// <summary>
        /// Skipped for a remote database; otherwise it decrypts the admin password and runs mongosh
        /// to send logRotate.
        /// </summary>
        private void MongoDbLogRotation()
        {
            try
            {
                MongoHelper mongo = new MongoHelper(false);
                string endpoint = ConfigurationManager.AppSettings["MongoDbEndpoint"];
                if (mongo.IsDatabaseRemote(endpoint))
                {
                    LogHelper.LogInfoMessage("Remote database detected. Skipping log rotation!");
                    return;
                }

                LogHelper.LogInfoMessage("Starting MongoDB log rotation");

                Crypto crypto = new Crypto(_localDir);
                crypto.SetCredentialsPath(Path.Combine(_localDir, "liso_files", "dbkey.asc"), Path.Combine(_localDir, "liso_files", "admindb.asc"));
                // The decrypted password is URL-unescaped here, then quoted for the mongosh
                // command line.
                string password = Uri.UnescapeDataString(crypto.DecryptPassword());

                string mongoShell = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "mongosh", "mongosh.exe");
                CmdHelper cmdHelper = new CmdHelper(mongoShell, string.Empty);
                // The doubled braces are string.Format escapes that produce the single braces of
                // the logRotate document.
                cmdHelper.ExecuteCommand(string.Format("-u {0} -p {1} --eval \"db.adminCommand( {{ logRotate : 1 }} )\"", "garmerio_admin", CmdHelper.QuoteArgument(password)));
                // This method creates its own CmdHelper and closes its process instead of using
                // the shared _cmdHelper.
                cmdHelper.CurrentProcess.Close();

                LogHelper.LogInfoMessage("MongoDB log rotation finished");
            }
            catch (Exception exception)
            {
                LogHelper.LogErrorMessage(exception);
            }
        }

        /// <summary>
        /// Archives each rotated Garmerio-Home_*.log into a zip named after its date by running 7z
        /// through CMD, then deletes the log once it is archived. The active Garmerio-Home.log has
        /// no underscore, so it does not match the pattern.
        /// </summary>
        private void ZipApplicationLogs()
        {
            try
            {
                string[] logFilePaths = System.IO.Directory.GetFiles(Path.Combine(_localDir, "logs"), "Garmerio-Home_*.log");

                CmdHelper cmdHelper = new CmdHelper(_localDir);
                foreach (string logPath in logFilePaths)
                {
                    LogHelper.LogInfoMessage("Adding file: " + logPath + " to archive");

                    // Takes the 10 characters after the first underscore of the file name, the
                    // yyyy-MM-dd date from the rotation name, so all logs of one day go into one zip.
                    string logName = Path.GetFileName(logPath);
                    string fileStampEnd = logName.Substring(logName.IndexOf("_") + 1, 10);
                    // The archive path is relative to _localDir, for example
                    // logs\Garmerio-Home_<date>, so several rotations from one day are added to
                    // the same archive.
                    string cmdArgument = string.Format("/C 7z.exe -tzip a {0} \"{1}\"", Path.Combine("logs", "Garmerio-Home_" + fileStampEnd), logPath);
                    // Runs through CMD in _localDir, so the relative logs path and 7z.exe resolve
                    // from there.
                    cmdHelper.ExecuteCommand(cmdArgument);

                    // The log is deleted only once 7z has archived it; else it stays for the next
                    // zip run.
                    if (cmdHelper.ExitCode() == 0)
                    {
                        System.IO.File.Delete(logPath);
                    }
                }
              
            }
            catch (Exception exception)
            {
                LogHelper.LogErrorMessage(exception);
            }
        }

        /// <summary>
        /// Called by the watcher on each write to a .log file; it rotates and zips the active log
        /// once it exceeds 10,000,000 bytes.
        /// </summary>
        private void ApplicationLogSizeMonitor(object sender, FileSystemEventArgs fileSystemEvent)
        {
            try
            {
                // Rotated files also end in .log and raise events, but only the active file's name
                // is handled.
                if (fileSystemEvent.ChangeType == WatcherChangeTypes.Changed &&
                    fileSystemEvent.Name == "Garmerio-Home.log")
                {
                    // Mono raises these events on several threads at once; one check and rotation
                    // at a time keeps them from sharing _cmdHelper, as Windows' one-by-one events do.
                    lock (_cmdHelper)
                    if(new FileInfo(fileSystemEvent.FullPath).Length > 10000000) // 10 MB
                    {
                        LogHelper.LogInfoMessage("Log file over size threshold, rotating file into archive: " + fileSystemEvent.FullPath);
                        ApplicationLogRotation();
                        ZipApplicationLogs();                        
                    }
                }
            }
            catch(Exception e)
            {
                LogHelper.LogErrorMessage(e);
            }
        }

        /// <summary>
        /// Copies the active log to a minute-stamped name, then runs pm2 flush in the bundle
        /// folder. Two rotations within one minute use the same name, and the later copy overwrites
        /// the earlier one.
        /// </summary>
        private void ApplicationLogRotation()
        {
            try
            {
                string newLogName = Path.Combine(_localDir, "logs", string.Format("Garmerio-Home_{0}.log", DateTime.Now.ToString("yyyy-MM-dd_HHmm")));
                LogHelper.LogInfoMessage("Logrotating Garmerio-Home.log to: " + newLogName);

                CopyFile(Path.Combine(_localDir, "logs", "Garmerio-Home.log"), newLogName);

                string pm2path = GetPm2Path(_localDir);
                string pm2workingDir = Path.Combine(_localDir, "bundle");
                _cmdHelper.ExecuteCommand(pm2path, "flush", pm2workingDir);
            }
            catch (Exception exception)
            {
                LogHelper.LogErrorMessage(exception);
            }
        }

        /// <summary>
        /// Copies in 1 MB chunks with FileShare.ReadWrite on both streams, so a file that another
        /// process is still writing can be copied. SetLength first sizes the target to the source,
        /// so a longer existing target keeps no stale tail.
        /// </summary>
        public static void CopyFile(string inputFilePath, string outputFilePath)
        {
            int bufferSize = 1024 * 1024;
            using (FileStream outputStream = new FileStream(outputFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
            using (FileStream inputStream = new FileStream(inputFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                outputStream.SetLength(inputStream.Length);
                int bytesRead = -1;
                byte[] bytes = new byte[bufferSize];

                while ((bytesRead = inputStream.Read(bytes, 0, bufferSize)) > 0)
                {
                    outputStream.Write(bytes, 0, bytesRead);
                }
            }
        }

        /// <summary>
        /// Shut down the ERM service
        /// </summary>
        private void StopErm()
        {
            // Waits one fixed 10 seconds when the start task is still running, then cancels
            // anyway; the flag is not checked again.
            if(!_serviceStartCompleted)
            {
                Thread.Sleep(TimeSpan.FromSeconds(10));
            }
            
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Shut down all pm2 processes
        /// </summary>
        private void StopPm2()
        {
            // Stops and deletes all pm2 processes, then kills the pm2 daemon, each command run in
            // the bundle folder.
            var pm2path = GetPm2Path(_localDir);
            var pm2workingDir = Path.Combine(_localDir, "bundle");
            LogHelper.LogInfoMessage("Got a signal to stop pm2, stopping all processes...");

            _cmdHelper.ExecuteCommand(pm2path, "stop all --no-color", pm2workingDir);
            LogHelper.LogInfoMessage("Deleting all processes...");
            _cmdHelper.ExecuteCommand(pm2path, "delete all --no-color", pm2workingDir);
            _cmdHelper.ExecuteCommand(pm2path, "kill", pm2workingDir);
            LogHelper.LogInfoMessage("ERM service ended.");
        }

        /// <summary>
        /// Start pm2 processes from the setup config
        /// </summary>
        private void StartPm2()
        {
            // Clears any leftover pm2 processes, reloads from ecosystem.config.js in the parent of
            // bundle, logs the process list, then starts everything; each command's output goes to
            // the service log.
            var pm2path = GetPm2Path(_localDir);
            var pm2workingDir = Path.Combine(_localDir, "bundle");
            LogHelper.LogInfoMessage("Got a signal to start pm2...");
            _cmdHelper.ExecuteCommand(pm2path, "stop all --no-color", pm2workingDir);
            _cmdHelper.ExecuteCommand(pm2path, "delete all --no-color", pm2workingDir);
            _cmdHelper.ExecuteCommand(pm2path, "reload " + Path.Combine("..", "ecosystem.config.js") + " --no-color", pm2workingDir);
            _cmdHelper.ExecuteCommand(pm2path, "list --no-color", pm2workingDir);
            _cmdHelper.ExecuteCommand(pm2path, "start all", pm2workingDir);
        }

        /// <summary>
        /// Returns the value attribute of the add element with that key, or an empty string when
        /// the key is missing.
        /// </summary>
        private static string GetXmlValue(XmlNode appSettings, string key)
        {
            XmlNode node = appSettings.SelectSingleNode(string.Format("add[@key='{0}']", key));
            return node != null ? node.Attributes["value"].Value : string.Empty;
        }

        /// <summary>
        /// Builds a client from credentials decrypted with dbkey.asc and mongodb.asc and from
        /// settings read straight out of ErmService.exe.config in _localDir. On any failure it logs
        /// and returns null, so callers keep their defaults.
        /// </summary>
        private IMongoDatabase GetMongoDatabase()
        {
            try
            {
                Crypto crypto = new Crypto(_localDir);
                // Use existing mongoDB credentials
                crypto.SetCredentialsPath(Path.Combine(_localDir, "liso_files", "dbkey.asc"), Path.Combine(_localDir, "liso_files", "mongodb.asc"));
                string username = crypto.DecryptUsername();
                username = Uri.UnescapeDataString(username);
                string password = crypto.DecryptPassword();
                password = Uri.UnescapeDataString(password);

				// Get MongoDB parameters from config file
                var serviceConfig = new XmlDocument();
                // A null resolver keeps Load from fetching external DTDs or entities that the file
                // refers to.
                serviceConfig.XmlResolver = null;
                serviceConfig.Load(Path.Combine(_localDir, "ErmService.exe.config"));
                XmlNode appSettings = serviceConfig.SelectSingleNode("/configuration/appSettings");
                string endpoint = GetXmlValue(appSettings, "MongoDbEndpoint");
                string database = GetXmlValue(appSettings, "MongoDbDatabase");
                string queryParameters = GetXmlValue(appSettings, "MongoDbQueryParameters");
                // The decrypted values are unescaped above and escaped again here, so characters
                // such as @ or : cannot break the URI; a password a@b becomes a%40b.
                string connectionString = string.Format("mongodb://{0}:{1}@{2}/{3}", Uri.EscapeDataString(username), Uri.EscapeDataString(password), endpoint, Uri.EscapeDataString(database));
                if (!string.IsNullOrWhiteSpace(queryParameters))
                {
                    connectionString += string.Format("?{0}", queryParameters);
                }

                var client = new MongoClient(connectionString);
                return client.GetDatabase(database);
            }
            catch (Exception exception)
            {
                LogHelper.LogInfoMessage("Failed to get MongoDb database.");
                LogHelper.LogErrorMessage(exception);
                return null;
            }
        }
    }
}
