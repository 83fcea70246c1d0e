/*
 * Parses NMEA-style sentences one character at a time and raises NewNMEASentence for each
 * completed sentence whose checksum passes. A '$' resets the state, and each ',' ends a field: the
 * first field goes to NMEASentence.Create as the type, and later fields go to StoreField by index.
 * A '*' ends the data and starts collecting checksum text, and '\r' checks that text, finishes the
 * sentence and fires the event. A handler can ask, through the return value, for the port to be
 * closed.
 */
using System.Text;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    public class NMEAParser
    {
        public delegate void NewNMEASentenceEventHandler(object sender, NewNMEASentenceEventArgs e);

        //Inner structures
        StringBuilder fielddata;
        /// <summary>
        /// Index of the field being gathered: 0 is the sentence type, data fields follow from 1,
        /// and the checksum comes after '*'.
        /// </summary>
        int fieldcounter;
        /// <summary>
        /// Null before a sentence's first ',' and whenever Create yields none, in which case every
        /// field is dropped until the next '$'.
        /// </summary>
        NMEASentence sentence;
        /// <summary>
        /// True between '[' and ']', where every character, including ',', '*' and '$', is kept as
        /// field text.
        /// </summary>
        bool inEncapse;

        //Constructor
        public NMEAParser()
        {
            this.sentence = null;
            this.fielddata = new StringBuilder();
        }
        
        //Method receiving the char sent over serial port
        public bool Parse(char c)
        {
            // Trace for "$ABC,12,x*7F\r": '$' resets; the first ',' calls Create("ABC"); if that
            // returns a sentence, the next ',' stores field 1 as "12", '*' stores field 2 as "x",
            // and '\r' passes "7F" to CheckSumCheck.
            bool closePort = false;

            if (inEncapse)
            {
                if (c == ']')
                {
                    inEncapse = false;
                }
                else
                {
                    fielddata.Append(c);
                }
            }
            else
            {
                switch (c)
                {
                    /* No action on '+', place it as a normal character into the string */
                    case '+':
                    default:
                        fielddata.Append(c);
                        break;
                    case '[':
                        inEncapse = true;
                        break;
                    case ',': // Starting new field
                        if (fieldcounter == 0)
                        {
                            /* The first field tells us the sentence type */
                            sentence = NMEASentence.Create(fielddata.ToString());
                        }
                        else if (sentence != null)
                        {
                            /* Save the field to the sentence with properiate data type */
                            sentence.StoreField(fieldcounter, fielddata.ToString());
                        }
                        fielddata = new StringBuilder();
                        fieldcounter += 1;
                        break;
                    case '*': // End of data / Starting checksum
                        if (sentence != null)
                        {
                            sentence.StoreField(fieldcounter, fielddata.ToString());
                        }
                        fielddata = new StringBuilder();
                        fieldcounter += 1;
                        break;
                    case '$': // Start of sentence
                        fieldcounter = 0;
                        sentence = null;
                        fielddata = new StringBuilder();
                        break;
                    case '\r': // End of sentence
                        if (sentence != null)
                        {
                            if (sentence.CheckSumCheck(fielddata.ToString()))
                            {
                                sentence.Finish();
                                if (NewNMEASentence != null)
                                {
                                    NewNMEASentenceEventArgs e = new NewNMEASentenceEventArgs(sentence);
                                    NewNMEASentence(this, e);

                                    // Only a handler's ClosePort can make Parse return true; with
                                    // no subscribers it returns false.
                                    closePort = e.ClosePort;
                                }
                            }
                        }
                        break;
                }
            }

            return closePort;
        }

        //Event management
        public event NewNMEASentenceEventHandler NewNMEASentence;
    }
}
