/*
 * The protocol that the controls and BetterImageHandler share. Encrypt hides an image's path in
 * URL-safe ciphertext, and ComputeHashForQuery signs a query with a keyed hash, so that the
 * handler can refuse a query that someone changed. Both keys are made when the application
 * starts and live as long as it does.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace BetterImageProcessor
{
	public static class Shared
	{
		/// <summary>
		/// The name of the query piece that carries the hash; the controls use no other piece of
		/// that name.
		/// </summary>
		public const string HashName = "hash";

		private static readonly byte[] cryptKey = NewKey();
		private static readonly byte[] hashKey = NewKey();

		private static byte[] NewKey()
		{
			byte[] key = new byte[32];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				rng.GetBytes(key);
			return key;
		}

		private static byte[] Mac(byte[] key, string text)
		{
			using (HMACSHA256 hmac = new HMACSHA256(key))
				return hmac.ComputeHash(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>
		/// Encrypts a path into URL-safe ciphertext. The same path always gives the same text, so
		/// that browsers and the output cache can keep the image.
		/// </summary>
		public static string Encrypt(string path)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = cryptKey;
				byte[] iv = new byte[16];
				Array.Copy(Mac(cryptKey, path), iv, iv.Length);
				aes.IV = iv;
				byte[] plain = Encoding.UTF8.GetBytes(path);
				byte[] cipher;
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
					cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
				byte[] data = new byte[iv.Length + cipher.Length];
				iv.CopyTo(data, 0);
				cipher.CopyTo(data, iv.Length);
				return HttpServerUtility.UrlTokenEncode(data);
			}
		}

		/// <summary>
		/// Returns the path that Encrypt hid in the text, or null where the text is no such
		/// ciphertext.
		/// </summary>
		public static string Decrypt(string text)
		{
			try
			{
				byte[] data = HttpServerUtility.UrlTokenDecode(text);
				if (data == null || data.Length <= 16)
					return null;
				using (Aes aes = Aes.Create())
				{
					aes.Key = cryptKey;
					byte[] iv = new byte[16];
					Array.Copy(data, iv, iv.Length);
					aes.IV = iv;
					using (ICryptoTransform decryptor = aes.CreateDecryptor())
						return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the piece '&amp;hash=VALUE' to append to the query: a keyed hash of exactly the
		/// query text in front of it.
		/// </summary>
		public static string ComputeHashForQuery(string query)
		{
			return "&" + HashName + "=" + HttpServerUtility.UrlTokenEncode(Mac(hashKey, query));
		}

		/// <summary>
		/// Tells whether a query ends with the hash piece that ComputeHashForQuery gives for the
		/// text in front of it.
		/// </summary>
		public static bool IsQueryHashValid(string queryWithHash)
		{
			if (queryWithHash == null)
				return false;
			int at = queryWithHash.LastIndexOf("&" + HashName + "=", StringComparison.Ordinal);
			return at >= 0 && ComputeHashForQuery(queryWithHash.Substring(0, at)) == queryWithHash.Substring(at);
		}
	}
}
