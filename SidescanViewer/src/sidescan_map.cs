using System;
using System.IO;
using System.Xml;

namespace SidescanViewer
{
    public class sidescan_map
    {
        //
        // this has all the possible info that I can think of to put into
        // the info file -- most will use only a few, but keep it now in
        // case we decide to make a more full featured version of the program
        //
        public static String xtf_name;      // original raw data
        public static bool slant_correct;   // true if slant corrected
        public static bool beam_correct;    // true if beam/tvg cor
        public static bool nav_smooth;      // true if nav interp smooth
        public static bool azi_smooth;      // true if map is smoothed
        public static DateTime map_time;  // when mapped
        public static int nav_smooth_size;  // number of spaces to divide the pc cells into
        public static int nav_smooth_repeat; // number of times to repeat the smoothing
        public static int azi_smooth_size;  // and width of the smooth box
        public static byte projection_id;   // nothing but UTM here...
        public static byte color_type;      // square cell or not (not yet used)

        public static short amp_max;         //  generated in the mapping step
        public static short amp_min;
        public static short null_val;
        //
        public static double north;
        public static double south;
        public static double east;
        public static double west;
        public static double resolution;
        public static int rows;
        public static int cols;

        public static String array_filename;   // the name of the auxilary file if we need it
        private static String map_file_extension = ".map"; // use this extension always here

        #region Read and write map files
        /// <summary>
        /// Writes the grid as raw little-endian shorts to the input name with its extension
        /// replaced by .arr. The file holds no header, so rows and cols in the .map file are the
        /// only record of its shape. Returns false on any I/O error.
        /// </summary>
        public static bool write_map_data( String filename, short [ , ] map_data )
        {
            // remove any extensions on the old name, add our default array extension (.arr)
            String array_name = null;
            remove_extension( filename, ref array_name );
            array_name += ".arr";
            BinaryWriter array_writer = null;

            try
            {
                // first create the binary file
                FileStream array_stream = new FileStream( array_name,
                                                          FileMode.Create, FileAccess.Write );
                array_writer = new BinaryWriter( array_stream );


                // The grid is written row by row with the column index varying fastest, and
                // map_data is indexed [col, row]; read_map_data must use the same order and
                // indexing or the grid comes back transposed. rows and cols come from the static
                // fields, not from map_data's bounds.
                amp_max = short.MinValue;
                amp_min = short.MaxValue;
                for( int row = 0; row < rows; row++ )
                {
                    for( int col = 0; col < cols; col++ )
                    {
                        // write the map data -- both to make keep track of minimum and maximums
                        array_writer.Write( map_data[ col, row ] );
                        // Cells equal to null_val are still written to the file but are kept out
                        // of the amplitude range, so a grid of only null cells leaves amp_max at
                        // short.MinValue and amp_min at short.MaxValue.
                        if( map_data[ col, row ] != null_val )
                        {
                            // The range starts afresh for each grid: one whose values all lie
                            // between 300 and 900 records max 900 and min 300.
                            if( map_data[ col, row ] > amp_max ) amp_max = map_data[ col, row ];
                            if( map_data[ col, row ] < amp_min ) amp_min = map_data[ col, row ];
                        }
                    }
                }
                array_writer.Close();
                // array_filename is set only after the whole grid is written, so write_map_data
                // must finish before write_sonar_map if the .map file is to name the array file.
                array_filename = array_name;   // note for the xml file
            }

                // clean up exceptions
            catch( Exception e )
            {
                Console.WriteLine( "Error writing bin file" + e.Message );
                // the close may fail as the write did, but it still lets go of the file
                try { if( array_writer != null ) array_writer.Close(); } catch( IOException ) { }
                return false;
            }

            return true;
        }


        public static bool read_map_data( String file_name, ref short[,] map_data )
        {
            BinaryReader array_reader = null;

            try
            {
                // open the binary file
                array_reader = new BinaryReader( new FileStream( file_name,
                                                          FileMode.Open, FileAccess.Read ) );
                // Reads exactly rows times cols shorts, so rows and cols must already be loaded
                // from the .map file, and map_data must be allocated with at least [cols, rows]. A
                // short file makes ReadInt16 throw, which returns false.
                for( int row = 0; row < rows; row++ )
                {
                    for( int col = 0; col < cols; col++ )
                    {
                        map_data[ col, row ] = array_reader.ReadInt16();
                    }
                }
                array_reader.Close();
                return true;

            }
            catch( Exception e )
            {
                Console.WriteLine( "Failed reading map array " + e.Message );
                Console.WriteLine( e.Source );
                if( array_reader != null ) array_reader.Close();
                return false;
            }
        }


