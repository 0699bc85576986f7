// Stand-in for the foundation library, written from its callers: symmetric encryption, RSA and MACs
// over System.Security.Cryptography.
//
// Formats: the plain text is UTF-8; the cipher text is base64. AES_128 is AES-128-CBC, RC2_40 is RC2
// with a 40-bit key in CBC mode; both use a zero IV and PKCS#7 padding. A key given as a string is
// turned into key bytes by taking the first bytes of SHA-256 of its UTF-8 form; a key given as bytes
// is used as it is (or hashed the same way when its length does not fit the algorithm).
// MACs are HMAC-SHA1 with the UTF-8 bytes of the seed as key, in base64. RSA encrypts with PKCS#1
// v1.5 padding to base64; public keys are the .NET XML form (<RSAKeyValue>…) or a base64 CAPI blob.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openfoundation.security
{
	public enum XPCryptoType
	{
		AES_128,
		AES_192,
		AES_256,
		RC2_40,
		RC2_128
	}

	public enum XPPKICryptoType
	{
		RSA
	}

	public interface IXPCrypto
	{
		string Encrypt(string plainText, string key);
		string Encrypt(string plainText, byte[] key);
		string Decrypt(string cipherText, string key);
		string Decrypt(string cipherText, byte[] key);
		/// <summary>A new random key of the algorithm's size.</summary>
		byte[] GenerateKey();
	}

	public interface IXPPKIPublicKey
	{
		RSAParameters GetParameters();
	}

	public interface IXPPKICrypto
	{
		string Encrypt(string plainText, IXPPKIPublicKey key);
	}

	/// <summary>A symmetric cipher of one XPCryptoType (see the file header for the format).</summary>
	public class XPCrypto : IXPCrypto
	{
		private readonly XPCryptoType m_type;

		public XPCrypto(XPCryptoType type)
		{
			m_type = type;
		}

		public static IXPCrypto GetInstance(XPCryptoType type)
		{
			switch (type)
			{
				case XPCryptoType.AES_128:
				case XPCryptoType.AES_192:
				case XPCryptoType.AES_256: return new XPAESCrypto(type);
				default: return new XPCrypto(type);
			}
		}

		public static IXPPKICrypto GetPKIInstance(XPPKICryptoType type)
		{
			return new XPRSACrypto();
		}

		/// <summary>Decrypts AES_128 cipher text.</summary>
		public static string Decrypt(string cipherText, string key)
		{
			return GetInstance(XPCryptoType.AES_128).Decrypt(cipherText, key);
		}

		protected virtual int KeyBytes()
		{
			switch (m_type)
			{
				case XPCryptoType.AES_128: return 16;
				case XPCryptoType.AES_192: return 24;
				case XPCryptoType.AES_256: return 32;
				case XPCryptoType.RC2_40: return 5;
				default: return 16;
			}
		}

		protected virtual SymmetricAlgorithm CreateAlgorithm(byte[] key)
		{
			SymmetricAlgorithm alg;
			if (m_type == XPCryptoType.RC2_40 || m_type == XPCryptoType.RC2_128)
			{
				RC2 rc2 = RC2.Create();
				rc2.KeySize = key.Length * 8;
				rc2.EffectiveKeySize = key.Length * 8;
				alg = rc2;
			}
			else
			{
				alg = Aes.Create();
				alg.KeySize = key.Length * 8;
			}
			alg.Mode = CipherMode.CBC;
			alg.Padding = PaddingMode.PKCS7;
			alg.Key = key;
			alg.IV = new byte[alg.BlockSize / 8];
			return alg;
		}

		private byte[] FitKey(byte[] key)
		{
			if (key == null) throw new XPIllegalArgumentException("Key must not be null");
			if (key.Length == KeyBytes()) return key;
			return DeriveKey(key);
		}

		private byte[] DeriveKey(byte[] material)
		{
			byte[] hash;
			using (SHA256 sha = SHA256.Create()) hash = sha.ComputeHash(material);
			byte[] key = new byte[KeyBytes()];
			Array.Copy(hash, key, key.Length);
			return key;
		}

		private byte[] KeyFromString(string key)
		{
			if (key == null) throw new XPIllegalArgumentException("Key must not be null");
			return DeriveKey(Encoding.UTF8.GetBytes(key));
		}

		public virtual byte[] Encrypt(byte[] data, byte[] key)
		{
			using (SymmetricAlgorithm alg = CreateAlgorithm(FitKey(key)))
			using (ICryptoTransform t = alg.CreateEncryptor())
				return t.TransformFinalBlock(data, 0, data.Length);
		}

		public virtual byte[] Decrypt(byte[] data, byte[] key)
		{
			try
			{
				using (SymmetricAlgorithm alg = CreateAlgorithm(FitKey(key)))
				using (ICryptoTransform t = alg.CreateDecryptor())
					return t.TransformFinalBlock(data, 0, data.Length);
			}
			catch (CryptographicException e)
			{
				throw new XPException("Decryption failed: " + e.Message, e);
			}
		}

		public virtual string Encrypt(string plainText, byte[] key)
		{
			return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(plainText ?? ""), key));
		}

		public virtual string Decrypt(string cipherText, byte[] key)
		{
			byte[] data;
			try
			{
				data = Convert.FromBase64String(cipherText ?? "");
			}
			catch (FormatException e)
			{
				throw new XPException("Decryption failed: cipher text is not base64", e);
			}
			return Encoding.UTF8.GetString(Decrypt(data, key));
		}

		public virtual string Encrypt(string plainText, string key)
		{
			return Encrypt(plainText, KeyFromString(key));
		}

		string IXPCrypto.Decrypt(string cipherText, string key)
		{
			return Decrypt(cipherText, KeyFromString(key));
		}

		public virtual byte[] GenerateKey()
		{
			byte[] key = new byte[KeyBytes()];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(key);
			return key;
		}
	}

	/// <summary>AES of the key size of its type.</summary>
	public class XPAESCrypto : XPCrypto
	{
		public XPAESCrypto(XPCryptoType type) : base(type) { }
	}

	public class XPRSAPublicKey : IXPPKIPublicKey
	{
		private readonly RSAParameters m_params;

		/// <summary>A key in the .NET XML form (&lt;RSAKeyValue&gt;…) or as a base64 CAPI public key blob.</summary>
		public XPRSAPublicKey(string key)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				string k = key.Trim();
				if (k.StartsWith("<", StringComparison.Ordinal)) rsa.FromXmlString(k);
				else rsa.ImportCspBlob(Convert.FromBase64String(k));
				m_params = rsa.ExportParameters(false);
			}
		}

		public virtual RSAParameters GetParameters()
		{
			return m_params;
		}
	}

	public class XPRSACrypto : IXPPKICrypto
	{
		/// <summary>RSA with PKCS#1 v1.5 padding of the UTF-8 text; base64.</summary>
		public virtual string Encrypt(string plainText, IXPPKIPublicKey key)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				rsa.ImportParameters(key.GetParameters());
				return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(plainText ?? ""), false));
			}
		}
	}

	/// <summary>Message authentication codes: HMAC-SHA1 keyed by the seed.</summary>
	public class XPMACGenerator
	{
		private byte[] m_key;

		public virtual void InitializeMACGenerator(string seed)
		{
			m_key = Encoding.UTF8.GetBytes(seed ?? "");
		}

		public virtual byte[] GenerateMAC(byte[] data)
		{
			if (m_key == null) throw new XPIllegalStateException("MAC generator not initialized");
			using (HMACSHA1 h = new HMACSHA1(m_key)) return h.ComputeHash(data);
		}

		public virtual string GenerateMACBase64(string data)
		{
			return Convert.ToBase64String(GenerateMAC(Encoding.UTF8.GetBytes(data ?? "")));
		}
	}
}
