using System;

/// <summary>
/// AES (Rijndael) for WebClient's encrypted request form ("crypt_data") and answers. This client
/// sends its forms plain and reads plain or gzip answers: WebClient's EncryptData and DecryptData
/// are never called, so no key is held here and both directions refuse.
/// </summary>
public static class rijndael
{
	public static string AES_encrypt(string text)
	{
		throw new NotSupportedException("rijndael: this client holds no key; requests go out plain");
	}

	public static byte[] AES_decrypt(string text)
	{
		throw new NotSupportedException("rijndael: this client holds no key; answers come plain");
	}
}
