using System;
namespace SidescanViewer
{
	/// <summary>
	/// Shared holder for a 64-byte channel header. Reading the next channel overwrites it, so take
	/// NumSamples and the ranges before moving on.
	/// </summary>
	public class xtf_ping_channel_header
	{
		public static ushort ChannelNumber;
		public static ushort DownsampleMethod;	/* not used, downsampling is on the fly*/
		public static float SlantRange;        /* title said slant range, this is in METERS!*/
		public static float GroundRange;
		public static float TimeDelay;
		public static float TimeDuration;
		public static float SecondsPerPing;
		public static ushort ProcessingFlags;
		public static ushort Frequency;         /* passed to norm_equalizer for gain*/
		public static ushort InitialGainCode;
		public static ushort GainCode;
		public static ushort BandWidth;
		public static UInt32 ContactNumber;
		public static ushort ContactClassification;
		public static byte ContactSubNumber;
		public static byte ContactType;
		public static UInt32 NumSamples;       /* Samples in this block*/
		public static ushort Reserved;
		public static float ContactTimeOffTrack;
		public static byte ContactCloseNumber;
		public static byte Reserved2;
		public static float FixedVSOP;
		public static byte[] ReservedSpace; /* reserved space, MUST BE ZEROED*/
	}
}
