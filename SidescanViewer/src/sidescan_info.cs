/*
 * Keeps one set of survey statistics in static fields and saves or restores them through a small
 * XML side file that sits next to the data file, with its extension replaced by ".inf".
 * read_file_stats first resets every field to defaults with init_stats, then fills in whatever the
 * side file holds. write_file_stats writes the current values in the same element order and with
 * the same names that the reader expects. Because the state is static and shared, a read
 * overwrites whatever an earlier read or caller stored, and a failed read still leaves the reset
 * defaults in place.
 */
using System;
using System.IO;
using System.Xml;

namespace SidescanViewer
{
    public class sidescan_info
    {
        public static string filename;
        /// <summary>
        /// samples and pings_displayed are not part of the side file: after read_file_stats they
        /// hold the zeros set by init_stats, and write_sidescan_inf never saves them.
        /// </summary>
        public static int samples;
        public static int pings;
        public static int pings_displayed;
        /// <summary>
        /// Read with Convert.ToByte, so a stored value above 255 throws OverflowException and fails
        /// the whole read.
        /// </summary>
        public static byte bytes_per_sample;
        public static int amp_min;
        public static int amp_max;
        public static int samples_min;
        public static int samples_max;
        public static double range_min;
        public static double range_max;
        public static double max_latitude;
        public static double min_latitude;
        public static double max_longitude;
        public static double min_longitude;
        public static DateTime time_start;
        public static DateTime time_stop;
        public static byte nav_units;
        /// <summary>
        /// Appended to the name that remove_extension returns, so "survey.xtf" becomes "survey.inf"
        /// in the same folder, and a name with no extension simply gains ".inf".
        /// </summary>
        static string inf_file_extension = ".inf";
        /// <summary>
        /// Returns false both when no side file exists and when parsing fails, so a false result
        /// does not tell the caller which of the two happened.
        /// </summary>
        public static bool read_file_stats(string filename)
        {
            //assume filename ends in .xtf
            string inf_file;
            remove_extension(filename, out inf_file);
            // The reset comes before the existence check, so a missing or unreadable side file
            // leaves defaults, never values left over from an earlier file.
            init_stats();
            inf_file = inf_file +inf_file_extension;
            if (File.Exists(inf_file))
            {
                if (!read_sidescan_inf(inf_file)) return false;
            }
            else
            { return false; }
            return true;

        }
        
