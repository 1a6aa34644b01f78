namespace Nordaria.Core.Encryption
{
    /// <summary>
    /// Provides String based encryption
    /// </summary>
    public interface IStringEncryptor
    {
        /// <summary>
        /// Encrypts a string and returns a base64 encoded encrypted string
        /// </summary>
        /// <param name="unprotected">The unprotected string</param>
        /// <returns>A base64 encoded encrypted string</returns>
        string EncryptToString(string unprotected);
        /// <summary>
        /// Decrypts an encrypted string
        /// </summary>
        /// <param name="encrypted">The encrypted string</param>
        /// <returns>The decrypted string</returns>
        string DecryptFromString(string encrypted);
        
        
        /// <summary>
        /// Encrypts a string and returns a byte array
        /// </summary>
        /// <param name="unprotected">The unprotected string</param>
        /// <returns>The encrypted contents</returns>
        byte[] EncryptToBytes(string unprotected);

        /// <summary>
        /// Decrypts bytes
        /// </summary>
        /// <param name="encrypted">The encrypted bytes</param>
        /// <returns>A string containing the decrypted content</returns>
        string DecryptFromBytes(byte[] encrypted);
    }
}
