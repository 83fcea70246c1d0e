/*
 * Checks a proprietary NMEA sentence that carries its own digest. The text before the 40 hex
 * digits that precede '*' gets a fixed salt string appended and is hashed with SHA-1, and the hash
 * is compared with those digits. Malformed input throws VerifierException, and a well-formed
 * sentence with a mismatching digest returns false.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Zenvator.BalloonLogger.SignatureLib
{
    /// <summary>
    /// Verifies Balloonlogger NMEA signature.
    /// </summary>
    public class NMEAVerifier
    {
        /// <summary>
        /// Verifies signature of NMEA signature.
        /// </summary>
        /// <param name="nmea">NMEA sentence containing the signature.</param>
        public bool Verify(string nmea)
        {
            // Inputs shorter than 50 characters are rejected before Substring(0, 8) can run.
            if (nmea.Length < 50)
            {
                throw new VerifierException("Parsing NMEA failed");
            }
            string nmeaid = nmea.Substring(0, 8);
            if (nmeaid != "$PNLL101" && nmeaid != "$PNLL102")
            {
                throw new VerifierException("Invalid NMEA sentence");
            }
            int starpos = nmea.IndexOf('*');
            // This also catches a missing '*', because IndexOf then returns -1.
            if (starpos < 50)
            {
                throw new VerifierException("Parsing NMEA failed");
            }
            // With '*' at index 60, the digest is indices 20 to 59 and data is indices 0 to 18, so
            // index 19 belongs to neither.
            string data = nmea.Substring(0, starpos - 41);
            string digest = nmea.Substring(starpos - 40, 40);
            byte[] sdigest = new byte[20];
            for (int i = 0; i < 20; i++)
            {
                if (!Byte.TryParse(digest.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber, null, out sdigest[i]))
                {
                    throw new VerifierException("Parsing signature failed!");
                }
            }

            data += "<NMEA_SIGNATURE_SALT>";
            SHA1 sha1 = SHA1.Create();
            byte[] dhash = sha1.ComputeHash(Encoding.ASCII.GetBytes(data));

            bool ret = true;
            // All 20 bytes are compared, and any single difference makes the result false.
            for (int j = 0; j < 20; j++)
            {
                if (dhash[j] != sdigest[j])
                {
                    ret = false;
                }
            }
            return ret;
        }
    }
}
