using System;
using System.Collections.Generic;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
	public class InstrumentError : IEquatable<InstrumentError>, ICloneable
	{
		private Dictionary<string, decimal> iErr;
		private string filename;


		public InstrumentError()
		{
			this.filename = "";
			this.iErr = new Dictionary<string, decimal>();
		}


		public InstrumentError(string filename)
			: this()
		{
			Load(filename);
		}



		#region load save

		/// <summary>
		/// Replaces all entries. Any malformed line, or a duplicate logger id (Dictionary.Add
		/// throws), aborts with a generic format error, leaving the entries read so far.
		/// </summary>
		public void Load(string filename)
		{
			iErr.Clear();
			this.filename = filename;

			using (StreamReader sr = new StreamReader(filename))
			{
				while (!sr.EndOfStream)
				{
					try
					{
						string line = sr.ReadLine();

						// skip empty lines
						if (line.Length == 0) { continue; }

						// skip comments
						if (line.Substring(0, 1) == "#") { continue; }

						// parse line
						int pos = line.IndexOf('='); // find position of seperator
						// A line without '=' or starting with '=' is skipped silently.
						if (pos > 0)
						{ // read logger id
							string loggerid = line.Substring(0, pos);

							// read error code
							string code = line.Substring(pos + 1, line.Length - pos - 1);

							// store: dividend by 10 for factor between temperature error and
							// instrument error (which is ten times the temperature error)
							this.iErr.Add(loggerid, decimal.Parse(code) / 10);
						}
					}
					catch (Exception)
					{
						throw new Exception("Error parsing instrument error file. Invalid format!");
					}
				}
			}
		}

		#endregion


		#region properties

		/// <summary>
		/// Returns true, if error list is not empty
		/// </summary>
		public bool IsLoaded
		{
			get { return this.iErr.Count > 0; }
		}


		/// <summary>
		/// Returns short filename without path
		/// </summary>
		public string ShortFilename
		{
			get { return Path.GetFileName(filename); }
		}


		/// <summary>
		/// Filename with full path
		/// </summary>
		public string Filename
		{
			get { return this.filename; }
		}

		#endregion


		public void Clear()
		{
			this.filename = "";
			this.iErr.Clear();
		}


		/// <summary>
		/// Returns the error (in meter) of logger with "loggerId".
		/// Returns 0 if logger not in list.
		/// </summary>
		public decimal GetInstrumentError(string loggerId)
		{
			if (loggerId != null && iErr.ContainsKey(loggerId))
			{
				return this.iErr[loggerId];
			}
			else
			{
				return 0;
			}
		}


		#region equality

		public bool Equals(InstrumentError other)
		{
			if (this.iErr.Count != other.iErr.Count) { return false; }

			// Two instances with the same entries but different file names are not equal.
			if (this.filename != other.filename) { return false; }

			foreach (String key1 in iErr.Keys)
			{
				if (other.iErr.ContainsKey(key1) == false)
				{
					return false;
				}
				else if (other.iErr[key1] != this.iErr[key1])
				{
					return false;
				}
			}
			return true;
		}

		#endregion


		#region clone

		public object Clone()
		{
			InstrumentError newObj = new InstrumentError();

			newObj.filename = this.filename;

			foreach (String key1 in iErr.Keys)
			{
				newObj.iErr.Add(key1, this.iErr[key1]);
			}
			return newObj;
		}

		#endregion
	}
}
