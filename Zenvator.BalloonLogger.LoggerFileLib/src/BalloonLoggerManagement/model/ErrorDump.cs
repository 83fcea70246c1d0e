using System;
using System.Linq;
using System.Text;
using System.IO;

namespace BalloonLoggerManagement.model
{
	/// <summary>
	/// A error dump byte array read from logger.
	/// Every error log message is a 4 byte message, containing
	/// line and error code.
	/// </summary>
	public class ErrorDump
	{
		private byte[] dump;

		#region ctor
		/// <summary>
		/// Constructs an error dump from a byte array.
		/// </summary>
		public ErrorDump(byte[] dump)
		{
			this.dump = dump;
		}
		#endregion


		public bool isEmpty
		{
			get
			{
				// Fewer than 2 bytes, or erased memory at the start, means nothing was logged.
				return dump.Count() < 2 ||
					(dump[0] == 0xFF && dump[1] == 0xFF);
			}
		}


		public void SaveDump(string folder, string loggerId)
		{
			// Overwrites any existing dump from the same logger and day, since the file name
			// includes only the date.
			TextWriter tw = new StreamWriter(Path.Combine(folder, GetFileName(loggerId)));

			try
			{
				int iStart = 0;
				while (iStart >= 0)
				{
					byte[] sentence;
					iStart = parseDump(iStart, dump, out sentence);
					if (sentence != null) tw.WriteLine(formatLine(sentence));
				}
			}
			finally
			{
				tw.Close();
			}
		}


		/// <summary>
		/// Returns name of error dump file.
		/// </summary>
		public static string GetFileName(string loggerId)
		{
			// Two-digit year-month-day from the local date, for example
			// Logger[12]ErrorLog[24-05-03].txt.
			return "Logger[" + loggerId + "]ErrorLog[" + DateTime.Today.ToString("yy-MM-dd") + "].txt";
		}


		#region private helper methods

		/// <summary>
		/// Parses error message from byte array.
		/// </summary>
		/// <param name="start">index of array to start parsing</param>
		/// <param name="dump">byte array to parse from</param>
		/// <param name="sentence">message as byte array</param>
		/// <returns>index of next message, -1 if no more message</returns>
		private int parseDump(int start, byte[] dump, out byte[] sentence)
		{
			// no more full message or empty cell?
			if (start > dump.Length - 4 ||
					(dump[start] == 0xFF && dump[start + 1] == 0xFF))
			{
				sentence = null;
				return -1;
			}

			sentence = new byte[4];
			for (int i = 0; i < 4; i++)
			{
				sentence[i] = dump[start + i];
			}

			return start + 4;
		}


		/// <summary>
		/// Formats error message from byte array.
		/// </summary>
		private string formatLine(byte[] sentence)
		{
			if (sentence == null || sentence.Count() < 4) return "";

			StringBuilder sb = new StringBuilder();

			// Prints the first two bytes, then the last two, as lowercase hex, for example "0a1f;
			// 0003".
			sb.AppendFormat("{0:x2}", sentence[0]);
			sb.AppendFormat("{0:x2}", sentence[1]);
			sb.Append("; ");
			sb.AppendFormat("{0:x2}", sentence[2]);
			sb.AppendFormat("{0:x2}", sentence[3]);

			return sb.ToString();
		}

		#endregion
	}
}
