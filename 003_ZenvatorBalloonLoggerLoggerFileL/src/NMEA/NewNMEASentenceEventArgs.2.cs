using System;

namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    /// <summary>
    /// Event data carrying a parsed sentence; a handler sets ClosePort to stop reading.
    /// </summary>
    public class NewNMEASentenceEventArgs : EventArgs
    {
        private NMEASentence sentence;
        private bool closePort;

        public NewNMEASentenceEventArgs(NMEASentence sentence)
        {
            this.sentence = sentence;
            // The port stays open unless a handler sets this.
            this.closePort = false;
        }

        public NMEASentence Sentence
        {
            get { return sentence; }
        }

        public bool ClosePort
        {
            get { return closePort; }
            set { closePort = value; }
        }
    }
}
