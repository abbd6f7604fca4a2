using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using MongoDB.Bson;
using MongoDB.Driver;
using System.ServiceProcess;


namespace ErmClassLibrary
{
    public class MongoHelper
    {
        // Properties
        public string MongoBinDir { get; set; }

        // The admin user, who is stored in the admin database; EnsureAdminUser sets the given name.
        private string adminUser = "garmerio_admin";

        public MongoHelper(bool checkForFolder = false)
        {
            if (checkForFolder)
            {
                FindMongoDbInstallFolder();
            }
        }

        /// <summary>
        /// Inserts the mongo data.
        /// </summary>
        public void InsertMongoData(string _mongoDatabase, string _mongoUsername, string _mongoPassword, string _mongoEndpoint,
            string _adminUsername, string _adminPassword, string _mongoKeyFile)
        {
            // Start MongoDB service
            StartMongoDBService();

            // Replica set port
            string port = _mongoEndpoint.Split(':')[1].Trim();
            // Get MongoDb console path
            CmdHelper cmdHelper = new CmdHelper(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "mongosh", "mongosh.exe"), string.Empty);
            
            // The admin user must exist before UpdateConfig turns on authorization, because it is
            // created with an unauthenticated shell call.
            string adminUsername = EnsureAdminUser(cmdHelper, _adminUsername, _adminPassword);
            // Restarts the service, so the replica set name, key file and authorization only take
            // effect from here on.
            UpdateConfig(port, "500", "rs0", _mongoKeyFile);
            // The oplog resize and user creation below need the replica set to be running.
            InitiateReplicaSet(cmdHelper, _mongoDatabase, port, adminUsername, _adminPassword);

            // Set MongoDb read preference
            ExecuteMongoDbCommand(cmdHelper, _mongoDatabase, _adminUsername, _adminPassword, 
                "db.getMongo().setReadPref('primaryPreferred')", "Set read preference");
            // Gives the replica set time to settle before the next users are created.
            System.Threading.Thread.Sleep(5000);

            EnsureOploggerUser(cmdHelper, adminUsername, _adminPassword, _mongoPassword);
            // replSetResizeOplog only works on a replica set member, so this must follow
            // InitiateReplicaSet.
            ExecuteMongoDbCommand(cmdHelper, "admin", _adminUsername, _adminPassword,
                "rs.secondaryOk(); db.runCommand({ replSetResizeOplog: 1, size: 1000 })", "Set oplog size");

            // Runs last and drops every other user of the application database, leaving only this
            // one.
            EnsureApplicationUser(cmdHelper, _mongoDatabase, adminUsername, _adminPassword, _mongoUsername, _mongoPassword);

            cmdHelper.CurrentProcess.Close();

            LogHelper.LogInfoMessage("Inserted MongoDb data");
        }


