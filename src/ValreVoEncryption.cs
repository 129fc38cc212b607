/*
 * Encrypts and decrypts UTF-8 strings with RSA. KeyPair.Generate creates a pair in BouncyCastle
 * and stores each half as Base64 DER: SubjectPublicKeyInfo for the public key and PKCS#8
 * PrivateKeyInfo for the private key. Crypto parses those same string formats back into keys to
 * produce and open Base64 ciphertext. A flag chooses BouncyCastle OAEP with SHA-256 or .NET's
 * RSACryptoServiceProvider with PKCS#1 v1.5 padding, and both ends must pass the same flag because
 * the two paddings cannot read each other's output. DebugEncryption chains these calls and logs
 * every intermediate string to the Unity console.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Utilities.Encoders;

public class ValreVoEncryption
{
    public static void DebugEncryption(string _gamePublicKey, bool _use4096BitOAEP)
    {
        string clientPublicKey = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC8K3aXa7Qmhe4H9zaGqNaDazz9LId9ZrDNAwciTPJm/WZqJho2a2sceaNBW+Rl1TLdH7HFqhSn8S3osDHo1i+31dzEVZkFVYV58f11u5XdY4xPVJA1omUtayejG07pCkVnrNx8hvSdfF5m8XlTksjLY8CZOLKLpFgP1mrfbwZ0yQIDAQAB";
        UnityEngine.Debug.Log ("gamePublicKey: " + _gamePublicKey + "\nclientPublicKey: " + clientPublicKey);

        // The Public string of this new pair is the payload sent under the game's key, so replies
        // encrypted to it can be opened only with _gameToClient.Private.
        KeyPair _gameToClient = KeyPair.Generate(_use4096BitOAEP);

        string ecryptedPayloadRequest = Crypto.Encrypt(_gamePublicKey, _gameToClient.Public, _use4096BitOAEP);
        UnityEngine.Debug.Log ("encryptedPayloadRequest: " + ecryptedPayloadRequest);

        string encryptedPlayerTokenExample = "OWoYD5OckEAuh5J4YdlLKV75qgxJMEWnwwGI9e9PxycdfYQhiOZSWsoBjbclsbhQ8lVs0PLTUruXu8+5i+LYndPE6IWdTo1bJWK3MuMclgCTKxmLa1UxUkz/zyViu5nSIcb2XlQXiMOfml6fMYsw8A+P1iaqXDRdQid6GESiZGA=";
        // Decryption succeeds only if the sender used the matching public key and the same padding
        // flag.
        string playerTokenExample = Crypto.Decrypt (_gameToClient.Private, encryptedPlayerTokenExample, _use4096BitOAEP);
        UnityEngine.Debug.Log ("playerTokenExample: " + playerTokenExample);

        // The decrypted token goes back under the game's key, so the round trip is game key, then
        // client key, then game key again.
        string encryptedAuthTokenExample = Crypto.Encrypt(_gamePublicKey, playerTokenExample, _use4096BitOAEP);
        UnityEngine.Debug.Log ("encryptedAuthTokenExample: " + encryptedAuthTokenExample);
    }

    public class KeyPair
    {
        public readonly string Public;

        public readonly string Private;

        public KeyPair(string publicKey = null, string privateKey = null)
        {
            Public = publicKey;
            Private = privateKey;
        }

        /// <summary>
        /// Each call builds a fresh 2048-bit pair from a new SecureRandom, and its Base64 DER
        /// strings are exactly what PublicKeyFactory and PrivateKeyFactory parse inside Crypto.
        /// </summary>
        public static KeyPair Generate(bool _using4096BitOAEP)
        {
            short encryptionLength = 2048;
            var kpgen = new RsaKeyPairGenerator();
            kpgen.Init (new KeyGenerationParameters (new SecureRandom (), encryptionLength));
            var keyPair = kpgen.GenerateKeyPair();
            var privateKeyInfo = PrivateKeyInfoFactory.CreatePrivateKeyInfo(keyPair.Private);
            var privateDer = privateKeyInfo.ToAsn1Object().GetDerEncoded();
            var privateString = Convert.ToBase64String(privateDer);

            var publicKeyInfo = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(keyPair.Public);
            var publicDer = publicKeyInfo.ToAsn1Object().GetDerEncoded();
            var publicString = Convert.ToBase64String(publicDer);

            return new KeyPair(publicString, privateString);
        }
    }

    public class Crypto
    {
        /// <summary>
        /// Ciphertext is as long as the modulus, so a 2048-bit key gives 256 bytes, which is 344
        /// Base64 characters. Plaintext limits for that key are 256 − 2·32 − 2 = 190 UTF-8 bytes
        /// with OAEP-SHA256 and 256 − 11 = 245 bytes with PKCS#1 v1.5. Longer input throws and is
        /// not split into chunks.
        /// </summary>
        public static string Encrypt(string _publicKey, string _payload, bool _use4096BitOAEP)
        {
            if (_use4096BitOAEP) {
                // Data to encrypt
                var data = Encoding.UTF8.GetBytes(_payload);

                // The cast throws InvalidCastException if the Base64 holds a key that is not RSA.
                RsaKeyParameters rsaPublicKeyParameters = (RsaKeyParameters)Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(Convert.FromBase64String(_publicKey));
                // With a single digest given, OaepEncoding uses SHA-256 for both the label hash
                // and MGF1.
                OaepEncoding oaepCipher = new OaepEncoding (new RsaEngine (), new Sha256Digest ());
                oaepCipher.Init (true, rsaPublicKeyParameters);

                byte[] encryptedData = oaepCipher.ProcessBlock (data, 0, data.Length);
                return Convert.ToBase64String (encryptedData);
            } else {
                RsaKeyParameters rsaPublicKeyParameters = (RsaKeyParameters)Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(Convert.FromBase64String(_publicKey));
                // The using declaration disposes the provider when this else block ends.
                RSAParameters rsaParameters = Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters (rsaPublicKeyParameters);
                using RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider ();
                rsaCryptoServiceProvider.ImportParameters (rsaParameters);

                // Data to encrypt
                var data = Encoding.UTF8.GetBytes(_payload);
                // Passing false selects PKCS#1 v1.5 padding instead of OAEP.
                byte[] encryptedData = rsaCryptoServiceProvider.Encrypt (data, false);
                return Convert.ToBase64String (encryptedData);
            }
        }

        public static string Decrypt(string _privateKey, string _encryptedPayload, bool _use4096BitOAEP)
        {
            if (_use4096BitOAEP) {
                byte[] data = Convert.FromBase64String(_encryptedPayload);

                // The cast needs the key in CRT form, which PKCS#8 keys from Generate include.
                RsaPrivateCrtKeyParameters rsaPrivateKeyParameters = (RsaPrivateCrtKeyParameters)Org.BouncyCastle.Security.PrivateKeyFactory.CreateKey(Convert.FromBase64String(_privateKey));
                OaepEncoding oaepCipher = new OaepEncoding (new RsaEngine (), new Sha256Digest ());
                oaepCipher.Init (false, rsaPrivateKeyParameters);

                // A wrong key, or ciphertext made in the other padding mode, fails the OAEP check
                // and throws InvalidCipherTextException.
                byte[] decryptedData = oaepCipher.ProcessBlock (data, 0, data.Length);
                return Encoding.UTF8.GetString (decryptedData);
            } else {
                RsaPrivateCrtKeyParameters rsaPrivateCrtKeyParameters = (RsaPrivateCrtKeyParameters)Org.BouncyCastle.Security.PrivateKeyFactory.CreateKey(Convert.FromBase64String(_privateKey));
                RSAParameters rsaParameters = Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters (rsaPrivateCrtKeyParameters);
                using RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider ();
                rsaCryptoServiceProvider.ImportParameters (rsaParameters);

                // A key or padding mismatch here surfaces as a CryptographicException.
                byte[] decryptedData = rsaCryptoServiceProvider.Decrypt (Convert.FromBase64String(_encryptedPayload), false);
                return Encoding.UTF8.GetString (decryptedData);
            }
        }
    }
}
