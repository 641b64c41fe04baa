/*
 * Encrypts strings with Rijndael (AES) under a static 32-byte key and a 16-byte vector, and
 * returns them as base64. Decrypt also reads strings produced with RC2 in ECB mode under the first
 * five key bytes. Input starting with the prefix is tried as RC2 and then AES, other input as AES
 * and then RC2, and null comes back when both attempts fail. Each call builds a fresh encryptor or
 * decryptor and stores it in a shared field.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;


public class SimpleAES
{

    private const string NEW_ENCRYPTION_PREFIX = "CRIMSON";
    /// <summary>
    /// RC2 here uses only this many leading bytes of AESKey, which makes a 40-bit key.
    /// </summary>
    private const int USA_KEY_LENGTH=5;

    // placeholder: supply the real 32-byte key
    private static byte[] AESKey = new byte[32];

    // placeholder: supply the real 16-byte vector
    private static byte[] AESvector = new byte[16];

    private ICryptoTransform encryptor, decryptor;
    private UTF8Encoding encoder;
    private bool serverEnc=false;

    private byte[] key;
    private byte[] vector;
    private byte[] vectorUsa;
    private byte[] keyUsa;

    private RijndaelManaged rm;
    private RC2CryptoServiceProvider rc2crypto;

    public SimpleAES()
    {
        key = AESKey;

        keyUsa = new byte[USA_KEY_LENGTH];
        for (int i = 0; i < USA_KEY_LENGTH; i++)
        {
            keyUsa[i] = AESKey[i];
        }
        // placeholders: supply the real 16-byte and 8-byte vectors
        vector = new byte[16];
        vectorUsa= new byte[8];
        rm = new RijndaelManaged();
        rc2crypto = new RC2CryptoServiceProvider();
        // ECB encrypts each block independently, so vectorUsa has no effect on RC2 results.
        rc2crypto.Mode = CipherMode.ECB;

        encoder = new UTF8Encoding();
    }

    /// <summary>
    /// Applies one padding mode to both ciphers. Encryption and decryption must use the same mode,
    /// or decryption fails in FlushFinalBlock; the default constructor keeps the library default,
    /// PKCS7.
    /// </summary>
    public SimpleAES(PaddingMode paddingMode,bool serverEnc)
        : this()
    {
        rc2crypto.Padding = paddingMode;
        rm.Padding = paddingMode;
        this.serverEnc = serverEnc;
    }
    #region AES

    /// <summary>
    /// Encrypts a string
    /// </summary>
    /// <param name="unencrypted">String that must be encrypted</param>
    /// <returns>Encrypted string</returns>
    public string Encrypt (string unencrypted)
    {
        // AES output goes without the prefix, which marks the older RC2 strings that Decrypt still reads.
        return Convert.ToBase64String (Encrypt (encoder.GetBytes (unencrypted)));
    }



    /// <summary>
    /// Decrypts a string
    /// </summary>
    /// <param name="encrypted">String that must be decrypted</param>
    /// <returns>Decrypted string</returns>
    public string Decrypt (string encrypted)
    {
        string retString = null;
        // encrypted must not be null. Base64 decoding happens inside each try, so malformed base64
        // also falls through to the other cipher and then to null.
        if (encrypted.StartsWith(NEW_ENCRYPTION_PREFIX)) {
            // The prefix is stripped before decoding, since it is not part of the base64 text.
            encrypted = encrypted.Remove(0,NEW_ENCRYPTION_PREFIX.Length);
            try {
            retString = encoder.GetString (DecryptRC2 (Convert.FromBase64String (encrypted)));
            } catch (Exception ex) {
                Debug.LogWarning("Decryption error in RC2 "+ex.Message +" trying AES");
                try{
                    retString = encoder.GetString (DecryptAES (Convert.FromBase64String (encrypted)));
                }catch (Exception ex1) {
                    retString = null;
                    Debug.LogWarning("Decryption error in AES after RC2 "+ex1.Message);
                }
            }
        } else { 
            try{
            retString = encoder.GetString (DecryptAES (Convert.FromBase64String (encrypted)));
            }catch (Exception ex) {
                Debug.LogWarning ("Decryption Error in AES " + ex.Message+" trying RC2");
                try{
                    retString = encoder.GetString (DecryptRC2 (Convert.FromBase64String (encrypted)));
                }catch (Exception ex1) {
                    retString = null;
                    Debug.LogWarning ("Decryption Error in RC2 afetr AES " + ex1.Message);
                }
            }
        }
        return retString;
    }

    /// <summary>
    /// Encrypts a byte[]
    /// </summary>
    /// <param name="buffer">Bytes that must be encrypted</param>
    /// <returns>Encrypted bytes</returns>
    public byte[] Encrypt (byte[] buffer)
    {
        // The Rijndael defaults give CBC mode with 128-bit blocks, which matches the 16-byte
        // vector.
        encryptor  = rm.CreateEncryptor(key, vector);

        byte[] returndata=null;
        try {
            returndata = Transform (buffer, encryptor);
        } catch (Exception ex) {
            Debug.LogWarning("Encryptor Fatal Error !!!! : "+ex.Message);
        } 

        return returndata;
    }

    private byte[] DecryptRC2 (byte[] buffer)
    {
        decryptor = rc2crypto.CreateDecryptor (keyUsa, vectorUsa);
        return Transform (buffer, decryptor);
    }

    private byte[] DecryptAES (byte[] buffer)
    {
        decryptor = rm.CreateDecryptor (key, vector);
        return  Transform (buffer, decryptor);
    }

    /// <summary>
    /// Does the actual decryption/encryption
    /// </summary>
    /// <param name="buffer">Bytes that must be transformed</param>
    /// <param name="transform">Encryptor/decryptor</param>
    /// <returns>Encrypted/decrypted bytes</returns>
    protected byte[] Transform (byte[] buffer, ICryptoTransform transform)
    {
        MemoryStream stream = new MemoryStream ();
        // Disposing the CryptoStream also closes the MemoryStream, but ToArray still returns its
        // contents after it is closed.
        using (CryptoStream cs = new CryptoStream (stream, transform, CryptoStreamMode.Write)) {
            cs.Write (buffer, 0, buffer.Length);
            // FlushFinalBlock writes the padded last block when encrypting, or checks and strips
            // the padding when decrypting, where a wrong key or padding throws.
            cs.FlushFinalBlock ();
        }

        return stream.ToArray ();
    }
    #endregion
}
