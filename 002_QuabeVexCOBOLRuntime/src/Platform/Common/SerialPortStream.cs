/*
 * Opens a COM port described by a file name and exposes it as a non-seekable read/write stream.
 * The name is split on spaces, colons, brackets and semicolons. The first token must be a port the
 * system reports, and the rest sets the line either by position or as NAME=value pairs. Options
 * from the COM/TTY configuration section, loaded once by the static constructor, are applied first
 * so the name's own settings override them. Read and write timeouts surface as end-of-stream and
 * I/O exceptions.
 */
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Collections.Specialized;
using System.Configuration;
using QuabeVex.COBOL.Runtime.Common;
using System;
using System.Globalization;
namespace QuabeVex.COBOL.Runtime.Platform.Common {
	/// <summary>
	/// Stream over a serial (COM) port.
	/// </summary>
	internal class SerialPortStream : Stream {
		FileMode mode;
		FileAccess access;
		FileShare share;

		SerialPort Port;

		const int MAX_OPTS = 5;

		/// <summary>
		/// Maps upper-case option names to SerialPort property names, and setOption walks exactly
		/// MAX_OPTS rows, so the table and that count must change together.
		/// </summary>
		static private readonly string[,] intModeOptions = {
                    {"BAUD", "BaudRate" },
                    { "DATABITS", "DataBits" },
                    { "DISCARDNULL", "DiscardNull" },
                    { "READTIMEOUT", "ReadTimeout" },
                    { "WRITETIMEOUT", "WriteTimeout" }
                };
		static private readonly IDictionaryMF comOptions;

		public SerialPortStream(string path, FileMode mode, FileAccess access, FileShare share, int deviceId) {

			this.mode = mode;
			this.access = access;
			this.share = share;

			// "COM1: 9600 8 N 1" gives COM1, 9600, 8, N, 1, while "COM2:[BAUD=19200;PARITY=E]"
			// gives COM2, BAUD=19200, PARITY=E.
			string[] ctok =
				path.Split(new char[] { ' ', ':', '[', ']', ';' }, StringSplitOptions.RemoveEmptyEntries);

			if (ctok.Length == 0) {
				throw new NotSupportedException("Not enough parameters to open the COM port");
			}
			//Valid COMPort Name Check
			if (!IsValidComPort(ctok[0])) {
				throw new System.IO.FileNotFoundException(ctok[0] + " not found");
			}
			Port = new SerialPort(ctok[0]);
			
			// The port is opened before any setting is applied, and the catch below closes it
			// again if a configured or name option is rejected, then rethrows.
			Port.Open();
			try {
				setupSerialDefaults();
				// Any '=' in the name selects the keyword form; otherwise the tokens are baud,
				// data bits, a one-character parity and stop bits, and a sixth token is rejected.
				if (path.IndexOf('=') == -1) {
					int max = ctok.Length;
					if (max > 1) {
						int val;
						if (int.TryParse(ctok[1], out val)) {
							Port.BaudRate = val;
						}
						else {
							throw new ArgumentException();
						}
						if (max > 2) {
							int datalen;
							if (int.TryParse(ctok[2], out datalen)) {
								Port.DataBits = datalen;
							}
							else {
								throw new ArgumentException();
							}
						}
						if (max > 3) {
							if (ctok[3].Length == 1) {
								setParity(ctok[3][0]);
							}
							else {
								throw new ArgumentException();
							}
						}
						if (max > 4) {
							setStopBits(ctok[4]);
						}
						if (max > 5) {
							throw new ArgumentException();
						}
					}
				}
				else {
					for (int i = 1; i < ctok.Length; i++) {
						string[] opt = ctok[i].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
						if (opt.Length != 2) {
							throw new ArgumentException();
						}
						// Names are upper-cased because setOption compares them case-sensitively,
						// and a pair such as "BAUD=" that splits into fewer than two parts throws.
						setOption(opt[0].ToUpper(), opt[1]);
					}
				}
			}
			catch (Exception) {
				Port.Close();
				throw;
			}
		}

