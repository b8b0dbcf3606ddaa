using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Hashing of secrets sent to the game server.
/// </summary>
public static class SBCrypto
{
	/// <summary>
	/// The password as the game server checks it: the lowercase hex MD5 of the connection's hash
	/// key followed by the password.
	/// </summary>
	public static string EncryptPassword(string inPassword, string inHashKey)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(inHashKey + inPassword));
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hash.Length; i++)
		{
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}
}
