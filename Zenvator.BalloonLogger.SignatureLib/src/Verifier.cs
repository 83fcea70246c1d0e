/*
 * Verifies a signed log by splitting its lines into signature lines, which start with 'G' and hold
 * hex bytes, and content lines, which are rejoined with CRLF and hashed with SHA-1. The hash is
 * checked against the current RSA public key first, then against each older key, giving a
 * SignatureState. The bool overloads turn that state into true or false, using AcceptOldKey to
 * decide an Old result. RSABuilder supplies public-key-only RSA providers from embedded key
 * material.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Globalization;

namespace Zenvator.BalloonLogger.SignatureLib
{
    /// <summary>
    /// Verifies Ballogger Enhanced signature.
    /// </summary>
    public class Verifier
    {
        /// <summary>
        /// A signature that verifies with this key gives SignatureState.Ok.
        /// </summary>
        private RSACryptoServiceProvider rsa;
        /// <summary>
        /// These keys are tried in array order only after the current key fails, and a match gives
        /// SignatureState.Old.
        /// </summary>
        private RSACryptoServiceProvider[] oldrsa;
        /// <summary>
        /// This only affects the bool Verify overloads, because VerifyEx reports Old whatever this
        /// is set to.
        /// </summary>
        private bool acceptOldKey;

        /// <summary>
        /// Gets, sets accept old key option.
        /// </summary>
        public bool AcceptOldKey
        {
            get { return acceptOldKey; }
            set { acceptOldKey = value; }
        }

        /// <summary>
        /// Constructs Verifier.
        /// </summary>
        public Verifier()
        {
            // The keys are built once here and reused by every verification call on this instance.
            rsa = RSABuilder.Create(RSABuilder.KeyIndex.CurrentKey);
            oldrsa = new RSACryptoServiceProvider[1];
            oldrsa[0] = RSABuilder.Create(RSABuilder.KeyIndex.OldKey_v12);
        }

        /// <summary>
        /// Verifies signature of GPS log file.
        /// </summary>
        /// <param name="filename">Name of file.</param>
        /// <returns>True if path is validated and from original equipment (depends on setting AcceptOldKey), false otherwise</returns>
        public bool Verify(string filename)
        {
            // The file is opened read-only and disposed after verification, and a
            // VerifierException from parsing passes through to the caller.
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                return Verify(fs);
            }
        }


        /// <summary>
        /// Verifies signature of GPS log file.
        /// </summary>
        /// <param name="filename">Name of file.</param>
        /// <returns>Signature state.</returns>
        public SignatureState VerifyEx(string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                return VerifyEx(fs);
            }
        }

        /// <summary>
        /// Verify signature of GPS log file.
        /// </summary>
        /// <param name="stream">Stream of file containing the log.</param>
        /// <returns>True if path is validated and from original equipment (depends on property AcceptOldKey) or false otherwise</returns>
        public bool Verify(Stream stream)
        {
            // Old maps to AcceptOldKey, Ok maps to true, and Invalid or NotVerifiable maps to
            // false.
            SignatureState sigState = VerifyEx(stream);
            if (sigState == SignatureState.Old)
            {
                return acceptOldKey;
            }
            else
            {
                return (sigState == SignatureState.Ok);
            }
        }

        /// <summary>
        /// Verify signature of GPS log file.
        /// </summary>
        /// <param name="stream">Stream of file containing the log.</param>
        /// <returns>Signature state.</returns>
        public SignatureState VerifyEx(Stream stream)
        {
            List<byte> signature = new List<byte>();
            StringBuilder nodata = new StringBuilder();
            // ISO-8859-1 maps each byte to one character, so re-encoding the rebuilt text with the
            // same encoding reproduces the original bytes of the content lines.
            Encoding enc = Encoding.GetEncoding("iso-8859-1");

            // Disposing the reader also closes the stream passed in by the caller.
            using (StreamReader sr = new StreamReader(stream, enc))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    // Empty lines are skipped entirely, so they add nothing to the hashed text,
                    // not even a CRLF.
                    if (line.Length > 0)
                    {
                        if (line.Substring(0, 1) != "G")
                        {
                            // Every content line is followed by CRLF whatever the file's own line
                            // endings were, including after the last line, so the hash covers
                            // CRLF-normalised text.
                            nodata.Append(line);
                            nodata.Append("\r\n");
                        }
                        else
                        {
                            // Hex pairs are read starting after the 'G', so "G0AFF" gives 0x0A and
                            // 0xFF. An odd digit count such as "G0AF" throws at i = 3, because 3 +
                            // 2 > 4. Bytes from several G lines are joined in file order.
                            for (int i = 1; i < line.Length; i += 2)
                            {
                                byte b;
                                if (i + 2 > line.Length || !Byte.TryParse(line.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out b))
                                {
                                    throw new VerifierException("Parsing signature failed!");
                                }

                                signature.Add(b);
                            }
                        }
                    }
                }
            }

            // After import, KeySize reflects the imported modulus. The current key's modulus array
            // holds 96 bytes, so exactly 96 bytes (192 hex digits) must appear across the G lines.
            // A file with no G lines fails here with a count of 0.
            if (signature.Count != rsa.KeySize / 8)
            {
                throw new VerifierException("Signature not found or invalid size!");
            }

            byte[] msg = enc.GetBytes(nodata.ToString());
            SHA1 sha1 = SHA1.Create();
            byte[] hash = sha1.ComputeHash(msg);

            // RSACryptoServiceProvider.VerifyHash checks a PKCS#1 v1.5 signature over the SHA-1
            // hash, using the algorithm's OID.
            bool retval = rsa.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), signature.ToArray());
            if (retval)
            {
                return SignatureState.Ok;
            }

            // Each old key gets the same hash and signature, and Invalid is returned only when
            // none of them match.
            foreach (RSACryptoServiceProvider orsa in oldrsa)
            {
                if (orsa.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), signature.ToArray()))
                {
                    return SignatureState.Old;
                }
            }
            return SignatureState.Invalid;
        }

        /// <summary>
        /// Signature state.
        /// </summary>
        public enum SignatureState
        {
            Ok,
            Old,
            Invalid,
            NotVerifiable
        }
    }

    /// <summary>
    /// Builds RSA providers that hold only a public modulus and exponent, so they can verify
    /// signatures but not create them.
    /// </summary>
    internal class RSABuilder
    {
        public enum KeyIndex
        {
            CurrentKey = 0,
            OldKey_v12 = 1
        }

        public static RSACryptoServiceProvider Create(KeyIndex index)
        {
            // The 1024-bit size given here is replaced by the size of whichever modulus
            // ImportParameters loads.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024);
            RSAParameters rsaKeyInfo = new RSAParameters();

            switch (index)
            {
                case KeyIndex.OldKey_v12:
                    {
                        // The exponent bytes {1, 0, 1} are big-endian 65537, the same value the
                        // default key uses.
                        rsaKeyInfo.Exponent = new byte[] { 1, 0, 1 };
                        rsaKeyInfo.Modulus = new byte[]
                        {
                        0x99, 0xA5, 0x14, 0x39, 0xC0, 0xD6, 0x9E, 0xFE, 0xBE, 0xE7, 0x44, 0x65, 0xFA, 0xD9, 0x4C, 0x7E,
                        0xA9, 0x09, 0x29, 0x5E, 0x73, 0x6A, 0x73, 0x77, 0x7A, 0x81, 0x74, 0x3B, 0x5C, 0xB7, 0xD6, 0x2D,
                        0x4F, 0x3A, 0xC7, 0x78, 0x1B, 0xFE, 0x0F, 0x27, 0x59, 0xBB, 0xD5, 0xE0, 0xFE, 0x22, 0x84, 0xD5,
                        0xBA, 0x0A, 0xBF, 0x40, 0x3C, 0x28, 0xBE, 0x9F, 0x67, 0x34, 0x6E, 0xC8, 0x42, 0xA5, 0x82, 0x32,
                        0xE3, 0x1A, 0x06, 0x51, 0x41, 0xB0, 0x3A, 0x99, 0xB6, 0x79, 0xD2, 0xEB, 0xD4, 0xCE, 0xF2, 0x33,
                        0x69, 0x20, 0x12, 0x32, 0x30, 0x54, 0xDB, 0x2C, 0x37, 0xE8, 0xBC, 0xD4, 0x6D, 0xC2, 0xFE, 0x51
                        };
                        break;
                    }
                // The default branch covers CurrentKey and any other KeyIndex value.
                default:
                    {
                        rsaKeyInfo.Modulus = new byte[] {
                            0xAB, 0x56, 0xDF, 0xA3, 0x4E, 0xA6, 0xBF, 0x08, 0x44, 0x23, 0x0A, 0x82, 0x1E, 0xF8, 0xAE, 0x29,
                            0x62, 0xBD, 0x5D, 0x6A, 0xA0, 0x95, 0xB4, 0x7F, 0x71, 0xE6, 0xB6, 0x10, 0x23, 0x26, 0x95, 0xA1,
                            0x6D, 0xE8, 0xFC, 0x25, 0x35, 0xBF, 0x20, 0xB7, 0xD5, 0x16, 0x4F, 0xB6, 0x2D, 0x38, 0x09, 0x16,
                            0x34, 0x63, 0xCD, 0xD4, 0x05, 0x0C, 0x0B, 0x86, 0x48, 0x8C, 0x34, 0x0D, 0x40, 0x36, 0x4C, 0x71,
                            0xF0, 0x1A, 0xAF, 0x22, 0xC6, 0x09, 0x02, 0x75, 0x42, 0x54, 0x94, 0xC6, 0xF8, 0x42, 0xDA, 0x5A,
                            0xEA, 0xF0, 0xA0, 0xBF, 0xE9, 0xAE, 0x8B, 0xC4, 0x10, 0xAC, 0xD8, 0xB7, 0xB3, 0xE7, 0x81, 0x03
                        };

                        rsaKeyInfo.Exponent = new byte[] { 1, 0, 1 };
                        break;
                    }
            }

            rsa.ImportParameters(rsaKeyInfo);
            return rsa;
        }
    }
}
