/*
 * Computes MD5 digests of strings encoded as UTF-8, returned as raw bytes, as lowercase hex, or as
 * an int folded from the bytes. One provider, created once, is shared by the single instance.
 */
using System;
using System.Security.Cryptography;

public class MD5Utils {

	public static readonly MD5Utils Instance = new MD5Utils();

	private readonly MD5CryptoServiceProvider _MD5Provider;

	private MD5Utils() {
		this._MD5Provider = new MD5CryptoServiceProvider();
	}
	
	public byte[] DigestToBytes(string stringToEncrypt) {
		System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
		byte[] byteArray = encoding.GetBytes(stringToEncrypt);
		return _MD5Provider.ComputeHash(byteArray);
    }
	
	public string DigestToString(string stringToEncrypt) {
		byte[] byteArray = DigestToBytes(stringToEncrypt);
        string returnedString = String.Empty;
        for (int i = 0; i < byteArray.Length; i++) {
            // Each byte becomes two hex digits, for example 10 becomes "0a". The 16 digest bytes
            // therefore already give 32 characters.
            returnedString += Convert.ToString(byteArray[i], 16).PadLeft(2, '0');
        }
        return returnedString.PadLeft(32, '0');
    }

	public int DigestToInt(string stringToEncrypt) {
		byte[] byteArray = DigestToBytes(stringToEncrypt);
        long max = Int32.MaxValue; 
        int hashed = 0;
        for (int i = 0; i < byteArray.Length; i++) {
            byte val = byteArray[i];
            long aux = hashed + val;
            // Adds each byte to the total, and resets the total to zero when adding would reach
            // Int32.MaxValue. For example, bytes 1, 2, 3 would give 6.
            hashed += aux > 0 && aux >= max ? -hashed : val;
        }
     	return hashed;
	}

}
