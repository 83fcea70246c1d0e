using System;
using System.IO.Ports;

using Zenvator.BalloonLogger.LoggerFileLib.NMEA;


namespace Zenvator.BalloonLogger.LoggerFileLib
{
	/// <summary>
	/// Class for realtime communication with logger
	/// </summary>
	public class LoggerConnector
	{
		static private LoggerConnector instance;


		private SerialPort port;                                                          // serial port for communication winch logger
		private NMEAParser parser;                                                        // NMEA sentence parser                                          
		private string comPort;


		#region constructors

		/// <summary>
		/// ctor
		/// </summary>
		private LoggerConnector()
		{
			// Line settings 57600 8N1 must match the logger. Only the port name changes per
			// connection.
			port = new SerialPort();
			port.BaudRate = 57600;
			port.Parity = Parity.None;
			port.DataBits = 8;
			port.StopBits = StopBits.One;

			port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
		}


		/// <summary>
		/// Returns LoggerConnector singleton
		/// </summary>
		static public LoggerConnector Create(string portName, NMEAParser parser)
		{
			if (LoggerConnector.instance == null)
			{
				LoggerConnector.instance = new LoggerConnector();
			}
			// re-init singleton
			LoggerConnector.instance.Close();                               // close existing connection
			LoggerConnector.instance.port.PortName = portName;
			instance.comPort = portName;
			LoggerConnector.instance.parser = parser;
			LoggerConnector.instance.Open();
			return instance;
		}


		#endregion


		#region connection management

		/// <summary>
		/// Closes serial port
		/// </summary>
		public void Close()
		{
			if (this.port.IsOpen)
			{
				try
				{
					this.port.Close();
				}
				catch (Exception)
				{}
			}
		}


		/// <summary>
		/// Call if connection is canceled: stops parser for releaing connection
		/// </summary>
		public void Cancel()
		{
			this.parser = null;
			this.Close();
		}


		/// <summary>
		/// Opens serial port
		/// </summary>
		public bool Open()
		{
			this.port.Open();
			return this.port.IsOpen;
		}


		/// <summary>
		/// delivers true if con is open
		/// </summary>
		public bool isOpen()
		{
			return this.port.IsOpen;
		}



		#endregion


		/// <summary>
		/// Writes string to serial port
		/// </summary>
		public void Write(string cmd)
		{
			this.port.WriteLine(cmd);
		}



		/// <summary>
		/// Runs on the serial port thread. Once Cancel has cleared the parser, the
		/// NullReferenceException ends parsing of the chunk.
		/// </summary>
		private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			// read port
			string str = port.ReadExisting();

			// parse data stream
			bool finish = false;
			for (int i = 0; i < str.Length; i++)
			{
				try
				{
					finish |= parser.Parse(str[i]);
				}
				catch (NullReferenceException)
				{
					// ignore nullreference exception when connection is already closed
					return;
				}
			}

			// The parser returning true for any character closes the port after the whole chunk
			// has been read.
			if (finish)
			{ // closed port
				Close();
			}
		}
	}
}
