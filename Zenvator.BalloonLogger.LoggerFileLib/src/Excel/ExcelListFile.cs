/*
 * Collects pilot tracks into a workbook with four sheets: Status, Declarations, Marks and Events.
 * The constructor adds the sheets with bold headers in row 0 and sets each sheet's row counter to
 * 1. Each AddTrack call then appends that track's rows below those of earlier calls, so one
 * instance gathers many tracks. The coordinate and altitude headers come from the settings given
 * at construction, and every row written later uses those same settings. Only rows added before
 * Save reaches the file, because Save fits the columns and writes the .xlsx.
 */
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using GemBox.Spreadsheet;
using Zenvator.BalloonLogger.CoordinateLibNet;

namespace Zenvator.BalloonLogger.LoggerFileLib.Excel
{
	// This class is used to export selected parameters of tracks to an Excel file
	public class ExcelListFile
	{
		/// <summary>
		/// These settings feed both the headers and the rows, which keeps header units and row
		/// values consistent.
		/// </summary>
		private AnalyzeSettings analyzeSettings;

		private ExcelFile file; // The Excel file
		private ExcelWorksheet sheetDeclarations; // Worksheet with declarations
		/// <summary>
		/// Next free row on the Declarations sheet. Like the other counters, it starts at 1, below
		/// the header, and only grows.
		/// </summary>
		private int iDeclarations; // Line counter
		private ExcelWorksheet sheetMarks;
		private ExcelWorksheet sheetStatus;
		private ExcelWorksheet sheetEvents;
		private int iStatus;
		private int iMarks;
		private int iEvents;

		public ExcelListFile(AnalyzeSettings analyzeSettings)
		{
			this.analyzeSettings = analyzeSettings;

			// The spreadsheet library needs its license set before the first ExcelFile is created.
			SpreadsheetInfo.SetLicense("YOUR-LICENSE-KEY");

			// create a new excel file
			file = new ExcelFile();

			// Create a worksheet with the status messages
			sheetStatus = file.Worksheets.Add("Status");
			sheetStatus.Cells[0, 0].Value = "File";
			sheetStatus.Cells[0, 1].Value = "Pilot";
			sheetStatus.Cells[0, 2].Value = "Logger";
			sheetStatus.Cells[0, 3].Value = "Message";
			iStatus = 1;
			// Bolds the four header cells written just above.
			for (int i=0; i<4; i++)
			{
				sheetStatus.Cells[0, i].Style.Font.Weight = ExcelFont.BoldWeight;
			}

			// Create a worksheet with the declarations
			sheetDeclarations = file.Worksheets.Add("Declarations");			
			sheetDeclarations.Cells[0, 0].Value = "Pilot";
			sheetDeclarations.Cells[0, 1].Value = "Logger";
			sheetDeclarations.Cells[0, 2].Value = "Declaration No";
			sheetDeclarations.Cells[0, 3].Value = "Local Time";
			sheetDeclarations.Cells[0, 4].Value = "Goal";
			sheetDeclarations.Cells[0, 5].Value = "Altitude";
			sheetDeclarations.Cells[0, 6].Value = "PID";
			// Declared positions are shown in the configured grid, so these headers take the
			// coordinate system's line names.
			sheetDeclarations.Cells[0, 7].Value = "DeclPos " + analyzeSettings.CoordSystem.Line1Header;
			sheetDeclarations.Cells[0, 8].Value = "DeclPos " + analyzeSettings.CoordSystem.Line2Header;
			sheetDeclarations.Cells[0, 9].Value = "DeclPos Altitude [" + analyzeSettings.AltitudeMode.SourceShortName + ", "+analyzeSettings.AltitudeMode.UnitText+"]";
			iDeclarations = 1;
			for (int i=0; i<10; i++)
			{
				sheetDeclarations.Cells[0, i].Style.Font.Weight = ExcelFont.BoldWeight;
			}

			// Create a worksheet with the marks
			sheetMarks = file.Worksheets.Add("Marks");
			sheetMarks.Cells[0, 0].Value = "Pilot";
			sheetMarks.Cells[0, 1].Value = "Logger";
			sheetMarks.Cells[0, 2].Value = "Marker No";
			sheetMarks.Cells[0, 3].Value = "Local Time";
			sheetMarks.Cells[0, 4].Value = "Latitude";
			sheetMarks.Cells[0, 5].Value = "Longitude";
			sheetMarks.Cells[0, 6].Value = analyzeSettings.CoordSystem.Line1Header;
			sheetMarks.Cells[0, 7].Value = analyzeSettings.CoordSystem.Line2Header;
			sheetMarks.Cells[0, 8].Value = "Altitude [" + analyzeSettings.AltitudeMode.SourceShortName + ", "+analyzeSettings.AltitudeMode.UnitText+"]";
			sheetMarks.Cells[0, 9].Value = "PID";
			iMarks = 1;
			for (int i=0; i<10; i++)
			{
				sheetMarks.Cells[0, i].Style.Font.Weight = ExcelFont.BoldWeight;
			}

			// Create a worksheet with the events
			sheetEvents = file.Worksheets.Add("Events");
			sheetEvents.Cells[0, 0].Value = "Pilot";
			sheetEvents.Cells[0, 1].Value = "Logger";
			sheetEvents.Cells[0, 2].Value = "Event";
			sheetEvents.Cells[0, 3].Value = "Possible False Event";
			sheetEvents.Cells[0, 4].Value = "Local Time";
			sheetEvents.Cells[0, 5].Value = "Latitude";
			sheetEvents.Cells[0, 6].Value = "Longitude";
			sheetEvents.Cells[0, 7].Value = analyzeSettings.CoordSystem.Line1Header;
			sheetEvents.Cells[0, 8].Value = analyzeSettings.CoordSystem.Line2Header;
			sheetEvents.Cells[0, 9].Value = "Altitude [" + analyzeSettings.AltitudeMode.SourceShortName + ", "+analyzeSettings.AltitudeMode.UnitText+"]";
			iEvents = 1;
			for (int i = 0; i < 10; i++)
			{
				sheetEvents.Cells[0, i].Style.Font.Weight = ExcelFont.BoldWeight;
			}
		}

