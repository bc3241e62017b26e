using ss_viewer_sharp;

namespace tests
{
    /// <summary>
    /// The main window hands its controls to the viewer's static classes when it is built. It is
    /// built once for all tests and never shown.
    /// </summary>
    static class viewer_window
    {
        static main_window window;

        public static void build()
        {
            if (window == null) window = new main_window();
        }
    }
}
