using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.db.util;
using com.dalrilia.openkernel.exceptions;

using com.dalrilia.openfoundation.security;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.db.util
{
	/// <summary>OpenKernel Crypto Utilities for Password Encryption</summary>
	[ComVisible(false)]
	public class OKCryptoUtils
	{
		private const int DICT_ATTACK_DELAY_MS = 2000; // 2 Seconds
		
		private static readonly byte[] AES_128_KEY = 
			{
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
				0x00
			};
		
	    [STAThread]
public static string GetPasswordForConfig(System.String sPlaintextPassword)
		{
			try
			{
				// Our guess is that no-one is hard at work right now on decrypting
				// this password, so we will simply slow down this utility here
				// to delay a dictionary attack.
				XPThread.Sleep(DICT_ATTACK_DELAY_MS);
				XPAESCrypto crypto = new XPAESCrypto(XPCryptoType.AES_128);
				return crypto.Encrypt(sPlaintextPassword, AES_128_KEY);
			}
			catch (System.Exception e)
			{
				throw new OKConfigException("Password encryption exception: " + e.Message);
			}
		}

		/// <summary>The plaintext of a password encrypted by GetPasswordForConfig.</summary>
		public static string GetPasswordFromConfig(System.String sEncryptedPassword)
		{
			try
			{
				XPAESCrypto crypto = new XPAESCrypto(XPCryptoType.AES_128);
				return crypto.Decrypt(sEncryptedPassword, AES_128_KEY);
			}
			catch (System.Exception e)
			{
				throw new OKConfigException("Password decryption exception: " + e.Message);
			}
		}
	}
}
