using System.Security.Cryptography;

/// <summary>
/// DES (CBC, PKCS7 padding) over a byte array. Key and iv must be 8 bytes each; DES throws
/// otherwise.
/// </summary>
public static class MyEncrpt {

	public static byte[] DESEncrypt(byte[] data, byte[] key, byte[] iv)
	{
		using (DES des = DES.Create()) {
			des.Key = key;
			des.IV = iv;
			using (ICryptoTransform encryptor = des.CreateEncryptor()) {
				return encryptor.TransformFinalBlock(data, 0, data.Length);
			}
		}
	}
}
