namespace VideoOS.Mobile.SDK.Portable.Server.HTTP
{
	public interface IResponse
	{
		/// <summary>
		/// Reads into the buffer and returns the number of bytes read, 0 at the end.
		/// </summary>
		int Read(byte[] buffer, int nOffset, int nCount);
	}
}
