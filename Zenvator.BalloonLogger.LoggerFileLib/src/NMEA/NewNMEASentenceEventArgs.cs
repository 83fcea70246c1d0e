/*
 * Carries a parsed NMEA sentence to event handlers; ClosePort starts false and can be set by a
 * handler.
 */
using System;
using Zenvator.BalloonLogger.LoggerFileLib.NMEA;

namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
	public class NewNMEASentenceEventArgs : EventArgs
	{
		private NMEASentence sentence;
		private bool closePort;

		public NewNMEASentenceEventArgs(NMEASentence sentence)
		{
			this.sentence = sentence;
			this.closePort = false;
		}

		public NMEASentence Sentence
		{
			get { return this.sentence; }
		}

		public bool ClosePort
		{
			get { return this.closePort; }
			set { this.closePort = value; }
		}
	}
}
