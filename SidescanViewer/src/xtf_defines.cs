/*
 * Holds the numeric codes of the XTF format: values for the header-type byte that follows a
 * record's magic number, and the format byte a file header must carry. The fields are static and
 * read without an instance.
 */
namespace SidescanViewer
{
	public class xtf_defines
	{
		public xtf_defines()
		{
		}
		public static byte XTF_HEADER_SONAR = 0;
		public static byte XTF_HEADER_NOTES = 1;
		public static byte XTF_HEADER_BATHY = 2;
		public static byte XTF_HEADER_ATTITUDE = 3;
		public static byte XTF_HEADER_FORWARD = 4;
		public static byte XTF_HEADER_ELAC = 5;
		public static byte XTF_HEADER_RAW_SERIAL = 6;
		public static byte XTF_HEADER_EMBED_HEAD = 7;
		public static byte XTF_HEADER_HIDDEN_SONAR = 8;
		public static byte XTF_HEADER_SEAVIEW_ANGLES = 9;/* These three added for SeaViewer */
		public static byte XTF_HEADER_SEAVIEW_DEPTHS = 10;
		public static byte XTF_HEADER_HIGHSPEED_SENSOR = 11;
		public static byte XTF_HEADER_ECHOSTRENGTH = 12;
		public static byte XTF_HEADER_GEOREC = 13;
		public static byte XTF_HEADER_K5000_BATHYMETRY = 14;
		public static byte XTF_HEADER_HIGHSPEED_SENSOR2 = 15;
		/// <summary>
		/// read_xtf_file_header compares xtf_fileheader.FileFormat against this value.
		/// </summary>
		public static byte XTF_FMT = 123;
	}
}