		/// <summary>
		/// Checks the comport name is valid name
		/// </summary>
		/// <param name="port"></param>
		/// <returns></returns>
		private static bool IsValidComPort(string port) {
			foreach (string comnames in SerialPort.GetPortNames()) {
				if (String.Compare(port, comnames, true) == 0) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Checks if the given filename is associated to a comport.
		/// </summary>
		/// <param name="port"></param>
		/// <returns></returns>
		public static bool IsComPort(string port) {
			// Uses the same tokenising as the constructor, so "COM3:9600" is recognised by its
			// first token alone, and the settings after it are not checked.
			string[] ctok =
				port.Split(new char[] { ' ', ':', '[', ']', ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (ctok.Length == 0) {
				return false;
			}
			//Valid COMPort Name Check
			if (!IsValidComPort(ctok[0])) {
				return false;
			}
			return true;
		}

		private void setOption(string option, string value) {
			for (int i = 0; i < MAX_OPTS; i++) {
				if (String.Compare(intModeOptions[i, 0], option) == 0) {
					PropertyInfo prop = Port.GetType().GetProperty(intModeOptions[i, 1]);
					// The property's type picks the parser: DiscardNull gets bool.Parse and the
					// integer properties int.Parse, so a malformed value throws FormatException.
					if (prop.PropertyType.IsAssignableFrom(typeof(bool))) {
						prop.SetValue(Port, bool.Parse(value), null);
					}
					else if (prop.PropertyType.IsAssignableFrom(typeof(int))) {
						prop.SetValue(Port, int.Parse(value), null);
					}
					else {
						prop.SetValue(Port, value, null);
					}
					return;
				}
			}
			// Keywords outside the table: TIMEOUT sets both timeouts, and PARITY looks only at the
			// first character, so PARITY=Even means E.
			if (String.Compare(option, "TIMEOUT") == 0) {
				Port.ReadTimeout =  int.Parse(value);
				Port.WriteTimeout = int.Parse(value);
				return;
			}
			else if (String.Compare(option, "PARITY") == 0) {
				setParity(value[0]);
				return;
			}
			else if (String.Compare(option, "STOPBITS") == 0) {
				setStopBits(value);
				return;
			}

			throw new ArgumentException(option);
		}

		private void setParity(char parity) {
			switch (char.ToUpper(parity)) {
				case 'E':
					Port.Parity = Parity.Even;
					break;
				case 'M':
					Port.Parity =  Parity.Mark;
					break;
				case 'N':
					Port.Parity = Parity.None;
					break;
				case 'O':
					Port.Parity = Parity.Odd;
					break;
				case 'S':
					Port.Parity = Parity.Space;
					break;
				default:
					throw new ArgumentException();
			}
		}

		private void setStopBits(string stopBits) {
			// Only the exact strings 0, 1, 1.5 and 2 are accepted, so "2.0" throws.
			if (stopBits.CompareTo("0") == 0) {
				Port.StopBits = StopBits.None;
			}
			else if (stopBits.CompareTo("1") == 0) {
				Port.StopBits = StopBits.One;
			}
			else if (stopBits.CompareTo("1.5") == 0) {
				Port.StopBits = StopBits.OnePointFive;
			}
			else if (stopBits.CompareTo("2") == 0) {
				Port.StopBits = StopBits.Two;
			}
			else {
				throw new ArgumentException();
			}
		}

		public override bool CanRead {
			get { return true; }
		}

		public override bool CanWrite {
			get { return true; }
		}

		public override bool CanSeek {
			get { return false; }
		}

		public override long Length {
			get { return 0; }
		}

		public override long Position {
			set { }
			get { return 0; }
		}

		public override void Close() {
			Port.Close();
		}

		public override void Flush() { }

		public override int Read(byte[] buffer, int offset, int count) {
			try {
				return Port.Read(buffer, offset, count);
			}catch (TimeoutException te) {
				// A read timeout is reported as end of stream, with the TimeoutException kept as
				// the inner exception.
				throw new EndOfStreamException("Read timeout", te);
			}
		}
		public override void Write(byte[] buffer, int offset, int count) {
			try {
				Port.Write(buffer, offset, count);
			}
			catch (TimeoutException te) {
				throw new IOException("Write timeout", te);
			}
		}

		public override long Seek(long offset, SeekOrigin origin) { return 0; }

		public override void SetLength(long length) { }
		
		static SerialPortStream() {
			// Keys are matched ignoring case under the current culture, and the table is static,
			// shared by every instance, and wrapped as synchronized.
			comOptions = HashtableMF.Synchronized(new HashtableMF(StringComparer.Create(CultureInfo.CurrentCulture, true)));
			// A ConfigurationException while reading the section is swallowed, which leaves no
			// configured defaults.
			try {
				NameValueCollection section = RuntimePlatform.GetConfigurationSection(ConfigSectionId.ComTTYOptionId);
				if (section != null) {
					foreach (string key in section) {
						comOptions[key] = section[key];
					}
				}
			}
			catch (ConfigurationException) { }
		}

		private void setupSerialDefaults() {
			// Called right after opening and before the name's options, so those options take
			// precedence over configured values.
			foreach (string option in comOptions.Keys) {
				setOption(option.ToUpper(), (string)comOptions[option]);
			}
		}
	}
}
