/*
 * Holds one track's text as read from a logger, together with its index and logger id. The
 * constructor reads the pilot id from the HFPID header. The text can then have its signature
 * checked, or be written to a file whose .igc name is built from the logger id, the pilot id and
 * the index.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Zenvator.BalloonLogger.SignatureLib;


namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class DownloadedTrack
    {
        private string data;
        private int number;
        private int pilotId;
        private string loggerId;

        public DownloadedTrack(int number, string loggerId, string data)
        {
            this.number = number;
            this.loggerId = loggerId;
            this.data = data;
            this.pilotId = GetPilotId();
        }

        private int GetPilotId()
        {
            // The pilot id is the text after "HFPID" up to the next carriage return; text that is
            // not an integer leaves id at 0, which FormatPilotId shows as "XXX".
            int p = data.IndexOf("HFPID") + 5;
            int pf = data.IndexOf("\r", p);
            int id = 0;

            string num = data.Substring(p, pf - p);
            Int32.TryParse(num, out id);

            return id;
        }

        public bool Verify()
        {
            Verifier signatureVerifier = new Verifier();
            try
            {
                // The text goes back to single-byte ISO-8859-1 bytes for the verifier, and any
                // exception, whether from encoding or from verifying, counts as a failed check.
                Encoding iso = Encoding.GetEncoding("iso-8859-1");
                return signatureVerifier.Verify(new MemoryStream(iso.GetBytes(this.data)));
            }
            catch (Exception)
            {
                return false;
            }
        }


        public void Save(string location)
        {
            TextWriter tw = new StreamWriter(Path.Combine(location, GetFileName()));
            tw.Write(data);

            tw.Close();
        }

        public string GetFileName()
        {
            return "Logger[" + loggerId + "]Pilot[" + FormatPilotId() + "]DownloadedTrack[" + FormatNumber(number) + "].igc";
        }

        private string FormatPilotId()
        {
            if (pilotId == 0)
            {
                return "XXX";
            }

            // Pads to at least three digits and keeps the last three, so 7 gives "007" and 1234
            // gives "234".
            string pstring = "000" + pilotId.ToString();

            return pstring.Substring(pstring.Length - 3);
        }


        public static string FormatNumber(int number)
        {
            // Letters count like spreadsheet columns from index 0: 0 gives "A" and 25 gives "Z";
            // 26 gives value 27, modulo 0 ("A"), then value 1, modulo 0 again, so "AA".
            int value = number + 1;
            string r = String.Empty;

            while (value > 0)
            {
                int modulo = (value - 1) % 26;
                r = Convert.ToChar('A' + modulo).ToString() + r;
                value = (value - modulo) / 26;
            }

            return r;
        }

    }
}
