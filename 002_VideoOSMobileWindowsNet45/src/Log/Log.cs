using System;
using System.IO;

namespace VideoOS.Mobile.Windows.Log
{
	/// <summary>
	/// Debug log of the mobile server: after LogInit each call appends a timestamped line to the
	/// file; before LogInit or after Close nothing is written.
	/// </summary>
	public static class Log
	{
		private static readonly object _lock = new object();
		private static StreamWriter _writer;

		/// <summary>
		/// Opens the file for appending; a header that is not null is written as its first line.
		/// </summary>
		public static void LogInit(string filePath, string header)
		{
			lock (_lock)
			{
				Close();
				_writer = new StreamWriter(filePath, true) {AutoFlush = true};
				if (header != null)
				{
					_writer.WriteLine(header);
				}
			}
		}

		public static void Info(string source, string message)
		{
			Write("INFO", source, message);
		}

		public static void Error(string source, string message)
		{
			Write("ERROR", source, message);
		}

		public static void Close()
		{
			lock (_lock)
			{
				if (_writer != null)
				{
					_writer.Dispose();
					_writer = null;
				}
			}
		}

		private static void Write(string level, string source, string message)
		{
			lock (_lock)
			{
				if (_writer != null)
				{
					_writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3}", DateTime.Now, level, source, message);
				}
			}
		}
	}
}
