/*
 * These tests read IGC fixture text through TestTracks.Read with UTM analysis settings and check
 * the parsed track: header values, B-record points, the event mark and the goal declaration. They
 * then check the ordered analysis messages and which of them go away when settings and header
 * agree. They run ground speed calculation and FlightDetector on a longer flight fixture. The last
 * test shows that FlightDetector rejects a track without a 1 s interval or without vario data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenvator.BalloonLogger.LoggerFileLib;
using Zenvator.BalloonLogger.LoggerFileLib.IGC;
using Zenvator.BalloonLogger.SignatureLib;

namespace Zenvator.BalloonLogger.Tests
{
    public class TrackTests
    {
        [Fact]
        public void IgcTrack_ReadsHeaderPointsMarkAndDeclaration()
        {
            IgcTrack track = TestTracks.Read(TestTracks.Short, TestTracks.UtmSettings());

            Assert.Equal("123", track.LoggerID);
            Assert.Equal(42, track.PilotID);
            Assert.Equal(1020, track.PilotQNH);
            Assert.Equal(5, track.LoggingInterval);
            Assert.Equal(2.5m, track.InstrumentError);
            // The fixture's signature does not verify, and this state later becomes the only error
            // message.
            Assert.Equal(Verifier.SignatureState.Invalid, track.SignatureState);
            Assert.Equal(4, track.Points.Count);

            Position south = track.Points[1];
            Assert.Equal(new DateTime(1998, 7, 15, 12, 0, 5), south.UTCTime);
            // The third argument of Assert.Equal compares the doubles rounded to 6 decimal places,
            // so -33.833333 matches 33°50' south.
            Assert.Equal(-33.833333, south.Latitude, 6);
            Assert.Equal(-70.25, south.Longitude, 6);
            // Pressure altitude comes before the GNSS altitude in a B record.
            Assert.Equal(580, south.AltitudeGPSMeter);
            Assert.Equal(600, south.AltitudeQNEMeter);
            Assert.Equal(-0.5, ((PositionVario)south).VarioMeterSecond);
            // With UTM settings, Coord1 holds the zone followed by the easting.
            Assert.Equal("19H 384337", south.Coord1);
            // The invalid third point still counts among the four points.
            Assert.False(track.Points[2].Valid);

            EventMark mark = Assert.Single(track.Marks);
            Assert.Equal(1, mark.MarkerNo);
            Assert.Equal(1, mark.PID);
            Assert.Equal(47.20575, mark.Position.Latitude, 6);
            Assert.Equal(8.5, mark.Position.Longitude, 6);

            EventDeclaration declaration = Assert.Single(track.Declarations);
            Assert.Equal(2, declaration.GoalNo);
            Assert.Equal("1234/5678", declaration.DeclaredGoal);
            Assert.Equal("1500", declaration.DeclaredAltitude);
            // Assert.Same requires the declaration to reference the same Position instance as
            // Points[1].
            Assert.Same(south, declaration.DeclPosition);
            // LocalTime is 13:00:05 against the point's 12:00:05 UTC, so a +1 h offset applies
            // here.
            Assert.Equal(new DateTime(1998, 7, 15, 13, 0, 5), declaration.LocalTime);
        }

        [Fact]
        public void GetMessages_ChecksSignatureQnhIntervalAndInstrumentErrorWorstLast()
        {
            AnalyzeMessageList messages = TestTracks.Read(TestTracks.Short, TestTracks.UtmSettings()).GetMessages();

            // Warnings come first and the error comes last, so the worst message type ends the
            // list.
            Assert.Equal(new[] { AnalyzeMessageType.Warning, AnalyzeMessageType.Warning, AnalyzeMessageType.Warning, AnalyzeMessageType.Error },
                messages.Select(m => m.MessageType).ToArray());
            // The device value 2.5m comes from the header, and the local value is 0.0m because the
            // settings hold no entry for logger 123.
            Assert.StartsWith("Instrument error on device doesn't match! device=2.5m local=0.0m", messages[0].MessageText);
            Assert.StartsWith("Interval is not 1sec", messages[1].MessageText);
            Assert.Equal("QNH does not match. Pilot QNH: 1020", messages[2].MessageText);
            Assert.Equal("Signature invalid - File modified!", messages[3].MessageText);
            Assert.Equal(AnalyzeMessageType.Error, messages.GetWorstMessageType());

            // QNH, interval and the local instrument error all matching leave the signature alone.
            AnalyzeSettings matching = TestTracks.UtmSettings();
            matching.QNH = 1020;
            // An entry for logger 123 with value 25 is what makes the local value agree with the
            // device's 2.5m.
            matching.InstrError = new InstrumentError(TestTracks.WriteTemp("123=25\r\n", ".txt"));
            // HFINT1 changes the header interval to 1 s, which removes the interval warning.
            string oneSecond = TestTracks.Short.Replace("HFINT5", "HFINT1");
            Assert.Equal(new[] { "Signature invalid - File modified!" },
                TestTracks.Read(oneSecond, matching).GetMessages().Select(m => m.MessageText));
        }

        [Fact]
        public void GroundSpeedAndFlightDetector_FindTakeoffAndLanding()
        {
            IgcTrack track = TestTracks.Read(TestTracks.Flight(), TestTracks.UtmSettings());

            track.CalculateGroundSpeed();
            List<FlightDetector.FlightEvent> events = new FlightDetector().Run(track);

            Assert.True(track.GroundSpeedAvailable);
            Assert.Equal(0, track.Points[10].GroundSpeed_kmh, 3);
            // 18 km/h is 5 m/s; the range allows for rounding in the speed calculation.
            Assert.InRange(track.Points[80].GroundSpeed_kmh, 17.7, 18.7);
            Assert.Equal(new[] { "Takeoff", "Landing" }, events.Select(e => e.EventCodeString));
            // Ranges are used instead of exact times, so the detector may place each event within
            // a window of a few seconds.
            Assert.InRange(events[0].Position.UTCTime, new DateTime(1998, 7, 15, 9, 0, 34), new DateTime(1998, 7, 15, 9, 0, 40));
            Assert.InRange(events[1].Position.UTCTime, new DateTime(1998, 7, 15, 9, 2, 4), new DateTime(1998, 7, 15, 9, 2, 40));
            // A flight shorter than 240 s marks both events as possibly false.
            Assert.True(events[0].PosibleFalseEvent && events[1].PosibleFalseEvent);
        }

        [Fact]
        public void FlightDetector_NeedsVarioAndOneSecondInterval()
        {
            IgcTrack fiveSeconds = TestTracks.Read(TestTracks.Short, TestTracks.UtmSettings());
            IgcTrack noVario = TestTracks.Read(TestTracks.Short.Replace("HFINT5", "HFINT1").Replace("I033637HDO3839SIU4043VAR", "I012733XTL7150KMA"), TestTracks.UtmSettings());

            // The short fixture has a 5 s interval, so it fails the interval check even though it
            // has vario data.
            Assert.Throws<ArgumentException>(() => new FlightDetector().Run(fiveSeconds));
            Assert.Throws<ArgumentException>(() => new FlightDetector().Run(noVario));
        }
    }
}