        /// <summary>
        /// Replaces any extension with .map and loads only the description, resetting all fields to
        /// their defaults first. Returns false if the .map file does not exist or does not parse.
        /// The grid itself is loaded separately through read_map_data.
        /// </summary>
        public static bool read_sonar_map( String filename )
        {
            // Read an xml file that contains all of infomation about a mapped sonar
            // file that is needed to display it. The xtf file itself is not opened
            // here

            // New map file structure 7/04 -- ALL the mapping information goes
            // into the .map file, and if the gridded data is held separate then 
            // it points to it -- we never read the data in this routine. NOTE
            // THAT IF YOU CALL THIS DIRECTLY THEN YOU HAVE TO CALL read_map_data
            // SEPARATELY!


            // strip off any extension the file has, replace it with our map
            // extension (.map)
            String map_name = null;
            remove_extension( filename, ref map_name );
            map_name += map_file_extension;

            // initialize the system
            init_map_info();

            // open the .map file, and read it
            if( File.Exists( map_name ) )
            {
                // Fields read before a parse error keep their new values; the rest keep the
                // defaults set just above.
                if( !read_map_inf( map_name ) ) return false;
            }
            else  // must have a .map file to read
            {
                return false;
            }

            return true;
        }

        

        
        private static bool read_map_inf( String filename )
        {
            // the xml file, that contains all mapping information about 
            // the file
            XmlReader reader = null;

            try
            {
                // set up reading the xml file

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;


                reader = XmlReader.Create( filename, settings );
                // Nodes before the root element are skipped; the loop then matches the "file" and
                // "region" elements by name wherever they come inside it.
                reader.ReadToDescendant( "Sidescan_Map" );
                
                // loops through stuff
                while( reader.Read() )
                {
                    // gather the data
                    if( reader.MoveToContent() == XmlNodeType.Element &&
                        reader.Name == "file" )
                    {
                        // The child elements are read in a fixed order that must match
                        // write_map_inf. Reordering, renaming or leaving out an element makes
                        // ReadStartElement throw, and the whole read fails.
                        reader.ReadToDescendant( "xtf_filename" );
                        // An unset name is written as an empty element, which ReadElementString
                        // reads as "".
                        xtf_name = reader.ReadElementString();
                        
                        array_filename = reader.ReadElementString( "array_filename" );

                        reader.ReadStartElement( "slant_correct" );
                        // Values are parsed with Convert using the current culture, the same way
                        // ToString wrote them. A file written under a culture with a different
                        // decimal separator or date format may fail to parse or give different
                        // numbers.
                        slant_correct = Convert.ToBoolean( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "beam_correct" );
                        beam_correct = Convert.ToBoolean( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "nav_smooth" );
                        nav_smooth = Convert.ToBoolean( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "nav_smooth_size" );
                        nav_smooth_size = Convert.ToInt32( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "nav_smooth_repeat" );
                        nav_smooth_repeat = Convert.ToInt32( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "azi_smooth" );
                        azi_smooth = Convert.ToBoolean( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "azi_smooth_size" );
                        azi_smooth_size = Convert.ToInt32( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "date" );
                        map_time = Convert.ToDateTime( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "projection" );
                        projection_id = Convert.ToByte( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "amp_max" );
                        amp_max = Convert.ToInt16( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "amp_min" );
                        amp_min = Convert.ToInt16( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "null_val" );
                        null_val = Convert.ToInt16( reader.ReadString() );
                        reader.ReadEndElement();
                    }
                    
                    // the geographic region
                    if( reader.MoveToContent() == XmlNodeType.Element &&
                        reader.Name == "region" )
                    {
                        reader.ReadToDescendant( "north" );
                        north = Convert.ToDouble( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "south" );
                        south = Convert.ToDouble( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "east" );
                        east = Convert.ToDouble( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "west" );
                        west = Convert.ToDouble( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "resolution" );
                        resolution = Convert.ToDouble( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "rows" );
                        rows = Convert.ToInt32( reader.ReadString() );
                        reader.ReadEndElement();

                        reader.ReadStartElement( "cols" );
                        cols = Convert.ToInt32( reader.ReadString() );
                        reader.ReadEndElement();
                    }
                }
                reader.Close();
                return true;
            }
            catch( Exception e )
            {
                Console.WriteLine( "ALEX -- XML read failed with" + e.Message + "\n" + e.Source );
                if( reader != null ) reader.Close();
                return false;
            }
        }

