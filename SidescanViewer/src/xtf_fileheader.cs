using System;
namespace SidescanViewer
{
	/// <summary>
	/// Shared static holder for the 1024-byte file header. The first 256 bytes are fixed fields
	/// filled by read_xtf_file_header, then six 128-byte channel blocks filled by
	/// read_xtf_channel_headers. Loading another file overwrites every field.
	/// </summary>
	public class xtf_fileheader
	{
		public xtf_fileheader()
		{
		}
		public static byte FileFormat     ;       /* should be XTF_FMT */
		public static byte SystemType     ;
		/// <summary>
		/// These strings come from ReadChars, so they keep any trailing NUL padding up to the field
		/// width (8, 8, 16, 64 and 64 characters).
		/// </summary>
		public static string RecordingProgramName;    /* eg: Sonarc.exe */
		public static string RecordingProgramVersion; /* eg: 2.1c */
		public static string SonarName;               /* eg:  port_arm, stbd_arm*/
		public static ushort SonarType;
		public static string NoteString;              /* A place for the user to put notes */
		public static string ThisFileName;            /* the original filename when recorded */
		public static ushort NavUnits;                /* navigations units for layback and cable out */
													  /* 0= meters, 1=feet, 3=UTM (meters), 4 = LatLong*/
		public static ushort NumberOfSonarChannels;   /* number of sonar channels in the file */
		public static ushort NumberOfBathymetryChannels; /* number of bathymetry channels in the file */
		public static ushort NumberOfForwardLookArrays; /* number of forward look arrays in the file*/
		public static ushort NumberOfEchoStrengthChannels; /* bathy EchoStrength channels */
		public static byte NumberOfInterferometryChannels; /* bathy Interferometry ArrayNumbers 1st channel*/
		public static byte Reserved1;
		public static ushort Reserved2;
		public static ushort Reserved3;
		public static ushort Reserved4;
		/// <summary>
		/// Kept as the raw 12 and 10 bytes, padding included, and not converted to text.
		/// </summary>
		public static byte[] ProjectionType;  /* eg: UTM, SPC-27, SPC83SC061 */
		public static byte[] SpheriodType;    /* eg: WGS-84, WGS-72 */
		public static int NavigationLatency;
		public static float OriginY;
		public static float OriginX;
		public static float NavOffsetY;
		public static float NavOffsetX;
		public static float NavOffsetZ;
		public static float NavOffsetYaw;
		public static float MRUOffsetY;
		public static float MRUOffsetX;
		public static float MRUOffsetZ;
		public static float MRUOffsetYaw;
		public static float MRUOffsetPitch;
		public static float MRUOffsetRoll;
		/// <summary>
		/// The index is the channel block's position in the file, 0 to 5. All six are filled
		/// whatever NumberOfSonarChannels holds.
		/// </summary>
		public static byte[] TypeOfChannel = new byte[6];
		public static byte[] SubChannelNumber = new byte[6];
		public static ushort[] CorrectionFlags = new ushort[6];
		public static ushort[] UniPolar = new ushort[6];
		public static ushort[] BytesPerSample = new ushort[6];    /* should be 1 or 2 */
		public static UInt32[] Reserved = new UInt32[6];
		public static string[] ChannelName = new string[6];       /* eg, port, stbd */
		public static float[] VoltScale = new float[6];           // Not used by XP
		public static float[] Frequency = new float[6];
		public static float[] HorizBeamAngle = new float[6];      // Not used by XP
		public static float[] TiltAngle = new float[6];           // Not used by XP
		public static float[] BeamWidth = new float[6];           // Not used by XP
		public static float[] OffsetX = new float[6];
		public static float[] OffsetY = new float[6];
		public static float[] OffsetZ = new float[6];
		public static float[] OffsetYaw = new float[6];
		public static float[] OffsetPitch = new float[6];
		public static float[] OffsetRoll = new float[6];
		public static ushort[] BeamsPerArray = new ushort[6];   /* number of pixels per array 0 = default */
		public static string[] ReservedArea20 = new string[6];     /* Reserved, must be zero.*/
	}
}
