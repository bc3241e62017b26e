using System;
namespace SidescanViewer
{
	/// <summary>
	/// Shared holder for the 256-byte header at the start of each ping record. Every
	/// read_xtf_ping_header call overwrites all fields, so only the latest ping is held. Copy
	/// anything needed before reading the next record.
	/// </summary>
	public class xtf_ping_header
	{
		/// <summary>
		/// Read as a little-endian ushort, so a valid record's marker is stored on disk as the
		/// bytes CE FA.
		/// </summary>
		public static ushort MagicNumber;
		public static byte HeaderType;
		public static byte SubChannelNumber;/* 255 = snippets, >= 100 = buddymem was full, 255 = do not display*/
		public static ushort NumChansToFollow;
		public static ushort Reserved1a;
		public static ushort Reserved1b;
		public static UInt32 NumBytesThisRecord;
		/// <summary>
		/// Date and time parts are stored as read, with no range check. Building a DateTime from a
		/// bad record can throw.
		/// </summary>
		public static ushort Year;
		public static byte Month;
		public static byte Day;
		public static byte Hour;
		public static byte Minute;
		public static byte Second;
		public static byte HSeconds;
		public static ushort JulianDay;
		public static UInt32 EventNumber ;
		public static UInt32 PingNumber;
		public static float SoundVelocity;  /* m/sec as specified by SV sensor*/
		public static float OceanTide;       /* in Meters?*/
		public static UInt32 Reserved2;
		public static float ConductivityFreq;         /* Not available on XP*/
		public static float TemperatureFreq;          /* Not available on XP*/
		public static float PressureFreq;               /* Not available on XP*/
		public static float PressureTemp;               /* Not available on XP*/
		public static float Conductivity;             /* Not available on XP*/
		public static float WaterTemperature;         /* Not available on XP*/
		public static float Pressure;                   /* Not available on XP*/
		public static float ComputedSoundVelocity; /* Not available on XP*/
		public static float MagX;						/* Many pinging sonars*/
		public static float MagY;                       /* put tilt angles and*/
		public static float MagZ;                       /* navigation positions*/
		public static float AuxVal1;                    /* here. Not available*/
		public static float AuxVal2;					/* on XP */
		public static float AuxVal3;
		public static float AuxVal4;
		public static float AuxVal5;
		public static float AuxVal6;
		public static float SpeedLog;
		public static float Turbidity;
		public static float ShipSpeed;
		public static float ShipGyro;
		public static double ShipYcoordinate;   //  center Y of towfish in Lat/Long
		public static double ShipXcoordinate;
		public static ushort ShipAltitude;
		public static ushort ShipDepth;
		public static byte FixTimeHour;
		public static byte FixTimeMinute;
		public static byte FixTimeSecond;
		public static byte Reserved4;
		public static float SensorSpeed;
		public static float KP;
		public static double SensorYcoordinate;
		public static double SensorXcoordinate;
		public static ushort SonarStatus;
		public static ushort RangeToFish;
		public static ushort BearingToFish;
		public static ushort CableOut;
		public static float Layback;
		public static float CableTension;
		public static float SensorDepth;
		public static float SensorPrimaryAltitude;
		public static float SensorAuxAltitude;
		public static float SensorPitch;
		public static float SensorRoll;
		public static float SensorHeading;
		public static float Heave;
		public static float Yaw;
		public static UInt32 AttitudeTimeTag;
		public static float DOT;
		public static UInt32 NavFixMilliseconds;
		public static byte ComputerClockHour;
		public static byte ComputerClockMinute;
		public static byte ComputerClockSecond;
		public static byte ComputerClockHsec;
		public static short FishPositionDeltaX;          /* Layback in 0.1 meters*/
		public static short FishPositionDeltaY;          /* always zero for XP*/
		public static byte FishPositionErrorCode;       /* Telegram error number from CNAV*/
		/// <summary>
		/// Filled from an 11-byte read that brings the header to exactly 256 bytes. If any field
		/// width above changes, this size must change to match.
		/// </summary>
		public static byte[] ReservedSpace2;  /* reserved space, MUST BE ZEROED*/
	}
}
