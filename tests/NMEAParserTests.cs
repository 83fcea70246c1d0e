/*
 * Feeds text to NMEAParser one character at a time. The constructor's handler collects every
 * sentence raised through NewNMEASentence. Feed reports whether any character's Parse call
 * returned true, which is how a handler's ClosePort request surfaces. The tests cover field
 * parsing for each PNLL type, a dump shorter than its declared length, and that return value.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zenvator.BalloonLogger.LoggerFileLib.NMEA;

namespace Zenvator.BalloonLogger.Tests
{
    public class NMEAParserTests
    {
        readonly NMEAParser parser = new NMEAParser();
        readonly List<NMEASentence> sentences = new List<NMEASentence>();

        public NMEAParserTests()
        {
            parser.NewNMEASentence += (sender, e) => sentences.Add(e.Sentence);
        }

        bool Feed(string text)
        {
            bool closePort = false;
            foreach (char c in text)
            {
                // The |= keeps a true result from an earlier sentence after later characters
                // return false.
                closePort |= parser.Parse(c);
            }
            return closePort;
        }

        [Fact]
        public void Parse_RaisesKnownSentencesWithTheirFields()
        {
            Feed("$PNLL100,SN123,42,5*00\r\n" +
                 "$PNLL103,3,120000,150798,3600,1000,0100,1*00\r\n" +
                 "$PNLL104,[a,b*c$]*00\r\n" +
                 "$PNLL150,SET,1*00\r\n" +
                 "$PNLL190,2,3,0A1FFF*00\r\n" +
                 "$PNLL191,2,0A1F*00\r\n" +
                 "$GPGGA,1,2*00\r\n");

            // There are seven lines but six sentences, because GPGGA is not raised.
            Assert.Equal(6, sentences.Count);
            NMEASentencePNLL100 log = Assert.IsType<NMEASentencePNLL100>(sentences[0]);
            Assert.Equal("SN123", log.serialNumber);
            Assert.Equal(42, log.pilotNumber);
            Assert.Equal(5, log.loggingInterval);

            NMEASentencePNLL103 flight = Assert.IsType<NMEASentencePNLL103>(sentences[1]);
            Assert.Equal(3, flight.flighNumber);
            Assert.Equal(new DateTime(1998, 7, 15, 12, 0, 0), flight.UTCStartTime);
            // The start is 12:00:00 on 15/07/98, and adding 3600 s gives an end of 13:00:00.
            Assert.Equal(new DateTime(1998, 7, 15, 13, 0, 0), flight.UTCEndTime);
            Assert.Equal(1000, flight.points);
            Assert.Equal("0100", flight.address);
            Assert.True(flight.isLastMessage);

            // Inside the brackets, commas, '*' and '$' are kept as data rather than acting as
            // delimiters.
            Assert.Equal("a,b*c$", Assert.IsType<NMEASentencePNLL104>(sentences[2]).data);

            NMEASentencePNLL150 ack = Assert.IsType<NMEASentencePNLL150>(sentences[3]);
            Assert.Equal("SET", ack.command);
            Assert.True(ack.ok);

            NMEASentencePNLL190 sector = Assert.IsType<NMEASentencePNLL190>(sentences[4]);
            Assert.Equal(2, sector.sector);
            // The declared length of 3 matches the three bytes of hex 0A1FFF.
            Assert.Equal(new byte[] { 0x0A, 0x1F, 0xFF }, sector.dump);

            Assert.Equal(new byte[] { 0x0A, 0x1F }, Assert.IsType<NMEASentencePNLL191>(sentences[5]).dump);
        }

        [Fact]
        public void Parse_DumpShorterThanDeclaredLengthThrows()
        {
            // The length of 3 is declared, but only two bytes follow.
            Assert.Throws<FormatException>(() => Feed("$PNLL191,3,0A1F*00\r\n"));
        }

        [Fact]
        public void Parse_ReturnsHandlersClosePort()
        {
            // This handler runs along with the constructor's handler and asks to close the port
            // only when the acknowledgement's ok field is set.
            parser.NewNMEASentence += (sender, e) => e.ClosePort = ((NMEASentencePNLL150)e.Sentence).ok;

            // Each Feed call starts its own flag at false, so the two results do not mix.
            Assert.False(Feed("$PNLL150,SET,0*00\r\n"));
            Assert.True(Feed("$PNLL150,SET,1*00\r\n"));
        }
    }
}
