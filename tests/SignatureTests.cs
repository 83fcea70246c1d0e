/*
 * Checks IGC signature verification on a log turned into ISO-8859-1 bytes. A G record of 192 'A's
 * is reported Invalid, and a log without a G record throws. For NMEA, a sentence passes when its
 * appended SHA-1 hex digest covers the data plus a fixed salt string. Any change to the data then
 * fails.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using Zenvator.BalloonLogger.SignatureLib;

namespace Zenvator.BalloonLogger.Tests
{
    public class SignatureTests
    {
        const string Log = "AXXX123\r\nHFPID042\r\nB1200004712345N00830000EA0050000510\r\n";

        static Stream ToStream(string text)
        {
            return new MemoryStream(Encoding.GetEncoding("iso-8859-1").GetBytes(text));
        }

        [Fact]
        public void VerifyEx_GRecordOfKeySizeNotMadeWithKey_IsInvalid()
        {
            string log = Log + "G" + new string('A', 192) + "\r\n";

            Assert.Equal(Verifier.SignatureState.Invalid, new Verifier().VerifyEx(ToStream(log)));
        }

        [Fact]
        public void VerifyEx_NoGRecord_Throws()
        {
            Assert.Throws<VerifierException>(() => new Verifier().VerifyEx(ToStream(Log)));
        }

        static string SignedSentence(string data)
        {
            byte[] hash = SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(data + "<NMEA_SIGNATURE_SALT>"));
            // BitConverter gives dash-separated uppercase pairs, and removing the dashes leaves 40
            // hex characters for SHA-1's 20 bytes.
            return data + "," + BitConverter.ToString(hash).Replace("-", "") + "*00";
        }

        [Fact]
        public void NMEAVerifier_ChecksDigestOfDataAndSalt()
        {
            string sentence = SignedSentence("$PNLL101,123,0042,1");
            NMEAVerifier verifier = new NMEAVerifier();

            Assert.True(verifier.Verify(sentence));
            // Changing a field without recomputing the digest makes verification fail.
            Assert.False(verifier.Verify(sentence.Replace("0042", "0043")));
            // A sentence with no digest field throws instead of returning false.
            Assert.Throws<VerifierException>(() => verifier.Verify("$PNLL101,123*00"));
        }
    }
}
