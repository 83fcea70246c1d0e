/*
 * Lists the pressure units a QNH can be given in and maps the chosen unit to the number stored in
 * the config file.
 */
using System.Collections.Generic;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
	public class QNHUnit
	{
        public enum PressureUnit
        { 
            hPa = 0,
            inHg = 1,
            undefined = 2
        }

        private PressureUnit unit;
        private string name;

		/// <summary>
		/// Only hPa and inHg are offered, and undefined is never listed.
		/// </summary>
		public static QNHUnit[] GetHwList()
		{
			List<QNHUnit> l = new List<QNHUnit>();
            l.Add(new QNHUnit("hPa", PressureUnit.hPa));
            l.Add(new QNHUnit("inHg", PressureUnit.inHg));
			return l.ToArray();
		}

		public QNHUnit(string name, PressureUnit unit)
		{
			this.name = name;
			this.unit = unit;
		}

		public override string ToString()
		{
			return name;
		}

		public void WriteToConfigFile(StreamWriter writer)
		{
			// Writes qnhunit=2, for example, when the unit is inHg.
			writer.WriteLine("qnhunit={0}", Value.ToString());
		}

		/// <summary>
		/// The config number differs from the enum value: hPa gives 1, inHg gives 2, and undefined
		/// falls through to 0.
		/// </summary>
		public int Value
		{
			get
			{
                int nRetVal = 0; //0 is default and means 'metric'
                if ( this.unit == PressureUnit.inHg )
                {
                    nRetVal = 2; //2 means 'imperiale' = inHg
                }
                if (this.unit == PressureUnit.hPa)
                {
                    nRetVal = 1; //1 means metric = hPa
                }
                return nRetVal;
			}
		}
	}
}
