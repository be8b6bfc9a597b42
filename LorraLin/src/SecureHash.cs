/*
 * Hashes text to lowercase hex, either plain SHA-1 or, in secure mode, an MD5 over the nonce
 * joined to that SHA-1 hex.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace LorraLin
{
	class SecureHash
	{
        /// <summary>
        /// With nonce "12345678" the MD5 input is "12345678:" followed by the 40 SHA-1 hex
        /// characters of sText; an empty nonce in secure mode throws ArgumentException.
        /// </summary>
        public string GetSecureHash(string sText, string sNonce, Boolean bSecure)
        {
			// compute SHA-1 hash of the text.
			string hashText = SecureHash.SHA1Hash(sText);

			if (bSecure)
            {
				if (sNonce.Length == 0) 
				{
					throw new System.ArgumentException("Nonce key required for secured hashing");
				}

                string saltedSecretHash = sNonce + ":" + hashText;

                // compute MD5 hash of the salted secret hash value.
                return SecureHash.MD5Hash(saltedSecretHash);
            }
            else //For non-secured mode return only SHA-1 Hash String.
            {
                return hashText;
            }
        }

		/// <summary>
		/// Input is encoded as ASCII, so characters outside it become '?' before hashing; output is
		/// 32 hex characters.
		/// </summary>
		public static string MD5Hash(string Data)
		{
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] data = md5.ComputeHash(Encoding.ASCII.GetBytes(Data));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in data)
			{
				sb.AppendFormat("{0:x2}", b);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Same encoding and formatting as MD5Hash, giving 40 hex characters.
		/// </summary>
		public static string SHA1Hash(string Data)
		{

            SHA1 sha1 = new SHA1CryptoServiceProvider();
			byte[] data = sha1.ComputeHash(Encoding.ASCII.GetBytes(Data));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in data)
			{
				sb.AppendFormat("{0:x2}", b);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Runs one secure hash and discards the result.
		/// </summary>
		private static void Main(string[] args)
		{
            SecureHash sh = new SecureHash();
            sh.GetSecureHash("password", "12345678", true);
		}
	}
}
