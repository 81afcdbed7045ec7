/*
 * Lets a factory add prefixes to a listener after building it with a parameterless constructor.
 */
using System.Collections.Generic;

namespace VideoOS.Mobile.Windows.Net45.Network
{

	public interface IHttpListenerConfig
	{
		void SetPrefixes(IEnumerable<string> prefixes);
	}

}
