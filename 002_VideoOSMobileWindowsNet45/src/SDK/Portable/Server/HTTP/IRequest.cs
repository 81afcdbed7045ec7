/*
 * HTTP request whose response arrives through a callback.
 */
using System;

namespace VideoOS.Mobile.SDK.Portable.Server.HTTP
{
	public interface IRequest
	{
		string Method { get; set; }

		void GetResponse(Action<IResponse> asyncCallback);
	}
}