        /// <summary>
        /// Dumps the database.
        /// </summary>
        /// <param name="dbUser">The database user.</param>
        /// <param name="dbPassword">The database password.</param>
        /// <param name="dbName">The database name.</param>
        /// <param name="dbInstallFolder">The database install folder.</param>
        /// <param name="outputDirectory">The output directory.</param>
        public void DumpDatabase(string dbUser, string dbPassword, string dbName, string dbInstallFolder, string outputDirectory)
        {
            // The version comes from the name of the folder above the bin folder, e.g.
            // "...\Server\4.2\bin" gives 4.2; invariant culture keeps "." as the decimal
            // separator, and a non-numeric folder name throws FormatException.
            var dbVersion = Double.Parse(Directory.GetParent(dbInstallFolder).Name, System.Globalization.CultureInfo.InvariantCulture);
            // Stop MongoDB service if it is running and the database installed isn't at garmerio's location
            if (dbVersion >= 4.2 && dbInstallFolder != MongoBinDir)
            {
                // Stop the MongoDB service
                StopMongoDBService();
            }
            // Versions below 4.2 keep "mongo.config" one level above bin, later versions keep
            // "mongod.cfg" inside bin.
            var mongoConfigFile = dbVersion < 4.2 ? Path.Combine(Directory.GetParent(dbInstallFolder).FullName, "mongo.config") : Path.Combine(dbInstallFolder, "mongod.cfg");

            // Determine whether we need to start MongoDB
            bool startMongoProcess = !IsMongoUpAndResponding(dbInstallFolder, dbUser, dbPassword, dbName) || dbInstallFolder != MongoBinDir;
            if (startMongoProcess)
                StartMongoProcess(dbInstallFolder, mongoConfigFile, dbUser, dbPassword, dbName);

            // Set the path to mongodump.exe (is in a different directory for Mongo versions 4.4+)
            CmdHelper helper = new CmdHelper(dbVersion < 4.4 ? Path.Combine(dbInstallFolder, "mongodump.exe") :
                Path.Combine(Directory.GetParent(Directory.GetParent(Directory.GetParent(MongoBinDir).FullName).FullName).FullName, "Tools", "100", "bin", "mongodump.exe"), string.Empty);

            // Execute the command
            helper.ExecuteCommand(
                $" --username={QuoteArgument(dbUser)} --password={QuoteArgument(dbPassword)} --db={dbName} --authenticationDatabase={dbName} --out=\"{outputDirectory}\" --quiet",
                600000);

            // Stop the MongoDB process started above; a running service's server is left running
            if (startMongoProcess)
                StopMongoProcess();
        }

        /// <summary>
        /// Restores the database.
        /// </summary>
        /// <param name="_mongoUsername">The mongo username.</param>
        /// <param name="_mongoPassword">The mongo password.</param>
        /// <param name="_mongoDatabase">The mongo database.</param>
        /// <param name="_databaseDumpPath">The database dump path.</param>
        public void RestoreDatabase(string _mongoUsername, string _mongoPassword, string _mongoDatabase, string _databaseDumpPath)
        {
            LogHelper.LogInfoMessage($"Restoring database from: {_databaseDumpPath}");

            var cmdHelper = new CmdHelper();

            // Set the path to mongorestore.exe
            var mongoRestorePath = Path.Combine(Directory.GetParent(Directory.GetParent(Directory.GetParent(MongoBinDir).FullName).FullName).FullName,
                "Tools", "100", "bin", "mongorestore.exe");

            // --drop removes each restored collection before it is loaded, so the dump replaces
            // existing data.
            cmdHelper.ExecuteCommand(mongoRestorePath,
                $" --username {QuoteArgument(_mongoUsername)} --password {QuoteArgument(_mongoPassword)} --authenticationDatabase {_mongoDatabase} --db {_mongoDatabase} " +
                $"\"{_databaseDumpPath}\" --drop --quiet", 600000, true);
        }

        /// <summary>
        /// Determines whether the MongoDb database is remote.
        /// </summary>
        /// <param name="_mongoEndpoint">The mongo endpoint.</param>
        /// <returns></returns>
        public bool IsDatabaseRemote(string _mongoEndpoint)
        {
            return !new NetworkHelper().IsLocalIpAddress(_mongoEndpoint);
        }

        /// <summary>
        /// Finds the install folder.
        /// </summary>
        private void FindMongoDbInstallFolder()
        {
            MongoBinDir = MongoDBFinder.FindMongoDbInstallFolder();

            // Make sure we have a valid MongoDB install folder.
            if (!Directory.Exists(MongoBinDir))
            {
                LogHelper.LogInfoMessage("Mongo Bin directory is still null or empty after all the searches. Please verify that MongoDB is installed on this machine.");
            }

        }

