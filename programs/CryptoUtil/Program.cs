// Start of the CryptoUtil program: CryptoUtil <plaintext> prints the encrypted form of the password.
public static class Program
{
	public static void Main(string[] args)
	{
		com.dalrilia.openkernel.db.util.CryptoUtil.Main(args);
	}
}
