/*
 * Creates an HTTP listener for the given URL prefixes.
 */
using System.Collections.Generic;

namespace VideoOS.Mobile.TCP
{
	public interface IHttpListenerFactory
	{
		IHttpListener CreateListener(IEnumerable<string> prefixes);
	}
}
