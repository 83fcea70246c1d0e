/*
 * Lists the selectable vario units, m/s as 0 and ft/min as 1. ToString shows the name, and
 * WriteToConfigFile writes the number as a "variounit=" line, so ft/min gives "variounit=1".
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class VarioUnit
    {
        String name;
        int unit;

        public static VarioUnit[] GetHwList()
        {
            List<VarioUnit> l = new List<VarioUnit>();
            l.Add(new VarioUnit("m/s", 0));
            l.Add(new VarioUnit("ft/min", 1));

            return l.ToArray();
        }

        public VarioUnit(String name, int unit)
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
            writer.WriteLine("variounit={0}", Value.ToString());
        }

        public int Value
        {
            get { return unit; }
        }
    }
}
