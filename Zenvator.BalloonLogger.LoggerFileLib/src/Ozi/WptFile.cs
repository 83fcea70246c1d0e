/*
 * Reads and writes OziExplorer waypoint files. Save writes the fixed four-line header and then
 * each waypoint in list order, numbered from 1. Load checks the first two header lines and skips
 * the next two. It then parses every remaining non-blank line into a Waypoint converted to the
 * coordinate system in the given settings.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;

using Zenvator.BalloonLogger.CoordinateLibNet;

namespace Zenvator.BalloonLogger.LoggerFileLib.Ozi
{
  public class WptFile
  {
    private List<Waypoint> waypoints;


    public WptFile()
    {
      this.waypoints = new List<Waypoint>();
    }


    public void AddWaypoint(Waypoint wp)
    {
      waypoints.Add(wp);
    }

    public void Save(string filename)
    {
      // Opening with false overwrites any existing file.
      using (StreamWriter sw = new StreamWriter(filename, false))
      {
        sw.WriteLine("OziExplorer Waypoint File Version 1.1");
        sw.WriteLine("WGS 84");
        sw.WriteLine("Reserved 2");
        sw.WriteLine("GPS Symbol set - not used yet");

        int wpNo = 1;
        foreach (Waypoint wp in waypoints)
        {
          wp.AddToFile(sw, wpNo++);
        }

        sw.Close();
      }
    }


    /// <summary>
    /// Loads a OziExplorer waypoint file with all waypoints
    /// </summary>
    /// <param name="filename"></param>
    public void Load(string filename, AnalyzeSettings settings)
    {
      // Built once and reused for every waypoint in the file.
      CoordTransform transform = new CoordTransform(settings.CoordSystem);

      using (StreamReader sr = new StreamReader(filename))
      {
        string str = sr.ReadLine();

        if (!str.Contains("OziExplorer Waypoint File Version 1.1")) { throw new Exception("Unknown waypoint header: " + str); }

        str = sr.ReadLine();
        if (!str.Contains("WGS 84")) { throw new Exception("Can only accept WGS 84 map data, read: " + str); }

        // The third and fourth header lines are read and discarded.
        str = sr.ReadLine(); // skip
        str = sr.ReadLine();
     
        while (!sr.EndOfStream)
        {
          // Every remaining line but blank ones is parsed as a waypoint.
          str = sr.ReadLine();
          if (str.Trim().Length == 0) continue;
          // Loaded waypoints are appended, so loading twice into one instance keeps the earlier
          // ones.
          Waypoint wp = new Waypoint(str);
          wp.Convert(transform);
          waypoints.Add(wp);
        }
      }
    }


    public List<Waypoint> Waypoints
    {
      get { return this.waypoints; }
    }
  }
}
