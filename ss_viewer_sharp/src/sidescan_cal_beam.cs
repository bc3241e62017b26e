/*
 * Builds and applies an across-track amplitude correction for sidescan pings, keyed by grazing
 * angle in 360 half-degree bins. stack_amplitudes adds each ping's port and starboard samples into
 * static sum and count arrays. compute_beam_pattern turns those into per-bin gains, writes them as
 * one header-plus-values block to a ".beam" text file beside the sonar file, and clears the bins
 * for the next block. The intended order is init_beam_file, then stack_amplitudes per ping, then
 * compute_beam_pattern per ping range. On the reading side, open_beam_file, read_beam_par_info,
 * read_beam_par or apply_beam_calc2 fetch a block's gains, calc_average_beam_par blends two blocks
 * by ping, and apply_beam_calc or apply_beam_calc2 multiply each sample by its bin's gain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using SidescanViewer;

namespace ss_viewer_sharp
{
    /// <summary>
    /// All state is static, so only one beam pattern can be accumulated at a time.
    /// </summary>
    class sidescan_cal_beam
    {

        /// <summary>
        /// Slant range and altitude come from the current xtf header values, so this must run while
        /// they describe the ping whose samples are passed. Both lists need at least samples
        /// entries.
        /// </summary>
        public static void stack_amplitudes(List<int> ss_data_port, List<int> ss_data_stbd, int samples)
        {

            // calculate width of sample in meters
            double sample_size = Math.Sqrt(xtf_ping_channel_header.SlantRange * xtf_ping_channel_header.SlantRange - xtf_ping_header.SensorPrimaryAltitude * xtf_ping_header.SensorPrimaryAltitude);
            // Ground range to the swath edge, split evenly per sample; for example slant 100 and
            // altitude 60 give sqrt(10000-3600)=80, which over 400 samples is 0.2 m each.
            sample_size = sample_size / samples;

            for (int smp = 0; smp < samples; smp++)
            {

                // Port data runs outer to inner, so index 0 sits at samples*sample_size and the
                // last index one sample out, never at zero distance.
                int samp = samples - smp;
                double angle = sidescan_misc.conversion_values.rad_to_deg * Math.Atan(sample_size * samp / xtf_ping_header.SensorPrimaryAltitude);

                // Port maps 90 degrees to bin 0 and nadir to bin num_bins/2; for example, 45
                // degrees gives (90-45)/0.5 = bin 90. Bins are truncated, as apply_beam_calc
                // takes them.
                int bc = (int)((angle_max - angle) / (angle_max * 2.0 / num_bins));
                bin_sum[bc] += ss_data_port[smp];
                bin_cnt[bc]++;

            }

            // Starboard data runs inner to outer, so index 0 is nadir with angle 0, which lands in
            // bin 180.
            for (int samp = 0; samp < samples; samp++)
            {

                double angle = sidescan_misc.conversion_values.rad_to_deg * Math.Atan(sample_size * samp / xtf_ping_header.SensorPrimaryAltitude);

                // Starboard mirrors port: nadir lands at bin num_bins/2 and 45 degrees at bin 270;
                // angles short of 90 stay below num_bins.
                int bc = (int)((angle_max + angle) / (angle_max * 2.0 / num_bins));
                bin_sum[bc] += ss_data_stbd[samp];
                bin_cnt[bc]++;

            }
        }

        public static void compute_beam_pattern(double utime, int ping_start, int ping_end, System.IO.StreamWriter sw)
        {

            int port_samples = 0;
            int stbd_samples = 0;
            double port_max = 0;
            double stbd_max = 0;
            bool force_symm = false;

            // Holds each bin's average amplitude first, then is overwritten in place by that bin's
            // gain.
            double[] avg_amp = new double[num_bins];

            for (int bc = 0; bc < num_bins; bc++)
            {
                // Bins with no samples, or a zero total, get 1; this leaves amplitudes unchanged
                // when applied and is the marker calc_average_beam_par checks.
                if (bin_cnt[bc] > 0 && bin_sum[bc] > 0)
                {
                    avg_amp[bc] = Convert.ToDouble(bin_sum[bc]) / bin_cnt[bc];
                    // Bins 0 to 179 are port and 180 to 359 are starboard.
                    if (bc < (num_bins / 2))
                    {
                        port_max += avg_amp[bc];
                        port_samples++;
                    } 
                    else
                    {
                        stbd_max += avg_amp[bc];
                        stbd_samples++;
                    }
                }
                else
                {
                    avg_amp[bc] = 1;
                }
            }

            // Each side's mean is over its populated bins only. If a side has none, this is 0/0
            // and gives NaN, but then no bin on that side reaches the division below.
            double port_mean = port_max / port_samples;
            double stbd_mean = stbd_max / stbd_samples;

            // Readers take words 1 and 2 as the first and last ping and word 3 as the bin count.
            sw.WriteLine("#Ping {0} {1} {2} {3} {4}", ping_start, ping_end, num_bins, sidescan_info.amp_min, sidescan_info.amp_min);

            for (int bc = 0; bc < num_bins; bc++)
            {
                if (bin_cnt[bc] > 0 && bin_sum[bc] > 0)
                {
                    if (bc < (num_bins / 2))
                    {
                        // The gain is the side mean over the bin average; with a mean of 200, a
                        // bright bin averaging 400 gets 0.5 and a dim bin at 100 gets 2.
                        avg_amp[bc] = port_mean / avg_amp[bc];
                    }
                    else
                    {
                        avg_amp[bc] = stbd_mean / avg_amp[bc];
                    }
                }
            }

            if (force_symm)
            {
                for (int bc = 0; bc < (num_bins / 2); bc++)
                {
                    avg_amp[bc] = (avg_amp[bc] + avg_amp[num_bins - bc - 1]) / 2.0;
                    avg_amp[num_bins - bc - 1] = avg_amp[bc];
                }
            }

            // Writes one "bin gain" line per bin, which read_beam_par and apply_beam_calc2 parse
            // by their second word.
            for (int bc = 0; bc < num_bins; bc++)
            {
                sw.WriteLine("{0} {1}", bc, avg_amp[bc]);
            }

            // Resets the accumulators so the next ping block starts from zero.
            clear_arrays();
        }

        static void clear_arrays()
        {
            for (int ai = 0; ai < num_bins; ai++)
            {
                bin_sum[ai] = 0;
                bin_cnt[ai] = 0;
            }
        }

        /// <summary>
        /// Replaces sw with a writer on the name minus its extension plus ".beam";
        /// StreamWriter(string) overwrites an existing file. Clearing first keeps stale stacked
        /// data out of the first block.
        /// </summary>
        public static void init_beam_file(string filename, ref StreamWriter sw)
        {
            
            clear_arrays();

            string just_filename = "";
            sidescan_misc.file_utilities.remove_extension(filename, ref just_filename);
            sw = new StreamWriter(just_filename + ".beam");
        }

        /// <summary>
        /// Any exception while opening, not only a missing file, shows the same message and returns
        /// false, leaving rd as it was passed.
        /// </summary>
        public static bool open_beam_file(string filename, ref StreamReader rd)
        {
           
            try
            {
                string just_filename = "";
                sidescan_misc.file_utilities.remove_extension(filename, ref just_filename);
                rd = new StreamReader(just_filename + ".beam");
            }
            catch
            {
                MessageBox.Show("Cannot find beam file for " + filename + "\nRun \"Calculate Beam Pattern\" to create one." ,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true; 
        }

        /// <summary>
        /// Appends the first num_bins values without clearing par_out; this parameter hides the
        /// static field of the same name.
        /// </summary>
        public static void copy_beam_par(List<double> par_in, ref List<double> par_out, int num_bins)
        {
            for (int p = 0; p < num_bins; p++)
            {
                par_out.Add(par_in[p]);
            }

        }

        /// <summary>
        /// Consumes one line; the refs change only if it is a "#" header, otherwise they keep their
        /// values and that line is lost.
        /// </summary>
        public static void read_beam_par_info(StreamReader rd, ref int start_ping, ref int stop_ping, ref int tot_bins)
        {
            string line = rd.ReadLine();
            if (line.StartsWith("#"))
            {
                string[] words = line.Split(' ');
                start_ping = Convert.ToInt32(words[1]);
                stop_ping = Convert.ToInt32(words[2]);
                tot_bins = Convert.ToInt32(words[3]);
            }
        }

        /// <summary>
        /// Expects the reader to sit just after a header, and appends the second word of each line
        /// until tot_bins lines are read or the stream ends.
        /// </summary>
        public static void read_beam_par(StreamReader rd, int tot_bins, ref List<double> par_data)
        {
            int p = 0;
            while (rd.Peek() != -1)
            {
                string line = rd.ReadLine();
                string[] words = line.Split(' ');
                par_data.Add(Convert.ToDouble(words[1]));
                p++;
                if (p == tot_bins) break;
            }
        }

        public static void calc_average_beam_par(ref List<double> out_par, List<double> par1, List<double> par2, int ping, int start_ping, int stop_ping, int tot_bins)
        {

            // r is the ping's fraction of the way from start_ping to stop_ping, so par2 gets full
            // weight at start_ping and par1 at stop_ping.
            double r = (Convert.ToDouble(ping) - start_ping) / (Convert.ToDouble(stop_ping) - start_ping);
            for (int p = 0; p < tot_bins; p++)
            {
                // A gain of exactly 1 marks an empty bin, so the other block's value is used alone
                // instead of being pulled toward 1.
                if (par2[p] == 1)
                {
                    out_par.Add(par1[p]);
                }
                else if (par1[p] == 1)
                {
                    out_par.Add(par2[p]);
                }
                else
                {
                    // Linear blend; for example par1=1.2, par2=0.8 and r=0.25 give
                    // 0.8+0.25*0.4=0.9.
                    out_par.Add(par2[p] + r * (par1[p] - par2[p]));
                }
            } 
        }


        /// <summary>
        /// The bin count comes from par.Count, so a 360-entry list gives the same half-degree bins
        /// as stack_amplitudes. The caller supplies sample_size and altitude, and results round
        /// with Math.Round's default ties-to-even.
        /// </summary>
        public static void apply_beam_calc(ref List<int> ss_data, bool do_port, List<double> par, int samples, double sample_size, double altitude, int ping)
        {
            try
            {
            double angle = 0;
            for (int smp = 0; smp < samples; smp++)
            {
                int samp = smp;
                int bin = 0;
                if (do_port)
                {
                    samp = samples - smp;
                    angle = sidescan_misc.conversion_values.rad_to_deg * Math.Atan(sample_size * samp / altitude);
                    bin = (int)((angle_max - angle) / (angle_max * 2.0 / par.Count));
                }
                else
                {
                    angle = sidescan_misc.conversion_values.rad_to_deg * Math.Atan(sample_size * samp / altitude);
                    bin = (int)((angle + angle_max) / (angle_max * 2.0 / par.Count));
                }

                ss_data[smp] = Convert.ToInt32(Math.Round(ss_data[smp] * par[bin], 0));
            }
            }
            catch
            {
                MessageBox.Show("Failed to apply beam cal");
            }
        }


        public static void apply_beam_calc2(ref int[] ss_data, bool do_port, StreamReader rd, int samples, double sample_size, double altitude, int ping)
        {
            double[] par = new double[num_bins];
            double[] par2 = new double[num_bins];

            int ping_start1 = -1;
            int ping_start2 = -1;
            int ping_end1 = 0;
            int tot_bin = 0;
            // Rewinds the file; the StreamReader buffer must be discarded too, or text buffered
            // from the old position would still be read.
            rd.BaseStream.Seek(0, SeekOrigin.Begin);
            rd.DiscardBufferedData();

            while (rd.Peek() != -1)
            {
                string line = rd.ReadLine();
                if (line.StartsWith("#"))
                {
                    // The check runs on reaching the next header, against the block just read, so
                    // breaking leaves par holding the block whose range contains ping. If no block
                    // matches, the loop runs to the end and the last block's values are used.
                    if (ping >= ping_start1 && ping <= ping_end1) break;
                    string[] words = line.Split(' ');
                    if (ping_start1 == -1)
                    {
                        ping_start1 = Convert.ToInt32(words[1]);
                        ping_end1 = Convert.ToInt32(words[2]);
                    } 
                    else
                    {
                        ping_start1 = Convert.ToInt32(words[1]);
                        ping_end1 = Convert.ToInt32(words[2]);
                        ping_start2 = Convert.ToInt32(words[1]);
                    }
                    tot_bin = 0;
                }
                else
                {
                    string[] words = line.Split(' ');
                    if (ping_start2 == -1)
                    {
                        par[tot_bin] = Convert.ToDouble(words[1]);
                    } 
                    else
                    {
                        // From the second block on, par is pointed at par2 and the values are
                        // written there, so par always holds the latest block read.
                        par = par2;
                        par2[tot_bin] = Convert.ToDouble(words[1]);
                    }
                        
                    tot_bin++;
                }
            }

            double angle = 0;
            for (int smp = 0; smp < samples; smp++) {
                int samp = smp;
                int bin = 0;
                if (do_port){
                    samp = samples - smp;
                    angle = sidescan_misc.conversion_values.rad_to_deg * Math.Atan(sample_size * samp / altitude);
                    bin = (int)((angle_max - angle) / (angle_max * 2.0 / num_bins));
                } 
                else 
                {
                    angle = sidescan_misc.conversion_values.rad_to_deg * Math.Atan(sample_size * samp / altitude);
                    bin = (int)((angle + angle_max) / (angle_max * 2.0 / num_bins));
                }

                // Truncates toward zero rather than rounding as apply_beam_calc does, and bins use
                // num_bins rather than the file's bin count.
                ss_data[smp] = (int)(ss_data[smp] * par[bin]) ;
            }
        }


        /// <summary>
        /// The bins span -90 to +90 degrees, so 180/360 gives 0.5 degrees per bin.
        /// </summary>
        static int angle_max = 90;
        public static int num_bins = 360;

        /// <summary>
        /// Static initializers run in textual order, so num_bins is already 360 when these arrays
        /// are sized; changing num_bins later does not resize them.
        /// </summary>
        static int[] bin_cnt = new int[num_bins];
        static int[] bin_sum = new int[num_bins];
		
	}
}
