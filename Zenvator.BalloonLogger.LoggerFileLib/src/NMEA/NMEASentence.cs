using System;

namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
	// Abstract class for NMEA sentences

	public abstract partial class NMEASentence
	{
		/// <summary>
		/// Maps a sentence identifier to an empty sentence object; any identifier not listed yields
		/// null, so callers must check before storing fields.
		/// </summary>
		public static NMEASentence Create(String sentence)
		{
			// create a new sentence from a given raw sentence

			switch (sentence)
			{
				case "PNLL100" :
					// make a new log-begin sentence
					return (new NMEASentencePNLL100());

				case "PNLL103" :
					// make a new config-2 sentence
					return (new NMEASentencePNLL103());

				case "PNLL104" :
					// make a new config-3 sentence
					return (new NMEASentencePNLL104());

				case "PNLL150" :
					// make a new signature sentence
					return (new NMEASentencePNLL150());

				// Identifiers 190 and 191 have their own sentence types, built with no setup like
				// the others.
				case "PNLL190" :
					return (new NMEASentencePNLL190());

				case "PNLL191" :
					return (new NMEASentencePNLL191());

				default:
					// no matching sentence
					return (null);
			}
		}

		// Write a given field number to the sentence
		abstract public void StoreField(int fieldnumber, String data); // abstract method

		// check the given checksum against the internal one
		abstract public bool CheckSumCheck(string checkSum); // abstract method

		// called when the parsing has finisched
		abstract public void Finish();
	}
}
