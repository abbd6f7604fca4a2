/*
 * Drives an external crypto.exe in the installation folder to create a key file and to encrypt or
 * decrypt a stored username and password. SetCredentialsPath must be called first, because every
 * other call builds its command line from those two paths. Each run starts and then closes a fresh
 * CmdHelper process.
 */
namespace ErmClassLibrary
{
    public class Crypto
    {
        private string keyPath;
        private string credentialsPath;

        private readonly string cryptoPath;
        private const string email = "evokohome@localhost";

        public Crypto(string installationFolder)
        {
            cryptoPath = installationFolder + "\\crypto.exe";
        }

        public void SetCredentialsPath(string _keyPath, string _credentialsPath)
        {
            keyPath = _keyPath;
            credentialsPath = _credentialsPath;
        }

        public bool ExecutableExists()
        {
            return System.IO.File.Exists(cryptoPath);
        }

        public bool CredentialsExist()
        {
            return System.IO.File.Exists(keyPath) && System.IO.File.Exists(credentialsPath);
        }

        /// <summary>
        /// When the key file already exists, it only logs and returns, so an existing key is never
        /// replaced.
        /// </summary>
        public void GenerateKey()
        {
            if(System.IO.File.Exists(keyPath))
            {
                LogHelper.LogInfoMessage("Found existing GPG key " + keyPath + ". Not generating new key.");
                return;
            }

            Execute(string.Format("--generate-keys --email {0} --filename \"{1}\"", email, keyPath));
        }

        public void EncryptCredentials(string username, string password)
        {
            Execute(string.Format("--filename \"{0}\" --key \"{1}\" --encrypt --username {2} --password {3}", credentialsPath, keyPath, CmdHelper.QuoteArgument(username), CmdHelper.QuoteArgument(password)));
        }

        /// <summary>
        /// Returns the tool's stdout, or its stderr when stdout is empty, so error text can come
        /// back in place of the value.
        /// </summary>
        public string DecryptUsername()
        {
            return Execute(string.Format("--filename \"{0}\" --key \"{1}\" --decrypt-username", credentialsPath, keyPath));
        }

        public string DecryptPassword()
        {
            return Execute(string.Format("--filename \"{0}\" --key \"{1}\" --decrypt-password", credentialsPath, keyPath));
        }

        private string Execute(string args)
        {
            CmdHelper cmdHelper = new CmdHelper(cryptoPath, string.Empty);
            var result = cmdHelper.ExecuteCommandWithOutput(args);
            cmdHelper.CurrentProcess.Close();
            return result;
        }
    }
}
