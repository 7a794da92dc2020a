using System.Collections.Generic;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace Dallenor.Bluetooth
{
	/// <summary>
	/// Key exchange and encryption of the BLE link. Both sides make an EC P-256 key pair and swap
	/// their public keys as 64 bytes X||Y (big-endian, 32 bytes each). The shared key is the raw
	/// ECDH secret (the X coordinate, 32 bytes), used as an AES-256 key. Every payload is
	/// encrypted on its own with AES-CTR, the counter block starting at zero, so the encrypted
	/// value has the same length as the plain one.
	/// </summary>
	public class BLEAuthentication
	{
		public AsymmetricCipherKeyPair GenerateKeyPair()
		{
			var generator = new ECKeyPairGenerator();
			generator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
			return generator.GenerateKeyPair();
		}

		/// <summary>
		/// The public key as X||Y, without the 0x04 prefix of the uncompressed encoding.
		/// </summary>
		public byte[] GeneratePublicKeyDataPackage(ECPublicKeyParameters publicKey)
		{
			var encoded = publicKey.Q.Normalize().GetEncoded(false);
			return Arrays.CopyOfRange(encoded, 1, encoded.Length);
		}

		/// <summary>
		/// Splits data into frames of at most frameSize bytes, in order.
		/// </summary>
		public List<byte[]> GenerateFrames(byte[] data, int frameSize)
		{
			var frames = new List<byte[]>();
			for (int i = 0; i < data.Length; i += frameSize)
			{
				frames.Add(Arrays.CopyOfRange(data, i, System.Math.Min(i + frameSize, data.Length)));
			}
			return frames;
		}

		/// <summary>
		/// ECDH of our private key with the peer's 64-byte X||Y public key.
		/// </summary>
		public byte[] GenerateSharedKey(AsymmetricCipherKeyPair keyPair, byte[] remotePublicKey)
		{
			var privateKey = (ECPrivateKeyParameters)keyPair.Private;
			var point = privateKey.Parameters.Curve.DecodePoint(Arrays.Prepend(remotePublicKey, 0x04));
			var agreement = new ECDHBasicAgreement();
			agreement.Init(privateKey);
			var secret = agreement.CalculateAgreement(new ECPublicKeyParameters(point, privateKey.Parameters));
			return BigIntegers.AsUnsignedByteArray(32, secret);
		}

		public byte[] Encrypt(byte[] key, byte[] data)
		{
			return aesCtr(key, data);
		}

		/// <summary>
		/// CTR is symmetric: decrypting runs the same keystream over the data.
		/// </summary>
		public byte[] Decrypt(byte[] key, byte[] data)
		{
			return aesCtr(key, data);
		}

		private byte[] aesCtr(byte[] key, byte[] data)
		{
			var cipher = CipherUtilities.GetCipher("AES/CTR/NoPadding");
			cipher.Init(true, new ParametersWithIV(new KeyParameter(key), new byte[16]));
			return cipher.DoFinal(data);
		}
	}
}