		// This method is called for each track to add the track to the Excel file
		public void AddTrack(Track track)
		{
			// Calculate Ground Speed first: it loads UTM into the native library's one global
			// setting, which the transform below replaces.
			track.CalculateGroundSpeed();

			// Built once per track and reused for declarations, marks and events.
			CoordTransform cTrans = new CoordTransform(analyzeSettings.CoordSystem);

			sheetStatus.Cells[iStatus, 0].Value = Path.GetFileName(track.Filename);
			sheetStatus.Cells[iStatus, 1].Value = track.PilotID;
			sheetStatus.Cells[iStatus, 2].Value = track.LoggerID;
			AnalyzeMessageList list = track.GetMessages();
			// With three messages, rows n to n+2 are used and only row n gets the file, pilot and
			// logger. With no messages, the track still takes one row that holds just those three
			// cells.
			if (list.Count > 0)
			{
				foreach (AnalyzeMessageItem aMessage in list)
				{
					sheetStatus.Cells[iStatus, 3].Value = aMessage.ToString();
					// Each message keeps its on-screen color, and errors are also bolded.
					sheetStatus.Cells[iStatus, 3].Style.Font.Color = aMessage.Color;
					if (aMessage.MessageType == AnalyzeMessageType.Error)
					{
						sheetStatus.Cells[iStatus, 3].Style.Font.Weight = ExcelFont.BoldWeight;
					}
					// The counter is shared across tracks, so the next track starts right after
					// this track's last message.
					iStatus++;
				}
			}
			else
			{
				iStatus++;
			}

			// Export the declarations
			string declCoord1; 
			string declCoord2;
			// Writes one row per declaration, so a track with none adds nothing to this sheet.
			foreach (EventDeclaration declaration in track.Declarations)
			{
				sheetDeclarations.Cells[iDeclarations, 0].Value = track.PilotID;
				sheetDeclarations.Cells[iDeclarations, 1].Value = track.LoggerID;
				sheetDeclarations.Cells[iDeclarations, 2].Value = declaration.GoalNo;
				// Local time is UTC plus UTCOffset seconds, so an offset of 7200 turns 10:00 UTC
				// into 12:00.
				sheetDeclarations.Cells[iDeclarations, 3].Value = declaration.GetLocalTime(analyzeSettings.UTCOffset);
				// The format follows the current culture's short date and long time patterns, so
				// the cell looks different on machines with other cultures.
				sheetDeclarations.Cells[iDeclarations, 3].Style.NumberFormat = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern;
				sheetDeclarations.Cells[iDeclarations, 4].Value = declaration.DeclaredGoal;
				sheetDeclarations.Cells[iDeclarations, 5].Value = declaration.DeclaredAltitude;
				// A PID of 0 leaves the cell empty instead of writing 0.
				if (declaration.PID != 0)
				{
					sheetDeclarations.Cells[iDeclarations, 6].Value = declaration.PID;
				}
				// Without a declared position, the three position cells stay blank.
				if (declaration.DeclPosition != null)
				{
					declaration.DeclPosition.ConvertCoordinate(cTrans, out declCoord1, out declCoord2);
					sheetDeclarations.Cells[iDeclarations, 7].Value = declCoord1;
					sheetDeclarations.Cells[iDeclarations, 8].Value = declCoord2;
					// Altitude uses the configured mode, the QNH from the settings and the
					// instrument error looked up by this track's logger ID.
					sheetDeclarations.Cells[iDeclarations, 9].Value = declaration.DeclPosition.GetAltitude(analyzeSettings.AltitudeMode, analyzeSettings.QNH, analyzeSettings.InstrError.GetInstrumentError(track.LoggerID));
					sheetDeclarations.Cells[iDeclarations, 9].Style.NumberFormat = "0.0";
				}
				iDeclarations++;
			}

			// Export the marks
			string markCoord1; 
			string markCoord2;
			// Writes one row per mark and repeats pilot and logger, so rows stay readable once
			// tracks are mixed.
			foreach (EventMark evmark in track.Marks)
			{
				sheetMarks.Cells[iMarks, 0].Value = track.PilotID;
				sheetMarks.Cells[iMarks, 1].Value = track.LoggerID;
				sheetMarks.Cells[iMarks, 2].Value = evmark.MarkerNo;
				sheetMarks.Cells[iMarks, 3].Value = evmark.Position.GetLocalTime(analyzeSettings.UTCOffset);
				sheetMarks.Cells[iMarks, 3].Style.NumberFormat = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern;
				// Latitude and longitude go in as raw numbers with five decimals, next to the
				// converted grid coordinates.
				sheetMarks.Cells[iMarks, 4].Value = evmark.Position.Latitude;
				sheetMarks.Cells[iMarks, 4].Style.NumberFormat = "0.00000";
				sheetMarks.Cells[iMarks, 5].Value = evmark.Position.Longitude;
				sheetMarks.Cells[iMarks, 5].Style.NumberFormat = "0.00000";
				evmark.Position.ConvertCoordinate(cTrans, out markCoord1, out markCoord2);
				sheetMarks.Cells[iMarks, 6].Value = markCoord1;
				sheetMarks.Cells[iMarks, 7].Value = markCoord2;
				sheetMarks.Cells[iMarks, 8].Value = evmark.Position.GetAltitude(analyzeSettings.AltitudeMode, analyzeSettings.QNH, analyzeSettings.InstrError.GetInstrumentError(track.LoggerID));
				sheetMarks.Cells[iMarks, 8].Style.NumberFormat = "0.0";
				sheetMarks.Cells[iMarks, 9].Value = evmark.PID;
				iMarks++;
			}

			// Export flight events
			string eventCoord1;
			string eventCoord2;
			// Flight events are detected again for each track, using a new detector.
			FlightDetector fd = new FlightDetector();
			List<FlightDetector.FlightEvent> eventList = fd.Run(track);
			// Writes one row per detected event, and the PosibleFalseEvent flag is written as it
			// is.
			foreach (FlightDetector.FlightEvent evEvent in eventList)
			{
				sheetEvents.Cells[iEvents, 0].Value = track.PilotID;
				sheetEvents.Cells[iEvents, 1].Value = track.LoggerID;
				sheetEvents.Cells[iEvents, 2].Value = evEvent.EventCodeString;
				sheetEvents.Cells[iEvents, 3].Value = evEvent.PosibleFalseEvent;
				sheetEvents.Cells[iEvents, 4].Value = evEvent.Position.GetLocalTime(analyzeSettings.UTCOffset);
				sheetEvents.Cells[iEvents, 4].Style.NumberFormat = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern;
				sheetEvents.Cells[iEvents, 5].Value = evEvent.Position.Latitude;
				sheetEvents.Cells[iEvents, 5].Style.NumberFormat = "0.00000";
				sheetEvents.Cells[iEvents, 6].Value = evEvent.Position.Longitude;
				sheetEvents.Cells[iEvents, 6].Style.NumberFormat = "0.00000";
				evEvent.Position.ConvertCoordinate(cTrans, out eventCoord1, out eventCoord2);
				sheetEvents.Cells[iEvents, 7].Value = eventCoord1;
				sheetEvents.Cells[iEvents, 8].Value = eventCoord2;
				sheetEvents.Cells[iEvents, 9].Value = evEvent.Position.GetAltitude(analyzeSettings.AltitudeMode, analyzeSettings.QNH, analyzeSettings.InstrError.GetInstrumentError(track.LoggerID));
				sheetEvents.Cells[iEvents, 9].Style.NumberFormat = "0.0";
				iEvents++;
			}
		}

		// Save the contents to a file
		public void Save(string filename)
		{
			// Column widths are fitted here, after all rows exist, so they match the content of
			// every track added.
			for (int i=0; i < 10; i++) sheetDeclarations.Columns[i].AutoFit();
			for (int i=0; i < 4; i++) sheetStatus.Columns[i].AutoFit();
			for (int i = 0; i < 10; i++) sheetMarks.Columns[i].AutoFit();

			file.SaveXlsx(filename);
		}


    }
}
