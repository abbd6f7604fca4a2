/*
 * Checks that credentials encrypted with Crypto, in a fresh folder holding a copy of crypto.exe,
 * decrypt to the same strings, quotes included, and that a second GenerateKey leaves the existing
 * key file as it was.
 */
using System.IO;
using ErmClassLibrary;
using Xunit;

namespace Tests
{
    public class CryptoTests
    {
        [Fact]
        public void CredentialsComeBackUnchangedAndAKeyIsKept()
        {
            string install = TestFolder.Create();
            File.Copy(Path.Combine(TestFolder.Stubs, "crypto.exe"), Path.Combine(install, "crypto.exe"));
            string key = Path.Combine(install, "dbkey.asc");
            var crypto = new Crypto(install);
            crypto.SetCredentialsPath(key, Path.Combine(install, "mongodb.asc"));

            crypto.GenerateKey();
            // The embedded double quotes check that quoting survives the round trip.
            crypto.EncryptCredentials("garmerio \"user\"", "pass \"word\" 1");

            Assert.True(crypto.CredentialsExist());
            Assert.Equal("garmerio \"user\"", crypto.DecryptUsername());
            Assert.Equal("pass \"word\" 1", crypto.DecryptPassword());
            // The key text is read before the second call so the comparison can show that
            // GenerateKey keeps an existing key.
            string keyText = File.ReadAllText(key);
            crypto.GenerateKey();
            Assert.Equal(keyText, File.ReadAllText(key));
        }
    }
}