        /// <summary>
        /// Makes up to 5 initiate attempts, each polled 10 times at 3 second intervals, about 150
        /// seconds at most; if the status never reports ok, it returns without throwing.
        /// </summary>
        private void InitiateReplicaSet(CmdHelper cmdHelper, string mongoDatabase, string port, string adminUsername, string adminPassword)
        {
            for (int i = 0; i < 5; i++)
            {
                ExecuteMongoDbCommand(cmdHelper, mongoDatabase, adminUsername, adminPassword, 
                    $"rs.initiate({{ _id: 'rs0', members: [{{ _id: 1, host: '127.0.0.1:{port}', priority: 1 }}] }})", "Initiate replica set");

                for (int j = 0; j < 10; j++)
                {
                    // The eval prints "true" once rs.status().ok is 1; any output holding "true"
                    // counts as success.
                    if (ExecuteMongoDbCommand(cmdHelper, mongoDatabase, adminUsername, adminPassword, "rs.status().ok == 1", "").Contains("true"))
                    {
                        LogHelper.LogInfoMessage("Replica set initiated successfully!");
                        return;
                    }
                    else
                    {
                        LogHelper.LogInfoMessage("Replica set not initiated yet!");
                    }
                    System.Threading.Thread.Sleep(3000);
                }
            }
        }

        /// <summary>
        /// Updates the config.
        /// </summary>
        private void UpdateConfig(string port, string slowOperationsTreshold, string replicaSetName, string mongoKeyFile)
        {

            // Only the mongod.cfg inside MongoBinDir is edited, whatever folder the dump or
            // restore methods use.
            var configPath = $"{MongoBinDir}\\mongod.cfg";

            LogHelper.LogInfoMessage($"Updating MongoDB config file at path: {configPath}");
            LogHelper.LogInfoMessage($"Updating config with port: {port} slowOperationsTreshold: {slowOperationsTreshold} replicaSetName: {replicaSetName}");
 
            var config = File.ReadAllText(configPath);
            // Update the port
            var regex = new Regex(@"port: \d+");
            // Every "port: <digits>" line in the file is set to the replica set port.
            config = regex.Replace(config, $"port: {port}");

            // Add replica set name
             config = config.Replace("#replication:\n", $"replication:\n  replSetName: {replicaSetName}\n");

            // Add slow operation treshold
             config = config.Replace("#operationProfiling:\n", $"operationProfiling:\n  mode: slowOp\n  slowOpThresholdMs: {slowOperationsTreshold}\n");

            // Add security
            config = Regex.Replace(config, @"#?security:\n+(  +.*\n+)*", $"security:\n  authorization: enabled\n  keyFile: {mongoKeyFile}\n\n", RegexOptions.Multiline);

            // Write the new config
            File.WriteAllText(configPath, config);
            // Each edit matches only its exact text, so a missing or already edited section is
            // left unchanged without an error.
            LogHelper.LogInfoMessage("Config successfully updated");

            // mongod reads its config only at startup, so the service is restarted for the edits
            // to apply.
            RestartMongoDBService();
        }

        /// <summary>
        /// Tests the connection.
        /// </summary>
        /// <param name="_mongoDatabase">The mongo database.</param>
        /// <param name="_mongoUsername">The mongo username.</param>
        /// <param name="_mongoPassword">The mongo password.</param>
        /// <param name="_mongoEndpoint">The mongo endpoint.</param>
        /// <param name="_mongoQueryParameters">The mongo query parameters.</param>
        /// <exception cref="System.Exception">Invalid MongoDB parameters</exception>
        public void CheckMongoConnection(string _mongoDatabase, string _mongoUsername, string _mongoPassword,
            string _mongoEndpoint, string _mongoQueryParameters)
        {
            // Building the connection string by hand because the C# driver for MongoDb doesn't like our password
            string connectionString = string.Format("mongodb://{0}:{1}@{2}/{3}", Uri.EscapeDataString(_mongoUsername),
                Uri.EscapeDataString(_mongoPassword), _mongoEndpoint, Uri.EscapeDataString(_mongoDatabase));

            if (!String.IsNullOrWhiteSpace(_mongoQueryParameters))
            {
                connectionString += String.Format("?{0}", _mongoQueryParameters);
            }

            // Check for valid connection:
            try
            {
                var mc = new MongoClient(connectionString);
                var db = mc.GetDatabase(Uri.EscapeDataString(_mongoDatabase));
                // Wait wraps driver failures in an AggregateException, which the catch turns into
                // one generic message.
                db.RunCommandAsync((Command<BsonDocument>)"{ping:1}").Wait();
            }
            catch (Exception e)
            {
                LogHelper.LogErrorMessage(e);
                throw new Exception("Invalid MongoDB parameters");
            }
        }

