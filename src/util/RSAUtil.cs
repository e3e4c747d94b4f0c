/*
 * Encrypts text with an RSA public key given in .NET XML key format and returns the ciphertext as
 * Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using SelveZa.log;

namespace SelveZa.util
{
    /// <summary>
    /// RSA 公钥加密工具
    /// </summary>
    public class RSAUtil
    {
        #region  公钥加密
        /// <summary>
        /// 公钥加密
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="publicKey"></param>
        /// <returns></returns>
        public static string RSAEncrypt(string plainText, string publicKey,bool isutf8)
        {
            try
            {
                byte[] rgb=null;
                // UTF-8 or the system default ANSI code page decides the bytes, so the decrypting
                // side must decode with the same encoding.
                if (isutf8)
                    rgb = Encoding.UTF8.GetBytes(plainText);
                else
                    rgb = Encoding.Default.GetBytes(plainText);

                RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
                RSAParameters parameters = new RSAParameters();
                provider.FromXmlString(publicKey);

                // false selects PKCS#1 v1.5 padding, which limits input to the key size in bytes
                // minus 11, e.g. 117 bytes for a 1024-bit key; longer input throws.
                byte[] bytes = provider.Encrypt(rgb, false);
                return Convert.ToBase64String(bytes);

            }
            catch (System.Exception ex)
            {
                throw ex;
            }
           
        }
        #endregion

    }
}