        public static bool write_sonar_map( String filename, short[,] map_data )
        {


            // strip off any extension the file has, replace it with our map
            // extension (.map)
            String map_name = null;
            remove_extension( filename, ref map_name );
            map_name += map_file_extension;

            // Write out all the mapping info as an xml file
            if( !write_map_inf( map_name, map_data ) )
                return false;

            return true;            // normal exit
        }

        /// <summary>
        /// Writes the description only. map_data is not used here; amp_max and amp_min must already
        /// have been gathered by write_map_data.
        /// </summary>
        private static bool write_map_inf( String filename, short[,] map_data )
        {
            // create the new (August 2004) xml file of all sonar mapping and array
            // data

            XmlWriter writer = null;

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "    ";

                // Create overwrites an existing .map file of the same name.
                writer = XmlWriter.Create(filename, settings);
                writer.WriteStartDocument();
                writer.WriteStartElement("Sidescan_Map");

                // gathered mapping data
                writer.WriteStartElement("file");
                writer.WriteElementString("xtf_filename", xtf_name);
                writer.WriteElementString("array_filename", array_filename);

                writer.WriteElementString("slant_correct", slant_correct.ToString());
                writer.WriteElementString("beam_correct", beam_correct.ToString());
                writer.WriteElementString("nav_smooth", nav_smooth.ToString());
                writer.WriteElementString("nav_smooth_size", nav_smooth_size.ToString());
                writer.WriteElementString("nav_smooth_repeat", nav_smooth_repeat.ToString());
                writer.WriteElementString("azi_smooth", azi_smooth.ToString());
                writer.WriteElementString("azi_smooth_size", azi_smooth_size.ToString());

                // map_time goes out with the current culture's default format and loses sub-second
                // precision.
                writer.WriteElementString("date", map_time.ToString());
                writer.WriteElementString("projection", projection_id.ToString());
                writer.WriteElementString("amp_max", amp_max.ToString());
                writer.WriteElementString("amp_min", amp_min.ToString());
                writer.WriteElementString("null_val", null_val.ToString());
                writer.WriteEndElement();   // end of local xml structure

                // write out the geographic region and some basic info
                writer.WriteStartElement("region");
                writer.WriteElementString("north", north.ToString());
                writer.WriteElementString("south", south.ToString());
                writer.WriteElementString("east", east.ToString());
                writer.WriteElementString("west", west.ToString());
                writer.WriteElementString("resolution", resolution.ToString());
                writer.WriteElementString("rows", rows.ToString());
                writer.WriteElementString("cols", cols.ToString());
                writer.WriteEndElement();   // end of local xml structure
                writer.WriteEndElement();
                writer.Close();

                return true;
            }
            catch( Exception e )
            {
                Console.WriteLine( "ALEX -- got error {0}", e.Message );
                if( writer != null ) writer.Close();
                return false;
            }

        }
        #endregion


        private static void init_map_info()
        {
            // set up some defaults for the map creation
            xtf_name = null;
            slant_correct = beam_correct = nav_smooth = azi_smooth = false;
            nav_smooth_size = 0;
            // A repeat count of 1 is the default, so a file that never sets it still means one
            // pass.
            nav_smooth_repeat = 1;
            azi_smooth_size = 0;
            map_time = DateTime.Now;
            projection_id = 0;
            color_type = 0;

            west = east = south = north = 0.0;
            resolution = 1.0;
            rows = cols = 0;

            // amp_max, etc are generated in the mapping process
            amp_max = -1;   // short -- smallest values
            amp_min = 255;
            null_val = -9999;

            array_filename = null;

        }

        /// <summary>
        /// Removes everything from the last '.' of the file name onward. A dot that belongs to a
        /// directory name is left, so "data.v2/run" stays as it is, as does a name with no dot.
        /// </summary>
        private static void remove_extension( String in_name, ref String out_name )
        {
            if( in_name.LastIndexOf( '.' ) > in_name.LastIndexOfAny( new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar } ) )
            {
                out_name = in_name.Substring( 0, in_name.LastIndexOf( '.' ) );
            }
            else
            {
                out_name = in_name;
            }
        }

    }
}
