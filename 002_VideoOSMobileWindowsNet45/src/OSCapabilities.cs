/*
 * Checks once, in the static constructor, whether a ClientWebSocket can be created. A
 * PlatformNotSupportedException leaves the flag false and is logged; other exceptions are not
 * caught.
 */
using System;
using System.Net.WebSockets;

namespace VideoOS.Mobile.Windows.Net45
{

	public static class OSCapabilities
	{
		private static readonly bool _isWSSupported;

		static OSCapabilities()
		{
			try
			{
				new ClientWebSocket();
				_isWSSupported = true;
			}
			catch (PlatformNotSupportedException)
			{
				Log.Log.Info(nameof(OSCapabilities), "WebSockets are NOT supported");
			}
		}

		public static bool IsWebSocketsSupported => _isWSSupported;
	}

}
