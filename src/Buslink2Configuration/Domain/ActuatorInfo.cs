/*
 * Parses a hardware id string into an actuator type and a memory layout version.
 */
using System;

namespace BusLink2.Buslink2Configuration.Domain {

	public class ActuatorInfo {

		public string HardwareId { get; }
		public ActuatorType ActuatorType { get; }
		public int MemoryLayoutVersion { get; }

		public ActuatorInfo(string hardwareId) {
			HardwareId = hardwareId;
			// Characters at index 4 and 5 pick the type, and an unmatched pair leaves ActuatorType
			// at its default. Example: "XXXXCA3" gives Can and layout 3.
			switch (hardwareId.Substring(4, 2)) {
				case "IC":
					ActuatorType = ActuatorType.IC;
					break;
				case "CA":
					ActuatorType = ActuatorType.Can;
					break;
				case "IO":
					ActuatorType = ActuatorType.IO_link;
					break;
			}
			if (hardwareId.Length == 6) { // Hardware ids without a memory layout digit
				MemoryLayoutVersion = 0;
			} else {
				// Only the seventh character is parsed as the layout digit, and any characters
				// after it are ignored.
				MemoryLayoutVersion = Int32.Parse(hardwareId.Substring(6, 1));
			}
		}
	}
}
