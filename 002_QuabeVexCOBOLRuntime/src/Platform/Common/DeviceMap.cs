/*
 * Keeps a static, process-wide list of named devices and decides whether a file name refers to one
 * of them. Each entry pairs a name with either a handler Type or a native device string, a device
 * kind, a TTY flag and a DeviceId. Entries are registered with Add and looked up by FindDevice,
 * which IsValidDevice wraps. Matching ignores case and uses either the whole name or, for
 * partCompare entries, a leading prefix, optionally narrowed to names the platform confirms as COM
 * ports.
 */
using System;
using System.IO;
using System.Collections.Generic;

using QuabeVex.COBOL.ConfigurationManagement;
using QuabeVex.COBOL.Runtime.Platform.Common;

namespace QuabeVex.COBOL.Runtime.Platform.Common {
	public enum DeviceType {
		streamDevice = 1,
		consoleDevice = 2,  // Added this to allow console (ie terminal) distinction
		fullAccessNativeDevice = 3,
		printerDevice = 4,
	}
	public class DeviceMap {
		public string name;
		public object prop;
		public DeviceId devid;
		public bool partCompare;
		DeviceType typeOfDevice;
		bool isTTY;
		private bool checkSerialPort;
		
		private const int MAX_DEVICENAME = 6;   // Max device name length for checking

		private static readonly List<DeviceMap> devMap = new List<DeviceMap>();

		public DeviceMap(string name, Type class4name, bool isTTY, DeviceId devid) {
			this.name = name;
			prop = class4name;
			// Constructors taking a handler Type always make a stream device, while the string
			// forms set the kind explicitly.
			typeOfDevice = DeviceType.streamDevice;
			this.isTTY = isTTY;
			this.devid = devid;
			this.partCompare = false;
		}

		public DeviceMap(string name, Type class4name, bool isTTY, DeviceId devid, bool partCompare) {
			this.name = name;
			prop = class4name;
			typeOfDevice = DeviceType.streamDevice;
			this.isTTY = isTTY;
			this.devid = devid;
			this.partCompare = partCompare;
		}

		public DeviceMap(string name, DeviceType type, string prop, bool isTTY, DeviceId devid) {
			this.name = name;
			this.prop = prop;
			typeOfDevice = type;
			this.isTTY = isTTY;
			this.devid = devid;
			this.partCompare = false;
		}

		public DeviceMap(string name, string nativeDevice, bool isTTY, DeviceId devid, DeviceType type) {
			this.name = name;
			this.prop = nativeDevice;
			typeOfDevice = type;
			this.isTTY = isTTY;
			this.devid = devid;
			this.partCompare = false;
		}

		public DeviceMap(string name, string nativeDevice, bool isTTY, DeviceId devid, DeviceType type, bool partCompare) {
			this.name = name;
			this.prop = nativeDevice;
			typeOfDevice = type;
			this.isTTY = isTTY;
			this.devid = devid;
			this.partCompare = partCompare;
		}

		/// <summary>
		/// Returns this so the call can be chained onto a constructor when the entry is registered.
		/// </summary>
		public DeviceMap SetSerialPortCheck() {
			checkSerialPort = true;
			return this;
		}
		internal static void Add(DeviceMap device) {
			devMap.Add(device);
		}
		internal DeviceType type {
			get { return typeOfDevice; }
		}

		private bool IsDevice(IPlatformDevice platform, string deviceName) {
			if (partCompare) {
				// Compares only the first name.Length characters, so an entry named COM matches
				// "COM1:9600".
				if (String.Compare(name, 0, deviceName, 0, name.Length, true) == 0) {
					if (!checkSerialPort)
						return true;
					// When the serial check is on and the handler Type is a serial port handler,
					// the prefix match counts only if the platform confirms a COM port.
					if (!platform.IsSerialPortDeviceHandler(prop as Type))
						return true;
					else
						return platform.IsComPort(deviceName);
				}
			}
			else if (String.Compare(name, deviceName, true) == 0) {
				return true;
			}
			return false;
		}
		internal bool IsTTY {
			get { return isTTY; }
		}
		internal static bool IsValidDevice(IPlatformDevice platform, string filename) {
			return (FindDevice(platform, filename) != null);
		}
		internal static DeviceMap FindDevice(IPlatformDevice platform, string filename) {
			DeviceMap device = null;
			string fnameonly = null;
			
			// Short names such as "LPT1:" lose a trailing colon and any path before exact
			// matching, giving "LPT1", while prefix entries still see the raw name.
			if(filename.Length <= MAX_DEVICENAME) {
				//Just filename without path
				if (filename.LastIndexOf(':') == (filename.Length -1)) {
					fnameonly = new string(filename.ToCharArray(), 0, filename.Length - 1);
				}
				else {
					fnameonly = filename;
				}

				if (fnameonly.StartsWith(":") == false) {
					try {
						fnameonly = Path.GetFileName(fnameonly);
					}catch (ArgumentException) {
						//STD is a valid env value and throws ArgumentException if folder.
						//Pass the file as is for check. Any file open will catch internally in
						// the mapping code and create a new file.
					}
				}

				// There is no break, so every entry is tried and the last match in registration
				// order wins.
				foreach (DeviceMap dmap in devMap) {
					if (dmap.partCompare) {
						if (dmap.IsDevice(platform, filename)) {
							device = dmap;
						}
					} else if (dmap.IsDevice(platform, fnameonly)) {
						device = dmap;
					}
				}
			}
			else {
				// Names longer than MAX_DEVICENAME can only match prefix entries.
				foreach (DeviceMap dmap in devMap) {
					if (dmap.partCompare && dmap.IsDevice(platform, filename)) {
						device = dmap;
					}
				}
			}
			return device;
		}
	}
}
