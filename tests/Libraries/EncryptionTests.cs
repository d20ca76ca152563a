/*
 * Checks the string encryption that login and Config depend on. SIEncrypt.Encrypt must give the
 * same stored form on every call and must reverse through Decrypt. The DES pair must round-trip
 * with its default key and with an explicit key.
 */
using AlvaTo.Utils;
using Xunit;

namespace Backend.Tests.Libraries
{
    // Login compares SIEncrypt.Encrypt(password) with t_sys_webuser.web_pwd; Config reads the
    // connection string's user and password through DESDecrypt.
    public class EncryptionTests
    {
        [Theory]
        [InlineData("123456")]
        [InlineData("Admin#2024 x")]
        public void SIEncryptRoundTripGivesThePasswordBack(string plain)
        {
            var stored = SIEncrypt.Encrypt(plain);

            // The stored form differs from the input and is deterministic, so the login comparison
            // of two encryptions can match.
            Assert.NotEqual(plain, stored);
            Assert.Equal(stored, SIEncrypt.Encrypt(plain));
            Assert.Equal(plain, SIEncrypt.Decrypt(stored));
        }

        [Fact]
        public void SIEncryptKeepsAnEmptyPasswordEmpty()
        {
            // An empty password passes through both directions unchanged.
            Assert.Equal("", SIEncrypt.Encrypt(""));
            Assert.Equal("", SIEncrypt.Decrypt(""));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("ISSYYTV3")]
        public void DesRoundTripGivesTheValueBack(string key)
        {
            const string plain = "sa";
            // A null row uses the one-argument overloads and their default key, and the other row
            // passes the key explicitly.
            var encrypted = key == null ? SIEncrypt.DESEncrypt(plain) : SIEncrypt.DESEncrypt(plain, key);

            Assert.NotEqual(plain, encrypted);
            Assert.Equal(plain, key == null ? SIEncrypt.DESDecrypt(encrypted) : SIEncrypt.DESDecrypt(encrypted, key));
        }

        [Theory]
        [InlineData("not base64!")]
        [InlineData("")]
        public void DesDecryptOfTextItDidNotMakeIsEmpty(string value)
        {
            // Input that is not valid Base64, or is empty, decrypts to "" rather than throwing.
            Assert.Equal("", SIEncrypt.DESDecrypt(value));
        }
    }
}
