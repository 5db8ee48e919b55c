/*
 * An ApplicationException subclass whose only constructor passes a message to its base.
 */
using System;

namespace Obnenix.Utils
{
	public class CryptoHelpException : ApplicationException
	{
		public CryptoHelpException( string msg ) : base( msg )
		{
		}
	}

} // namespace
