/*
 * Command-line entry point that takes exactly one argument, encrypts it with
 * OKCryptoUtils.GetPasswordForConfig and prints the result. It exits with status 1 on wrong usage
 * or on any encryption failure.
 */
using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.db.util;

using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.db.util
{
	/// <summary>Command Line utility used for encrypting passwords.</summary>
	[ComVisible(false)]
	public class CryptoUtil
	{
	    [STAThread]
public static void Main(System.String[] args)
		{
			if (args.Length != 1)
			{
				XPSystem.Out.WriteLine("Usage: CryptoUtil plaintext");
				XPSystem.Exit(1);
			}
			string sPlaintext = args[0];
			string sCipher = "";
			try
			{
				sCipher = OKCryptoUtils.GetPasswordForConfig(sPlaintext);
			}
			catch (System.Exception ex)
			{
				XPException me = new XPException(ex);
				me.PrintStackTrace();
				XPSystem.Exit(1);
			}
			
			XPSystem.Out.WriteLine("The encrypted text for the plaintext '" + sPlaintext + "' is: " + sCipher);
		}
	}
}