        /// <summary>
        /// Walks the document node by node and recognises each group (file, samples, range,
        /// amplitude, latitude, longitude, time) by its element name, then reads that group's
        /// children in a fixed order. A child out of order makes ReadStartElement throw, which
        /// lands in the catch and returns false. Fields set before the failure keep their new
        /// values. A group that is absent leaves its defaults untouched.
        /// </summary>
        private static bool read_sidescan_inf(string filename)
        {
            XmlReader r = null;
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                r = XmlReader.Create(filename, settings);
                // Moves onto the Sidescan_Info root; the loop's first Read then steps into its
                // children.
                r.ReadToDescendant("Sidescan_Info");

                while (r.Read())
                {
                    // After a group's last ReadEndElement the reader sits on that group's end tag,
                    // so MoveToContent reports EndElement and the remaining tests in the same pass
                    // fall through until Read moves on.
                    if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "file"))
                    {
                        // ReadElementString consumes the whole name element and leaves the reader
                        // on the next sibling, which ReadStartElement then requires to be
                        // bytes_per_sample.
                        r.ReadToDescendant("name"); sidescan_info.filename = r.ReadElementString();
                        r.ReadStartElement("bytes_per_sample"); bytes_per_sample = System.Convert.ToByte(r.ReadString()); r.ReadEndElement();
                        r.ReadStartElement("pings"); pings = System.Convert.ToInt32(r.ReadString()); r.ReadEndElement();
                         r.ReadStartElement("nav_units"); nav_units = System.Convert.ToByte(r.ReadString()); r.ReadEndElement();
                    }
                    if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "samples"))
                    {
                        // ReadToDescendant finds min anywhere under the group, but max must be the
                        // very next sibling, because ReadStartElement demands it at the current
                        // node.
                        r.ReadToDescendant("min"); samples_min = System.Convert.ToInt32(r.ReadString()); r.ReadEndElement();
                        r.ReadStartElement("max"); samples_max = System.Convert.ToInt32(r.ReadString()); r.ReadEndElement();
                    }
                    if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "range"))
                    {
                        r.ReadToDescendant("min"); range_min = System.Convert.ToDouble(r.ReadString()); r.ReadEndElement();
                        r.ReadStartElement("max"); range_max = System.Convert.ToDouble(r.ReadString()); r.ReadEndElement();
                    }
                    if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "amplitude"))
                    {
                        r.ReadToDescendant("min"); amp_min = System.Convert.ToInt32(r.ReadString()); r.ReadEndElement();
                        r.ReadStartElement("max"); amp_max = System.Convert.ToInt32(r.ReadString()); r.ReadEndElement();
                    }
                    if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "latitude"))
                    {
                        r.ReadToDescendant("min"); min_latitude = System.Convert.ToDouble(r.ReadString()); r.ReadEndElement();
                        r.ReadStartElement("max"); max_latitude = System.Convert.ToDouble(r.ReadString()); r.ReadEndElement();
                    }
                    if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "longitude"))
                    {
                        r.ReadToDescendant("min"); min_longitude = System.Convert.ToDouble(r.ReadString()); r.ReadEndElement();
                        r.ReadStartElement("max"); max_longitude = System.Convert.ToDouble(r.ReadString()); r.ReadEndElement();
                    }
                    if ((r.MoveToContent() == XmlNodeType.Element) && (r.Name == "time"))
                    {
                        r.ReadToDescendant("min"); time_start = System.Convert.ToDateTime(r.ReadString()); r.ReadEndElement();
                        r.ReadStartElement("max"); time_stop = System.Convert.ToDateTime(r.ReadString()); r.ReadEndElement();
                    }

                }

                // Closed here on success and in the catch on failure; the reader keeps the file
                // open until then.
                r.Close();

                return true;
            }
            catch (Exception e)
            { Console.WriteLine("DANA -- XML read failed with"+e.Message); if (r != null) r.Close(); }
            return false;
        }
        /// <summary>
        /// Returns whatever write_sidescan_inf returns, since that method catches its own errors.
        /// The try here only covers building the path, for example a null filename making
        /// remove_extension throw.
        /// </summary>
        public static bool write_file_stats(string filename)
        {
            //assume filename ends in .xtf
            string inf_file;
            try
            {
                remove_extension(filename, out inf_file); inf_file = inf_file + inf_file_extension;
                return write_sidescan_inf(inf_file);
                
            }
            catch (Exception e)
            { Console.WriteLine("DANA -- got bad write??" + e.Message);  }
            return false;
        }
        /// <summary>
        /// Writes a Sidescan_Info root with seven groups, each with fixed child names and order.
        /// read_sidescan_inf depends on that exact layout, so a change on one side needs the same
        /// change on the other. XmlWriter.Create replaces any existing file of that name.
        /// </summary>
        private static bool write_sidescan_inf(string filename)
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "    ";
                XmlWriter w = XmlWriter.Create(filename, settings);
                w.WriteStartDocument();
                w.WriteStartElement("Sidescan_Info");
                
                 
                w.WriteStartElement("file");
                w.WriteElementString("name", sidescan_info.filename);
                w.WriteElementString("bytes_per_sample", bytes_per_sample.ToString());
                w.WriteElementString("pings", pings.ToString());
                w.WriteElementString("nav_units", nav_units.ToString());
                w.WriteEndElement();

                w.WriteStartElement("samples");
                w.WriteElementString("min", samples_min.ToString());
                w.WriteElementString("max", samples_max.ToString());
                w.WriteEndElement();

                w.WriteStartElement("range");
                w.WriteElementString("min", range_min.ToString());
                w.WriteElementString("max", range_max.ToString());
                w.WriteEndElement();

                w.WriteStartElement("amplitude");
                w.WriteElementString("min", amp_min.ToString());
                w.WriteElementString("max", amp_max.ToString());
                w.WriteEndElement();

                w.WriteStartElement("latitude");
                w.WriteElementString("min", min_latitude.ToString());
                w.WriteElementString("max", max_latitude.ToString());
                w.WriteEndElement();

                w.WriteStartElement("longitude");
                w.WriteElementString("min", min_longitude.ToString());
                w.WriteElementString("max", max_longitude.ToString());
                w.WriteEndElement();

                w.WriteStartElement("time");
                // DateTime.ToString() uses the current culture's general format, which keeps whole
                // seconds only, so fractions of a second are lost on a write and read round trip.
                w.WriteElementString("min", time_start.ToString());
                w.WriteElementString("max", time_stop.ToString());
                w.WriteEndElement();

                w.WriteEndElement();
                w.Close();
            }
            catch (Exception e)
            { System.Console.WriteLine("DANA -- got error {0}", e.Message);
            return false; }
            return true;
        }
        private static void init_stats()
        {
            // reset statistics to their defaults

            filename = null;       
            samples = 0;
            pings = 0;
            pings_displayed = 0;
            bytes_per_sample = 1;
            amp_min = 0;
            // With amp_min 0 and amp_max 1, the default amplitude span amp_max − amp_min is 1
            // rather than 0.
            amp_max = 1;
            samples_min = 0;
            samples_max = 0;
            range_min = 0.0;
            range_max = 0.0;
            max_latitude = 0.0;
            min_latitude = 0.0;
            max_longitude = 0.0;
            min_longitude = 0.0;
            // DateTime.Now is read twice, so time_stop lands 360 seconds (six minutes) after
            // time_start, plus the small gap between the two reads.
            time_start = DateTime.Now ;
            time_stop = DateTime.Now.AddSeconds(360.0);
            nav_units = 3;    //default - may need to change this when read XTF file



        }
        /// <summary>
        /// Cuts at the last '.' of the file name; a name with no '.' after its last folder
        /// separator is returned unchanged.
        /// </summary>
        private static void remove_extension(string in_name, out string out_name)
        {
            ///assumes filename ends with extension

            if (in_name.LastIndexOf('.') > in_name.LastIndexOfAny(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }))
            { out_name = in_name.Substring(0, in_name.LastIndexOf('.')); }
            else
            { out_name = in_name; }


        }
    }
}
