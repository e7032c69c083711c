namespace RESTClient
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    public static class SignatureHelper
    {
        /// <summary>
        /// Sign the content with the specified key and return the convert base 64 string
        /// </summary>
        /// <param name="key">Key used to sign the content</param>
        /// <param name="stringToSign">Content to sign</param>
        /// <returns>Signature of the content</returns>
        public static string Sign(byte[] key, string stringToSign)
        {
            // Computes HMAC-SHA256 over the UTF-8 bytes. The 32-byte digest always encodes to a
            // 44-character base64 string.
            var hmacSha256 = new HMACSHA256 {Key = key};
            var hashDigest = hmacSha256.ComputeHash(Encoding.UTF8.GetBytes(stringToSign));
            return Convert.ToBase64String(hashDigest);
        }
    }
}
