/*
 * Offers the selectable declaration formats and writes the digit count of the chosen one to a
 * config file, so "4/4" writes decldigits=8.
 */
using System.Collections.Generic;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
	public class DeclarationFormat
	{
		public DeclarationFormat(string name, int num)
		{
			this.name = name;
			this.num = num;
		}

		/// <summary>
		/// Builds a new array on each call, so callers can keep or change it.
		/// </summary>
		public static DeclarationFormat[] GetHwList()
		{
			List<DeclarationFormat> l = new List<DeclarationFormat>();
			l.Add(new DeclarationFormat("4/4", 8));
			l.Add(new DeclarationFormat("5/4", 9));
			return l.ToArray();
		}

		public override string ToString()
		{
			return name;
		}

		public void WriteToConfigFile(StreamWriter writer)
		{
			writer.WriteLine("decldigits={0}", num.ToString());
		}

		public int Value
		{
			get { return (num); }
		}

		private int num;
		private string name;
	}

}
