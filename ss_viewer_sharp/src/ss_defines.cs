namespace ss_viewer_sharp
{
    /// <summary>
    /// Constants shared by the viewer: the pass a read_xtf_file call makes (do_flag), the channel
    /// view chosen for a file (sidescan_misc.xtf_channel_view) and the channel types of the XTF
    /// file header.
    /// </summary>
    public class ss_defines
    {
        public const byte LOAD_NONE = 0;
        public const byte LOAD_STATS = 1;
        public const byte LOAD_DATA = 2;
        public const byte LOAD_TIME_MAP = 3;
        public const byte LOAD_PINGS = 4;
        public const byte LOAD_BEAM = 5;

        // Pings stacked into each gain set of a .beam file.
        public const int BEAM_BLOCK_PINGS = 100;

        // XTF_SSPLOT is the single sidescan channel, laid out pings wide; the other views hold
        // port and starboard side by side, one ping a row.
        public const int XTF_NOTDEFINED = -1;
        public const int XTF_SSPLOT = 0;
        public const int XTF_DOBOTH = 1;
        public const int XTF_ANGLEPLOT = 2;

        public const int XTF_TYPE_SIDESCAN = 0;
        public const int XTF_TYPE_PORT = 1;

        public const uint XTF_PING_CHANNEL_HEADER_BYTES = 64;
    }
}
