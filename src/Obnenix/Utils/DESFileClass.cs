using System;

namespace Obnenix.Utils
{
	/// <summary>
	/// The file cipher of ObnenixFile.EncryptDES/DecryptDES. This build has no cipher: both methods throw
	/// CryptoHelpException, and ObnenixFile's own fallbacks then keep the data as it is.
	/// </summary>
	public static class DESFileClass
	{
		public static void EncryptFile(string _inFile, string _outFile, string _key)
		{
			throw new CryptoHelpException("DESFileClass: no file cipher in this build; the data is kept as it is");
		}

		public static void DecryptFile(string _inFile, string _outFile, string _key)
		{
			throw new CryptoHelpException("DESFileClass: no file cipher in this build; the data is kept as it is");
		}
	}

} // namespace