        /// <summary>
        /// Starts the mongo database service.
        /// </summary>
        public void StartMongoDBService()
        {
            var service = new ServiceController("MongoDB");
            if (service.Status == ServiceControllerStatus.Stopped)
            {
                LogHelper.LogInfoMessage("Starting MongoDB service");
                service.Start();
                var timeSpan = TimeSpan.FromMilliseconds(15000);
                // Throws a timeout exception if the service is not running after 15 seconds; a
                // service not in the Stopped state is left as is.
                service.WaitForStatus(ServiceControllerStatus.Running, timeSpan);
                LogHelper.LogInfoMessage("MongoDB service successfully started");
            }
        }

        /// <summary>
        /// Stops the mongo database service.
        /// </summary>
        public void StopMongoDBService()
        {
            var service = new ServiceController("MongoDB");
            
            // Only a Running service is stopped; a service that is starting or stopping is left
            // alone.
            if (service.Status == ServiceControllerStatus.Running)
            {
                LogHelper.LogInfoMessage("Stopping MongoDB service");
                service.Stop();
                var timeSpan = TimeSpan.FromMilliseconds(15000);
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeSpan);
                LogHelper.LogInfoMessage("MongoDB service successfully stopped");
            }
        }

        /// <summary>
        /// Restarts the mongo database service.
        /// </summary>
        private void RestartMongoDBService()
        {
            // Failures are only logged, so a failed restart does not stop the caller.
            try
            {
                StopMongoDBService();
                StartMongoDBService();
            }
            catch (Exception e)
            {
                LogHelper.LogErrorMessage(e);
            }
        }

        /// <summary>
        /// Ensures the admin user.
        /// </summary>
        private string EnsureAdminUser(CmdHelper cmdHelper, string adminUsername, string adminPassword)
        {
            adminUser = adminUsername;
            var hasAdmin = CheckIfUserExists(cmdHelper, "admin", adminUsername, adminPassword);

            if (!hasAdmin)
            {
                // These calls are made without credentials because authorization has not been
                // enabled yet.
                ExecuteMongoDbCommand(cmdHelper, "admin", "db.getMongo().setReadPref('primaryPreferred')", "Set read preference");
                ExecuteMongoDbCommand(cmdHelper, "admin", $"db.createUser({{ user: '{EscapeJsString(adminUsername)}', pwd: '{EscapeJsString(adminPassword)}', roles: [ {{ role: 'root', db: 'admin' }} ] }})", "Create admin user");
                // Checked again by logging in as the user, so success also proves the password
                // works.
                hasAdmin = CheckIfUserExists(cmdHelper, "admin", adminUsername, adminPassword);
            }

            if (!hasAdmin) 
            { 
                throw new Exception("Failed to create admin user"); 
            }

            return adminUsername;
        }

        /// <summary>
        /// Ensures the oplogger.
        /// </summary>
        private void EnsureOploggerUser(CmdHelper cmdHelper, string adminUsername, string adminPassword, string oploggerPassword)
        {
            // A failed login as oplogger, wrong password included, causes the user to be dropped
            // and recreated.
            var hasOplogger = CheckIfUserExists(cmdHelper, "admin", "oplogger", oploggerPassword);

            if (!hasOplogger)
            {
                // The drop makes createUser succeed when the user exists with another password.
                ExecuteMongoDbCommand(cmdHelper, "admin", adminUsername, adminPassword, "db.dropUser('oplogger')", "Drop oplog user");
                ExecuteMongoDbCommand(cmdHelper, "admin", adminUsername, adminPassword, 
                    $"db.createUser({{ user: 'oplogger', pwd: '{EscapeJsString(oploggerPassword)}', roles: [ {{ role: 'read', db: 'local' }} ] }})", "Create oplog user");
                hasOplogger = CheckIfUserExists(cmdHelper, "admin", "oplogger", oploggerPassword);
            }

            if (!hasOplogger)
            {
                throw new Exception("Failed to create oplog user");
            }
        }

        /// <summary>
        /// Ensures the application user.
        /// </summary>
        private void EnsureApplicationUser(CmdHelper cmdHelper, string database, string adminUsername, string adminPassword, string username, string password)
        {
            // The write concern waits for the replica set majority before the new user is created.
            ExecuteMongoDbCommand(cmdHelper, database, adminUsername, adminPassword,
                "db.runCommand({ dropAllUsersFromDatabase: 1, writeConcern: { w: 'majority' } })", "Drop other users from database");
            ExecuteMongoDbCommand(cmdHelper, database, adminUsername, adminPassword,
                $"db.createUser({{ user: '{EscapeJsString(username)}', pwd: '{EscapeJsString(password)}', roles: ['readWrite'] }})", "Create database user");

            if (!CheckIfUserExists(cmdHelper, database, username, password))
            {
                throw new Exception("Failed to create database user");
            }
        }

        /// <summary>
        /// Checks if a user exists.
        /// </summary>
        /// <param name="cmdHelper">The command helper.</param>
        /// <param name="database">The database.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        private bool CheckIfUserExists(CmdHelper cmdHelper, string database, string username, string password)
        {
            try
            {
                // The login is made as the user itself, so a wrong password fails even if the user
                // exists.
                var result = ExecuteMongoDbCommand(cmdHelper, database, username, password, $"db.getUser('{EscapeJsString(username)}')._id", "");
                // getUser prints an _id of the form "<database>.<username>", e.g.
                // "admin.oplogger".
                return result.Contains($"{database}.{username}");
            }
            catch (Exception e)
            {
                LogHelper.LogErrorMessage(e);
                return false;
            }
        }

        /// <summary>
        /// Execute a command which doesn't require authentication
        /// </summary>
        /// <param name="cmdHelper"></param>
        /// <param name="database"></param>
        /// <param name="command"></param>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private string ExecuteMongoDbCommand(CmdHelper cmdHelper, string database, string command, string commandInfo = "")
        {
            if (string.IsNullOrEmpty(database) || string.IsNullOrEmpty(command))
            {
                throw new Exception("Missing required fields");
            }
            // The command is placed inside double quotes, so it must contain none; values put into
            // it go through EscapeJsString first.
            var result = cmdHelper.ExecuteCommandWithOutput($"{database} --quiet --eval \"{command}\"");
            if (!String.IsNullOrEmpty(commandInfo)) 
                {
                    LogHelper.LogInfoMessage(commandInfo);
                    LogHelper.LogInfoMessage(result);
                }
            return result;
        }

        /// <summary>
        /// Execute a command which requires authentication
        /// </summary>
        /// <param name="cmdHelper"></param>
        /// <param name="database"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="command"></param>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private string ExecuteMongoDbCommand(CmdHelper cmdHelper, string database, string username, string password, string command, string commandInfo = "")
        {
            if (string.IsNullOrEmpty(database) || string.IsNullOrEmpty(command) || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                throw new Exception("Missing required fields");
            }
            // The admin user is stored in the admin database, so it authenticates there whatever
            // database the command targets.
            string authenticationDatabase = username == adminUser ? "admin" : database; 
            var result = cmdHelper.ExecuteCommandWithOutput($"{database} --username {QuoteArgument(username)} --password {QuoteArgument(password)} --authenticationDatabase {authenticationDatabase} --quiet --eval \"{command}\"");
            if (!String.IsNullOrEmpty(commandInfo)) 
            {
                LogHelper.LogInfoMessage(commandInfo);
                LogHelper.LogInfoMessage(result);
            }
            return result;
        }

        /// <summary>
        /// Encodes a value for use inside a single-quoted JavaScript string literal.
        /// </summary>
        private static string EscapeJsString(string value)
        {
            var sb = new StringBuilder();
            foreach (char c in value ?? string.Empty)
            {
                if (c < 128 && char.IsLetterOrDigit(c))
                    sb.Append(c);
                else
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Quotes a value as a single command line argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Follows the Windows command line rules: backslashes are only special before a quote.
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // A run of n backslashes before a quote becomes 2n+1 plus the quote, e.g. a\"b
                    // becomes "a\\\"b".
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    sb.Append('\\', backslashes);
                    sb.Append(c);
                }
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote is not escaped, e.g. ab\
            // becomes "ab\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Determined whether mongo is up
        /// </summary>
        /// <param name="mongoBinDir"></param>
        /// <returns></returns>
        private bool IsMongoUpAndResponding(string mongoBinDir, string dbUser, string dbPassword, string dbName)
        {
            // Check if any process is named "mongod*"
            bool isMongoUp = Process.GetProcesses().Any(process => process.ProcessName.Contains("mongod"));

            // Determine if it's responding
            var isMongoResponding = false;
            if (isMongoUp)
            {
                CmdHelper cmdHelper = new CmdHelper(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "mongosh", "mongosh.exe"), string.Empty);
                // Responding means the ping printed exactly "1" when authenticated as the given
                // user.
                isMongoResponding = (ExecuteMongoDbCommand(cmdHelper, dbName, dbUser, dbPassword, $"db.runCommand({{ ping: 1 }}).ok", "").Trim() == "1");              
            }
           
            LogHelper.LogInfoMessage($"Is mongo up: {isMongoUp} Is mongo responding: {isMongoResponding}");
            return isMongoUp && isMongoResponding;
        }

        /// <summary>
        /// Starts the MongoDB process.
        /// </summary>
        private void StartMongoProcess(string mongoBinDir, string mongoConfigPath, string dbUser, string dbPassword, string dbName)
        {
            // Stop any existing MongoDB process
            StopMongoProcess();

            // Set the path to mongod.exe
            string mongoPath = Path.Combine(mongoBinDir, "mongod.exe");
            var cmdHelper = new CmdHelper();

            // Start the process
            cmdHelper.ExecuteCommand(mongoPath, "--config=\"" + mongoConfigPath + "\"", 1000, false);

            // Polls 11 times at 5 second intervals, about 55 seconds, before giving up.
            bool isMongoUpAndResponding = false;
            var retries = 0;

            // Ensure MongoDB is responding
            do
            {
                System.Threading.Thread.Sleep(5000);
                isMongoUpAndResponding = IsMongoUpAndResponding(mongoBinDir, dbUser, dbPassword, dbName);
                if (isMongoUpAndResponding) { break; }
                retries++;
            } while (retries <= 10);


            if (!isMongoUpAndResponding)
            {
                throw new Exception($"MongoDB failed to start after {retries + 1} retries!");
            }

            LogHelper.LogInfoMessage($"MongoDB successfully started after {retries + 1} retries!");
        }

        /// <summary>
        /// Stops the MongoDB process.
        /// </summary>
        private void StopMongoProcess()
        {
            try
            {
                var isStillRunning = Process.GetProcesses().Any(process => process.ProcessName.Contains("mongod"));
                var retries = 0;

                if (isStillRunning)
                {
                    // Build the path to the "taskkill.exe" (to kill the MongoDB process)
                    var taskKillPath = Path.Combine(Environment.SystemDirectory, "taskkill.exe");

                    var cmdHelper = new CmdHelper();
                    // Tell it to kill MongoDB (giving it some time, we need to wait for MongoDB to exit gracefully)
                    cmdHelper.ExecuteCommand(taskKillPath, "/IM \"mongod.exe\" /F", 86400000, true);
                    // Afterwards polls up to 10 times at 5 second intervals for every process
                    // named like "mongod" to disappear.
                    while (isStillRunning && retries++ < 10)
                    {
                        System.Threading.Thread.Sleep(5000);
                        isStillRunning = Process.GetProcesses().Any(process => process.ProcessName.Contains("mongod"));
                    }                
                }

                // Failure to stop is only logged, never thrown.
                LogHelper.LogInfoMessage(isStillRunning ? "Unable to stop MongoDB!" : "MongoDB successfully stopped.");
            }
            catch (Exception ex)
            {
                LogHelper.LogErrorMessage(ex);
            }
        }
    }
}
