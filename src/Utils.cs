/*
 * Shared helpers for shuffling ints, signing and decrypting server traffic with a key read from
 * NativePlugin, hex encoding and building timestamps. Both crypto methods call
 * NativePlugin.getAPIHMACKey, so NativePlugin.InitNativePlugin must have run first.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;
using System.IO;
using System.Globalization;

public static class Utils{

    /// <summary>
    /// This function does inplace shuffling of supplied array
    /// </summary>
    public static int[] randomArray(int[] _array)
    {
        // This is a Fisher–Yates shuffle: integer Random.Range excludes its upper bound, so r
        // falls in t..Length-1 and each element swaps only with itself or a later one. The array
        // is changed in place, and the same reference is returned.
        for (var t = 0; t < _array.Length; t++)
        {
            var tmp = _array[t];
            int r = Random.Range(t, _array.Length);
            _array[t] = _array[r];
            _array[r] = tmp;
        }

        return _array;
    }

    public static string GenerateEncodedHexUsingHMAC(string message) {
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] keyBytes = encoding.GetBytes(NativePlugin.getAPIHMACKey());
        byte[] messageBytes = encoding.GetBytes(message);
        using (var hmacsha256 = new HMACSHA256(keyBytes))
        {
            byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
            // SHA-256 yields 32 bytes, so the result is 64 lowercase hex characters.
            return ByteArrayToHex(hashmessage);
        }
    }

    /// <summary>
    /// This function can Convert bytearray to its hexstring value
    /// </summary>
    public static string ByteArrayToHex(byte[] ba)
    {
        StringBuilder hex = new StringBuilder(ba.Length * 2);
        foreach (byte b in ba)
            hex.AppendFormat("{0:x2}", b);
        return hex.ToString();
    }


    /// <summary>
    /// Decrypt the response with the server which is AES encrypted.
    /// </summary>
    public static string DecryptResponse(string encryptedMessage) {

        string str = string.Empty;
        // The outer layer is Base64 of a UTF-8 JSON object whose "value" and "iv" fields are
        // themselves Base64.
        byte[] AES_base64 = System.Convert.FromBase64String(encryptedMessage);

        string message64 = Encoding.UTF8.GetString(AES_base64);
        JSONNode payloadJson = JSON.Parse(message64);

        string secretKey = NativePlugin.getAPIHMACKey();
        // The AES key is the first 32 characters of the HMAC key, UTF-8 encoded; a key shorter
        // than 32 characters makes Substring throw.
        secretKey = secretKey.Substring(0, 32);

        byte[] inArr = System.Convert.FromBase64String(payloadJson["value"]);
        UTF8Encoding encoder = new UTF8Encoding();
        byte[] key = encoder.GetBytes(secretKey);
        byte[] IV = System.Convert.FromBase64String(payloadJson["iv"]);


        using (RijndaelManaged aes = new RijndaelManaged())
        {

            try
            {
                aes.Padding = PaddingMode.PKCS7;
                aes.Mode = CipherMode.CBC;
                aes.KeySize = 128;
                aes.BlockSize = 128;
                aes.Key = key;
                aes.IV = IV;
                MemoryStream memoryStream = new MemoryStream(inArr);
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(key, IV), CryptoStreamMode.Read))
                {
                    using (StreamReader reader = new StreamReader(cryptoStream))
                    {
                        // Only the first line of the plaintext is kept.
                        str = reader.ReadLine();
                    }
                }

            }
            finally
            {
                aes.Clear();
            }
        }

        // Drops the first 7 and the last 2 characters, so a 20-character line keeps characters 7
        // to 17. A line under 9 characters throws.
        str = str.Substring(7, str.Length - 9);
        return str;
    }


    public static string GetTimeStamp(string format, bool needEncoded)
    {
        CultureInfo usCulture = CultureInfo.CreateSpecificCulture("en-US");

        string timeStamp = System.DateTime.Now.ToString(format, usCulture);
        string encodedTimeStamp = WWW.EscapeURL(timeStamp, System.Text.Encoding.UTF8);
        // EscapeURL writes spaces as "+", and this swaps them for "%20". Both results use local
        // time formatted with en-US culture.
        encodedTimeStamp = encodedTimeStamp.Replace("+", "%20");
        if (needEncoded)
        {
            return encodedTimeStamp;
        }
        else {
            return timeStamp;
        }
    }


}
