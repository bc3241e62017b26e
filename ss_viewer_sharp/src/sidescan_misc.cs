/*
 * Loads an XTF sidescan file in passes and turns its pings into an 8-bit image, with the shared
 * state held as static fields of one class. handle_file_load first runs read_xtf_file in stats
 * mode. That pass settles the channel view and the sample, range, amplitude, time and position
 * extents. It then sizes the main bitmap from them and runs a data pass that scales each ping into
 * a byte array. A beam pass instead stacks amplitudes and writes a gain set for each block of
 * pings, which a later data pass with beam correction reads back and blends. The status bar, label
 * and text box fields are used without null checks, so the form must assign them before any load.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using SidescanViewer;

//--------------USER MISC FUNCTIONS LISTED ALPHABETICALLY BY CLASS-----------------------------------------------
namespace ss_viewer_sharp {
	public static class sidescan_misc {
		//--------MISC DATA FOR UTILITIES------------
		public static int xtf_channel_view = -1;

		//--------MISC DATA FOR SIDESCAN QUERY---------
		public static bool query_mode = false;

		//--------MISC DATA FOR ZOOM COMMANDS---------
		public static byte zoom_type = 0;
		public static Point pan_pixel_pt = new Point(-1, -1);
		public static Point pan_coord_pt = new Point(-1, -1);
		public static Bitmap pan_image = null;

		//-----------FILE LOAD PROGRESS BAR---------
		public static ToolStripProgressBar load_status = null;
		public static ToolStripStatusLabel file_label = null;
		public static TextBox file_info_text = null;
		//-----------FILE LOAD's REDO_PING_FLAG-----
		public static ToolStripMenuItem load_ping_menu = null;
		public static ToolStripButton load_ping_button = null;


		//-----------BOTTOM PICK ARRAY--------------
		public static int[] bottom_pick_array;

		/// <summary>
		/// init_progress sets the range to 0..num_steps with a step of 1. read_xtf_file passes the
		/// file length, so do_progress_val can report the stream position as it is.
		/// </summary>
		public class sidescan_show_progress {
			public static void init_progress(int num_steps) {
				load_status.Minimum = 0;
				load_status.Maximum = num_steps;
				load_status.Value = 0;
				load_status.Step = 1;
				// DoEvents handles pending window messages so the bar repaints while loading runs
				// on the UI thread; other user input can also run in the middle of a load.
				Application.DoEvents();
			}
			public static void do_progress() {
				load_status.PerformStep();
				Application.DoEvents();
			}
			public static void do_progress_val(int val) {
				load_status.Value = val;
				Application.DoEvents();
			}
			public static void end_progress() {
				load_status.Value = 0;
				Application.DoEvents();
			}
		};

		/// <summary>
		/// Application.Run blocks this thread in a message loop until the splash form closes.
		/// </summary>
		public static void DoSplash() {
			splash sstart = new splash();
			Application.Run(sstart);
		}

		//--------USER UTILITIES--------------------------------------------------------------
		public static void show_file_load_info(byte load_flag, string filename) {
			switch (load_flag) {
				case ss_defines.LOAD_STATS:
					file_label.Text = "Extracting stats for: " + filename;
					break;
				case ss_defines.LOAD_DATA:
					file_label.Text = "Loading bitmap data for: " + filename;
					break;
				case ss_defines.LOAD_TIME_MAP:
					file_label.Text = "Loading navigation for: " + filename;
					break;
				default:
					file_label.Text = "";
					break;
			}
		}

		/// <summary>
		/// Reads the file header and then the channel headers, which leaves the reader at the first
		/// record. Any failure or exception gives false, and only the two header failures show a
		/// message.
		/// </summary>
		public static bool read_xtf_header(BinaryReader br, ref read_xtf xtf_read) {
			try {
				if (!xtf_read.read_xtf_file_header(br)) {
					MessageBox.Show("Not an XTF File");
					return false;
				}
				if (!xtf_read.read_xtf_channel_headers(br)) {
					MessageBox.Show("Failed to read Channel Headers");
					return false;
				}
				return true;
			}
			catch { return false;}
		}

		/// <summary>
		/// Counts channel types from the file header and rejects the file when num_port and
		/// num_star differ. With more than two channels and no view chosen yet, it asks through the
		/// channel dialog. Otherwise one channel gives XTF_SSPLOT and any other count gives
		/// XTF_DOBOTH.
		/// </summary>
		public static bool handle_xtf_channels() {
			int num_sidescan = 0;
			int num_port = 0;
			int num_star = 0;

			for (int i = 0; i < xtf_fileheader.NumberOfSonarChannels; i++) {
				if (xtf_fileheader.TypeOfChannel[i] == ss_defines.XTF_TYPE_SIDESCAN) {
					num_sidescan++;
				}
				if (xtf_fileheader.TypeOfChannel[i] == ss_defines.XTF_TYPE_PORT) {
					num_port++;
				}
				if (xtf_fileheader.TypeOfChannel[i] == 2) {
					num_star++;
				}
			}

			if (num_port != num_star) {
				MessageBox.Show("Number of port channels does not equal number of starbord channels");
				return false;
			}
			else if (xtf_fileheader.NumberOfSonarChannels > 2 && xtf_channel_view == ss_defines.XTF_NOTDEFINED) {
				bool ss3 = true;  //3rd beam angle channel
				bool ss2 = true;  //2nd beam angle channel
				bool ss0 = true;  //normal ss channel

				if (num_sidescan == 0) { //no sidescan channel, NO SIDESCAN
					ss0 = false;
				}
				if (num_sidescan > 0 && xtf_fileheader.NumberOfSonarChannels == 3) { //3 channel beam angle, NO SIDESCAN
					ss2 = false;
				}

				// Set before the dialog opens, so a dialog that changes nothing leaves XTF_DOBOTH
				// in place.
				xtf_channel_view = ss_defines.XTF_DOBOTH;

				Form cd = new channel_dialog(ss3, ss2, ss0);
				cd.ShowDialog();
			}
			else if (xtf_fileheader.NumberOfSonarChannels == 1) { // only 1 channel SIDESCAN
				xtf_channel_view = ss_defines.XTF_SSPLOT;
			}
			else {
				xtf_channel_view = ss_defines.XTF_DOBOTH; // only 2 channels BEAMANGLE
			}
			return true;
		}


		/// <summary>
		/// Parses one record after its magic. For sonar and hidden sonar records it reads the ping
		/// header and each channel header, reads the samples of the channels the view wants into
		/// the port or starboard list, seeks past the other channels, then skips what is left of
		/// the record. is_sonar is true only for plain sonar records. sample_out keeps the last
		/// channel's sample count.
		/// </summary>
		public static bool parse_xtf_ping_data(BinaryReader br, read_xtf xtf_read, byte record_type,
							bool skip_read, ref System.Collections.Generic.List<int> ss_data_port,
							ref System.Collections.Generic.List<int> ss_data_starboard,
							ref int sample_out, ref bool is_sonar) {

			int bytes_left = 0;
			uint skip;

			is_sonar = false;

			if (record_type == xtf_defines.XTF_HEADER_SONAR || record_type == xtf_defines.XTF_HEADER_HIDDEN_SONAR) {
				if (!xtf_read.read_xtf_ping_header(br)) {
					MessageBox.Show("Failed to read ping header");
					return false;
				}
				if (record_type == xtf_defines.XTF_HEADER_SONAR) {
					is_sonar = true;
				}
				// bytes_left is what remains of the record after its 256-byte ping header; each
				// channel then takes off its header and sample bytes. A record of 8500 bytes
				// leaves 8244 here.
				bytes_left = (int)xtf_ping_header.NumBytesThisRecord - 256;
				for (int i = 0; i < xtf_ping_header.NumChansToFollow; i++) {
					if (!xtf_read.read_xtf_ping_channel_header(br)) {
						MessageBox.Show("Failed to read ping channel header");
						return false;
					}
					sample_out = (int)xtf_ping_channel_header.NumSamples;
					// A zero sample count in the channel header falls back to the file header's
					// Reserved entry for that channel index.
					if (sample_out == 0) {
						sample_out = (int)xtf_fileheader.Reserved[i];
					}
					sidescan_info.bytes_per_sample = (byte)xtf_fileheader.BytesPerSample[i];
					// skip is the channel's sample bytes; 2000 samples at 2 bytes each give 4000.
					skip = (uint)(sample_out*sidescan_info.bytes_per_sample);
					bytes_left -= (int)ss_defines.XTF_PING_CHANNEL_HEADER_BYTES;
					// A channel is read in three cases: sidescan view, a sonar record, reading not
					// skipped and a sidescan channel; DOBOTH view with a non-sidescan channel
					// among the first two; ANGLEPLOT view with a non-sidescan channel past the
					// second. The last two cases also hold for hidden sonar records and when
					// skip_read is set.
					if ((is_sonar && !skip_read && xtf_channel_view == ss_defines.XTF_SSPLOT && 
						xtf_fileheader.TypeOfChannel[i] == ss_defines.XTF_TYPE_SIDESCAN) ||
						(xtf_channel_view == ss_defines.XTF_DOBOTH && 
						xtf_fileheader.TypeOfChannel[i] != ss_defines.XTF_TYPE_SIDESCAN && i < 2) ||
						(xtf_channel_view == ss_defines.XTF_ANGLEPLOT && 
						xtf_fileheader.TypeOfChannel[i] != ss_defines.XTF_TYPE_SIDESCAN && i > 1)) {
						// Port-type channels fill the port list, and every other channel that is
						// read, a sidescan channel among them, fills the starboard list.
						if (xtf_fileheader.TypeOfChannel[i] == ss_defines.XTF_TYPE_PORT) {
							if (!xtf_read.read_xtf_ping_data2(br, (uint)sample_out, sidescan_info.bytes_per_sample, ref ss_data_port)) {
								return false;
							}
						}
						else {
							if (!xtf_read.read_xtf_ping_data2(br, (uint)sample_out, sidescan_info.bytes_per_sample, ref ss_data_starboard)) {
								return false;
							}
						}
					}
					else {
						br.BaseStream.Seek(skip, SeekOrigin.Current);
					}
					bytes_left -= (int)skip;
				}
				// A negative remainder means the channel headers claimed more bytes than the
				// record size gave.
				if (bytes_left < 0) {
					MessageBox.Show("Overshoot in data read -- corrupt file?");
					return false;
				}
				if (bytes_left > 0) {
					br.BaseStream.Seek(bytes_left, SeekOrigin.Current);
				} 
			}
			else {
				// Any other record is passed over by a fixed 64-byte seek from where the magic
				// check left the stream.
				br.BaseStream.Seek(64, SeekOrigin.Current);
			}
			return true;
		}

		/// <summary>
		/// Runs one pass over the file, chosen by do_flag. LOAD_STATS gathers extents and
		/// LOAD_TIME_MAP reads headers without sample data. LOAD_DATA and LOAD_PINGS fill the image
		/// array for pings from start_ping up to stop_ping, and LOAD_BEAM writes gain blocks of
		/// ping_beams pings. Only records that pass the magic check are parsed. A failed record
		/// ends the loop, but the pass still completes with what it read and returns true.
		/// </summary>
		public static bool read_xtf_file(string filename, byte do_flag, int ping_beams) {

			byte 			record_type = 255;

			bool			skip_read;
			bool			is_sonar = false;

			int				pings = 0;
			int				pingcount = 0;
			int				samples_out = 0;

			System.Collections.Generic.List<int>		ss_data_port = null;
			System.Collections.Generic.List<int>		ss_data_starboard = null;

			// LOAD_BEAM writes a gain set for each block of ping_beams pings; a data pass with
			// beam correction reads them back, the block a ping is in and the next one.
			FileStream		fs = null;
			StreamWriter	beam_writer = null;
			StreamReader	beam_reader = null;
			int				block_first = 0;
			int				beam_start = 0, beam_stop = 0, next_start = 0, next_stop = 0, beam_bins = 0;
			bool			have_next = false;
			System.Collections.Generic.List<double>	beam_par = new System.Collections.Generic.List<double>();
			System.Collections.Generic.List<double>	beam_next = new System.Collections.Generic.List<double>();
			System.Collections.Generic.List<double>	beam_gain = new System.Collections.Generic.List<double>();

			try {
				sidescan_info.filename = filename;

				fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
				BinaryReader	br = new BinaryReader(fs);
				read_xtf		xtf_read = new read_xtf();

				show_file_load_info(do_flag, filename);
				// Only the stats pass clears the view, so handle_xtf_channels chooses it again;
				// the data passes reuse the view it settled.
				if (do_flag == ss_defines.LOAD_STATS) {
					xtf_channel_view = ss_defines.XTF_NOTDEFINED;
				}

				//------------Handle user request for number of pings to display--------
				if (do_flag == ss_defines.LOAD_DATA && sidescan_info.pings > sidescan_info.pings_displayed) {
					//----------Put dialog in to enter number of pings to display in native--------
					pings_displayed_chooser pdc  = new pings_displayed_chooser();
					DialogResult pdr = pdc.ShowDialog();
					if (pdr != DialogResult.OK) {
						return false;
					}
					// Load Pings is for a file whose window was chosen; a cancelled open leaves it off.
					load_ping_button.Enabled = true;
					load_ping_menu.Enabled = true;
				}

				//------------Make ping array and bottom pick array --------
				byte[] ss_data = null;
				if (do_flag == ss_defines.LOAD_DATA || do_flag == ss_defines.LOAD_PINGS) {
					// One byte per sample for each displayed ping, samples_max wide; 1000 samples
					// and 500 pings give 500000 bytes.
					ss_data = new byte[sidescan_info.samples_max * sidescan_info.pings_displayed];
					for (int i=0; i<(sidescan_info.samples_max*sidescan_info.pings_displayed); i++) {
						ss_data[i] = 0;
					}
					bottom_pick_array = new int[sidescan_info.pings_displayed];
					if (sidescan_map.beam_correct) {
						if (!sidescan_cal_beam.open_beam_file(filename, ref beam_reader)) {
							return false;
						}
						// Beam correction keeps two blocks loaded: the current one in beam_par and
						// the next in beam_next. have_next turns false once the .beam file runs
						// out.
						read_beam_block(beam_reader, ref beam_start, ref beam_stop, ref beam_bins, ref beam_par);
						have_next = read_beam_block(beam_reader, ref next_start, ref next_stop, ref beam_bins, ref beam_next);
					}
				}
				if (do_flag == ss_defines.LOAD_BEAM) {
					sidescan_cal_beam.init_beam_file(filename, ref beam_writer);
				}
				
				// Progress is counted in bytes, so the bar follows the stream position and not the
				// ping count.
				sidescan_show_progress.init_progress((int)fs.Length);
				
				if (!read_xtf_header(br, ref xtf_read)) return false;

				// Data passes skip the channel check and rely on the view the stats pass left
				// behind.
				if (do_flag != ss_defines.LOAD_DATA && do_flag != ss_defines.LOAD_PINGS &&
					(!handle_xtf_channels())) return false;

				while (br.BaseStream.Position < fs.Length) {
					if (xtf_read.read_xtf_check_magic(br, ref record_type)) {

						skip_read = false;

						if (do_flag == ss_defines.LOAD_TIME_MAP) {
							skip_read = true;
						}

						// New lists for each record, so each ping's samples start empty.
						ss_data_port = new System.Collections.Generic.List<int>();
						ss_data_starboard = new System.Collections.Generic.List<int>();
	
						if (!parse_xtf_ping_data(br, xtf_read, record_type,
								skip_read, ref ss_data_port, ref ss_data_starboard,
								ref samples_out, ref is_sonar)) {
							// The failure is only logged. The loop ends and the pass goes on to
							// build from the pings already read.
							Console.WriteLine("DEV -- failed ping read");
							break;
						}

						if (is_sonar) {
							if (do_flag == ss_defines.LOAD_STATS || do_flag == ss_defines.LOAD_TIME_MAP) {
								update_xtf_stats(pingcount, samples_out, ss_data_port, ss_data_starboard);
							}

							if (do_flag == ss_defines.LOAD_DATA || do_flag == ss_defines.LOAD_PINGS) {
								// Only pings inside the window are stored. pings counts the stored
								// ones and is the row index, while pingcount numbers every sonar
								// ping in the file.
								if (pingcount >= sidescan_draw_image.start_ping && 
									pingcount < sidescan_draw_image.stop_ping) {

									// The pick uses the altitude of this ping and the slant range
									// of the last channel header read for it.
									fish_altitude_to_pixel(xtf_ping_header.SensorPrimaryAltitude,
												xtf_ping_channel_header.SlantRange, samples_out,
												ref bottom_pick_array[pings]);
									if (sidescan_map.beam_correct) {
										// Moves forward while the ping lies past the current
										// block's stop. With blocks 0-99, 100-199 and 200-299,
										// ping 150 makes the second block current and reads the
										// third as next.
										while (have_next && pingcount > beam_stop) {
											beam_start = next_start;
											beam_stop = next_stop;
											beam_par.Clear();
											sidescan_cal_beam.copy_beam_par(beam_next, ref beam_par, beam_bins);
											beam_next.Clear();
											have_next = read_beam_block(beam_reader, ref next_start, ref next_stop, ref beam_bins, ref beam_next);
										}
										// From the block's own set at its start to the next block's set
										// at that block's stop; the last block stands alone.
										beam_gain.Clear();
										if (have_next) {
											sidescan_cal_beam.calc_average_beam_par(ref beam_gain, beam_next, beam_par, pingcount, beam_start, next_stop, beam_bins);
										}
										else {
											sidescan_cal_beam.copy_beam_par(beam_par, ref beam_gain, beam_bins);
										}
										double altitude = xtf_ping_header.SensorPrimaryAltitude;
										// sample_size is the horizontal range per sample. A slant
										// range of 100 and an altitude of 60 give 80, so 800
										// samples are 0.1 each.
										double sample_size = System.Math.Sqrt(xtf_ping_channel_header.SlantRange * xtf_ping_channel_header.SlantRange -
													altitude * altitude) / samples_out;
										if (ss_data_port.Count > 0) {
											sidescan_cal_beam.apply_beam_calc(ref ss_data_port, true, beam_gain, ss_data_port.Count, sample_size, altitude, pingcount);
										}
										if (ss_data_starboard.Count > 0) {
											sidescan_cal_beam.apply_beam_calc(ref ss_data_starboard, false, beam_gain, ss_data_starboard.Count, sample_size, altitude, pingcount);
										}
									}
									// The bottom pick is where the ground starts in each side's samples.
									if (sidescan_map.slant_correct) {
										if (ss_data_port.Count > 0) {
											slant_correct.apply_slant_channel(true, bottom_pick_array[pings], ss_data_port.Count, ref ss_data_port);
										}
										if (ss_data_starboard.Count > 0) {
											slant_correct.apply_slant_channel(false, bottom_pick_array[pings], ss_data_starboard.Count, ref ss_data_starboard);
										}
									}
									// Two-sided views pass twice samples_out as the width, one
									// share for each side.
									if (xtf_channel_view == ss_defines.XTF_SSPLOT) {
										fill_byte_array(ref ss_data, pings, samples_out, ss_data_port, ss_data_starboard);
									}
									else {
										fill_byte_array(ref ss_data, pings, samples_out*2, ss_data_port, ss_data_starboard);
									}
									pings++;
								}
							}
							if (do_flag == ss_defines.LOAD_BEAM) {
								sidescan_cal_beam.stack_amplitudes(ss_data_port, ss_data_starboard, samples_out);
								// A block closes after ping_beams pings. With 100, the first block
								// closes at pingcount 99 and the next starts at 100. A ping_beams
								// of 0 never matches, so only the tail block below gets written.
								if (pingcount + 1 - block_first == ping_beams) {
									sidescan_cal_beam.compute_beam_pattern(0.0, block_first, pingcount, beam_writer);
									block_first = pingcount + 1;
								}
							}
							pingcount++;
							// Reports the stream position, which suits the byte range set by
							// init_progress.
							sidescan_show_progress.do_progress_val((int)br.BaseStream.Position);
						}
					}
				}
				br.Close();
				sidescan_show_progress.end_progress();
				if (do_flag == ss_defines.LOAD_BEAM) {
					// The last block may be shorter than ping_beams.
					if (pingcount > block_first) {
						sidescan_cal_beam.compute_beam_pattern(0.0, block_first, pingcount - 1, beam_writer);
					}
				}

				if (do_flag == ss_defines.LOAD_DATA || do_flag == ss_defines.LOAD_PINGS ) {
					// Hands the filled array to the image code along with the number of stored
					// pings and the last ping's sample count.
					sidescan_draw_image.create_bitmap_data(ss_data, pings, samples_out);
				}
				show_file_load_info(ss_defines.LOAD_NONE, filename);
				return true;
			}
			catch (Exception e) {
		  		MessageBox.Show("Unable to open sidescan file.\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		  		show_file_load_info(ss_defines.LOAD_NONE, filename);
				return false;
			}
			finally {
				// The early returns and a failure let go of the files too.
				if (fs != null) fs.Close();
				if (beam_writer != null) beam_writer.Close();
				if (beam_reader != null) beam_reader.Close();
			}
		}

		/// <summary>
		/// Folds one ping into sidescan_info. Ping 0 seeds every extent and later pings widen them.
		/// mult doubles the sample count for two-sided views. The horizontal range is sqrt(slant² −
		/// altitude²): a slant range of 100 and an altitude of 60 give 80.
		/// </summary>
		public static void update_xtf_stats(int ping_cnt, int samples_data,
				System.Collections.Generic.List<int> ss_data_port, System.Collections.Generic.List<int> ss_data_stbd) {

			int mult = 2;
			double horizontal_range = System.Math.Sqrt((xtf_ping_channel_header.SlantRange *
									xtf_ping_channel_header.SlantRange) -
									(xtf_ping_header.SensorPrimaryAltitude *
									xtf_ping_header.SensorPrimaryAltitude));
			if (xtf_channel_view == ss_defines.XTF_SSPLOT) {
				mult = 1;
			}

			if (ping_cnt == 0) {
				// The amplitude range starts afresh from this file's samples, on whichever side.
				sidescan_info.amp_min = int.MaxValue;
				sidescan_info.amp_max = int.MinValue;
				sidescan_info.range_max = horizontal_range;
				sidescan_info.range_min = horizontal_range;
				sidescan_info.samples_max = samples_data*mult;
				sidescan_info.samples_min = samples_data*mult;
				sidescan_info.time_start = new DateTime(
								xtf_ping_header.Year,
								xtf_ping_header.Month,
								xtf_ping_header.Day,
								xtf_ping_header.Hour,
								xtf_ping_header.Minute,
								xtf_ping_header.Second);
				sidescan_info.nav_units = (byte)xtf_fileheader.NavUnits;
				sidescan_info.min_latitude = sidescan_info.max_latitude = 
								xtf_ping_header.SensorYcoordinate;
				sidescan_info.min_longitude = sidescan_info.max_longitude = 
								xtf_ping_header.SensorXcoordinate;
			}
			else {
				if (samples_data*mult < sidescan_info.samples_min) sidescan_info.samples_min = samples_data*mult;
				if (samples_data*mult > sidescan_info.samples_max) sidescan_info.samples_max = samples_data*mult;
				if (horizontal_range < sidescan_info.range_min) sidescan_info.range_min = horizontal_range;
				if (horizontal_range > sidescan_info.range_max) sidescan_info.range_max = horizontal_range;
				if (xtf_ping_header.SensorYcoordinate > 
							sidescan_info.max_latitude) 
						sidescan_info.max_latitude =  xtf_ping_header.SensorYcoordinate;
				if (xtf_ping_header.SensorYcoordinate < 
							sidescan_info.min_latitude) 
						sidescan_info.min_latitude =  xtf_ping_header.SensorYcoordinate;
				if (xtf_ping_header.SensorXcoordinate > 
							sidescan_info.max_longitude) 
						sidescan_info.max_longitude = xtf_ping_header.SensorXcoordinate;
				if (xtf_ping_header.SensorXcoordinate < 
							sidescan_info.min_longitude) 
						sidescan_info.min_longitude = xtf_ping_header.SensorXcoordinate;
			}

			for (int i=0; i<ss_data_port.Count; i++) {
				// The first port sample of ping 0 seeds both amplitude ends. When there are no
				// port samples, the int.MaxValue and int.MinValue seeds let the starboard loop set
				// them.
				if (ping_cnt == 0 && i == 0) {
					sidescan_info.amp_min = sidescan_info.amp_max = ss_data_port[i];
				}
				else {
					if (ss_data_port[i] < sidescan_info.amp_min) sidescan_info.amp_min = ss_data_port[i];
					if (ss_data_port[i] > sidescan_info.amp_max) sidescan_info.amp_max = ss_data_port[i];
				}
			}
			for (int i=0; i<ss_data_stbd.Count; i++) {
				if (ss_data_stbd[i] < sidescan_info.amp_min) sidescan_info.amp_min = ss_data_stbd[i];
				if (ss_data_stbd[i] > sidescan_info.amp_max) sidescan_info.amp_max = ss_data_stbd[i];
			}
			// After the last ping, pings holds the file's total. pings_displayed is capped to the
			// window, so 5000 pings with a window of 0 to 2000 display 2000.
			sidescan_info.pings = ping_cnt + 1;
			sidescan_info.pings_displayed = sidescan_info.pings;
			if (sidescan_info.pings_displayed > (sidescan_draw_image.stop_ping - sidescan_draw_image.start_ping)) {
				sidescan_info.pings_displayed = sidescan_draw_image.stop_ping - sidescan_draw_image.start_ping;
			}
			sidescan_info.time_stop = new DateTime(
							xtf_ping_header.Year,
							xtf_ping_header.Month,
							xtf_ping_header.Day,
							xtf_ping_header.Hour,
							xtf_ping_header.Minute,
							xtf_ping_header.Second);

			if (xtf_channel_view == ss_defines.XTF_SSPLOT) {
				// Sets samples from samples_max, halving it in the sidescan view and taking it
				// whole otherwise.
				sidescan_info.samples = sidescan_info.samples_max/2;
			}
			else {
				sidescan_info.samples = sidescan_info.samples_max;
			}
		}

		/// <summary>
		/// Writes ping number ping to row pings_displayed−ping−1, so the first stored ping lands on
		/// the last row. Each sample is scaled from amp_min..amp_max to 0..255: with a range of
		/// 0..1000, a sample of 500 becomes 127. Two-sided views right-align the port samples
		/// against the row's middle. With samples_max 2000 and 800 port samples, the port samples
		/// start at 200, and the starboard samples start at 1000.
		/// </summary>
		public static void fill_byte_array(ref byte[] byte_array, int ping, int samples_data,
				System.Collections.Generic.List<int> ss_data_port, System.Collections.Generic.List<int> ss_data_stbd) {
			int offset = 0;

			int ping_offset = sidescan_info.pings_displayed-ping-1;

			if (xtf_channel_view != ss_defines.XTF_SSPLOT) {
				offset = sidescan_info.samples_max/2 - ss_data_port.Count;
				for (int i = 0; i < ss_data_port.Count; i++) {
					byte_array[i + offset  + (ping_offset*sidescan_info.samples_max)] = 
						(byte)((((double)ss_data_port[i] - sidescan_info.amp_min)/
						((double)sidescan_info.amp_max - sidescan_info.amp_min))*255.0);
				}
			}
			// In the sidescan view the single channel, held in the starboard list, starts at the
			// row's first byte.
			if (xtf_channel_view == ss_defines.XTF_SSPLOT) {
				offset = 0;
			}
			else {
				offset = sidescan_info.samples_max/2;
			}
			for (int i = 0; i < ss_data_stbd.Count; i++) {
				byte_array[i + offset + (ping_offset*sidescan_info.samples_max)] = 
					(byte)((((double)ss_data_stbd[i] - sidescan_info.amp_min)/
					((double)sidescan_info.amp_max - sidescan_info.amp_min))*255.0);
			}
		}

		//--------USER UTILITIES--------------------------	
		public static void init_sidescan_info() {
			xtf_channel_view = ss_defines.XTF_NOTDEFINED;
			sidescan_draw_image.start_ping = 0;
			sidescan_draw_image.stop_ping = sidescan_draw_image.start_ping + ss_viewer_sharp.Properties.Settings.Default.Display_Pings;
			load_ping_button.Enabled = false;
			load_ping_menu.Enabled = false;

			if (sidescan_draw_image.main_bitmap != null) {
				sidescan_draw_image.main_bitmap.Dispose();
				sidescan_draw_image.main_bitmap = null;
			}
			if (sidescan_draw_image.sidescan_image_pbox.Image != null) {
				Graphics g = Graphics.FromImage(sidescan_draw_image.sidescan_image_pbox.Image);
				g.Clear(System.Drawing.Color.White);
				g.Dispose();
			}
			sidescan_draw_image.sidescan_image_pbox.Invalidate(new Rectangle(0, 0, sidescan_draw_image.sidescan_image_pbox.Width, 
					sidescan_draw_image.sidescan_image_pbox.Height));

			if (sidescan_draw_image.sidescan_thumb_pbox.Image != null) {
				Graphics g = Graphics.FromImage(sidescan_draw_image.sidescan_thumb_pbox.Image);
				g.Clear(System.Drawing.Color.White);
				g.Dispose();
			}
			sidescan_draw_image.sidescan_thumb_pbox.Invalidate(new Rectangle(0, 0, sidescan_draw_image.sidescan_image_pbox.Width, 
					sidescan_draw_image.sidescan_image_pbox.Height));

			file_label.Text = "";

			sidescan_draw_image.expose_sidescan_image();
			sidescan_draw_image.sidescan_image_pbox.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Reads the next block's header and gain set from a .beam file, false at its end.
		/// </summary>
		static bool read_beam_block(StreamReader rd, ref int start_ping, ref int stop_ping, ref int tot_bins,
				ref System.Collections.Generic.List<double> par) {
			// Peek returns −1 at end of stream. Otherwise the block header comes first, and its
			// tot_bins sets how many gains are read next.
			if (rd.Peek() == -1) return false;
			sidescan_cal_beam.read_beam_par_info(rd, ref start_ping, ref stop_ping, ref tot_bins);
			sidescan_cal_beam.read_beam_par(rd, tot_bins, ref par);
			return true;
		}

		//--------OPEN SAVED USER FILE-------------------------------------------------------------
		public static bool handle_file_load(string filename, bool do_slant, bool do_beam) {
			// The data passes, a Load Pings reload among them, correct as these flags say.
			sidescan_map.slant_correct = do_slant;
			sidescan_map.beam_correct = do_beam;
			init_sidescan_info();
			if (!read_xtf_file(filename, ss_defines.LOAD_STATS, 0)) {
				init_sidescan_info();
				return false;
			}
			
			if (xtf_channel_view == ss_defines.XTF_SSPLOT) {
				// In the sidescan view the bitmap is pings wide and samples tall; other views put
				// the pings down the rows.
				sidescan_draw_image.main_bitmap = new Bitmap(sidescan_info.pings_displayed, 
						sidescan_info.samples_max, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
			}
			else {
				sidescan_draw_image.main_bitmap = new Bitmap(sidescan_info.samples_max, 
						sidescan_info.pings_displayed, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
			}
			// The old views are disposed before they are replaced.
			if (sidescan_draw_image.sidescan_image_pbox.BackgroundImage != null) {
				sidescan_draw_image.sidescan_image_pbox.BackgroundImage.Dispose();
			}
			if (sidescan_draw_image.sidescan_image_pbox.Image != null) {
				sidescan_draw_image.sidescan_image_pbox.Image.Dispose();
			}
			// Small placeholder bitmaps stand in for the disposed images until the data pass
			// draws.
			Bitmap bg_bitmap = new Bitmap(100, 100);
			sidescan_draw_image.sidescan_image_pbox.BackgroundImage = bg_bitmap;
			Bitmap c_bitmap = new Bitmap(100, 100);
			sidescan_draw_image.sidescan_image_pbox.Image = c_bitmap;

			if (!read_xtf_file(filename, ss_defines.LOAD_DATA, 0)) {
		 		return false;
			}

			if (sidescan_draw_image.sidescan_thumb_pbox.BackgroundImage != null) {
				sidescan_draw_image.sidescan_thumb_pbox.BackgroundImage.Dispose();
			}
			try {
				Bitmap sm_bitmap;
				// The thumbnail is main_bitmap resized to the thumb box. If resizing throws, the
				// error is only logged and the load goes on.
				sm_bitmap = new Bitmap(sidescan_draw_image.main_bitmap, new Size(
									sidescan_draw_image.sidescan_thumb_pbox.Width,
									sidescan_draw_image.sidescan_thumb_pbox.Height));

				sidescan_draw_image.sidescan_thumb_pbox.BackgroundImage = sm_bitmap;

			}
			catch (Exception e) {
				Console.WriteLine("DEV -- got exception {0}", e.Message);
			}

			sidescan_draw_image.zoom_box_x1 = 0;
			sidescan_draw_image.zoom_box_x2 = sidescan_draw_image.main_bitmap.Width;
			sidescan_draw_image.zoom_box_y2 = sidescan_draw_image.main_bitmap.Height;
			// When the picture box is shorter than the bitmap, the zoom box covers the bottom
			// rows. With 2000 rows and a height of 600, y1 is 1400.
			if (sidescan_draw_image.sidescan_image_pbox.Height < sidescan_draw_image.main_bitmap.Height) {
				sidescan_draw_image.zoom_box_y1 = sidescan_draw_image.zoom_box_y2 - sidescan_draw_image.sidescan_image_pbox.Height;
			}
			else {
				sidescan_draw_image.zoom_box_y1 = 0;
			}
 
			sidescan_draw_image.expose_thumb_image();
			sidescan_draw_image.expose_sidescan_image();
			sidescan_drawing.ss_color_gamma = 1.0;
			sidescan_drawing.ss_color_invert = false;
			sidescan_drawing.ss_color_equalize = false;
			sidescan_drawing.make_color_pallete(sidescan_drawing.ss_color_table, sidescan_drawing.ss_color_invert);
			sidescan_draw_image.draw_thumb_zoom_box();
			print_file_info();

			return true;
		}

		//-------------GENERAL INFO PRINTING-------------------
		public static void print_file_info() {
			file_label.Text = "File: " + sidescan_info.filename;
			
			file_info_text.Text = "";
			file_info_text.AppendText("Name: " + sidescan_info.filename);
			file_info_text.AppendText("\r\nPings: " + sidescan_info.pings);
			// The window line shows only when part of the file is displayed.
			if (sidescan_info.pings_displayed < sidescan_info.pings) {
				file_info_text.AppendText("\r\nPings Displayed: " + sidescan_draw_image.start_ping);
				file_info_text.AppendText(" to " + sidescan_draw_image.stop_ping);
			}
			file_info_text.AppendText("\r\nSamples: " + sidescan_info.samples_max);
			file_info_text.AppendText("\r\nRange (m): " + (string.Format("{0:f2}",sidescan_info.range_max)));
			file_info_text.AppendText("\r\nStart Time: " + sidescan_info.time_start);
			file_info_text.AppendText("\r\nStop Time: " + sidescan_info.time_stop);
			file_info_text.AppendText("\r\nWest: " + (string.Format("{0:f4}",sidescan_info.min_longitude)));
			file_info_text.AppendText("\r\nEast: " + (string.Format("{0:f4}",sidescan_info.max_longitude)));
			file_info_text.AppendText("\r\nSouth: " + (string.Format("{0:f4}",sidescan_info.min_latitude)));
			file_info_text.AppendText("\r\nNorth: " + (string.Format("{0:f4}",sidescan_info.max_latitude)));
			file_info_text.SelectionStart = 0;
			file_info_text.ScrollToCaret();
		}

		public static void fish_altitude_to_pixel(double fish_alt, double slant_range, int samples, ref int pixel) {
			// Bottom pick as a sample index, rounded up: an altitude of 20, a slant range of 100
			// and 1000 samples give 200; an altitude of 20.04 gives 200.4, which becomes 201.
			pixel = (int)(System.Math.Ceiling(fish_alt*samples/slant_range));
		}

		public class conversion_values {
			public static double deg_to_rad = System.Math.PI/180.0;          		
			public static double rad_to_deg = 180.0/System.Math.PI;          		
			public static double meter_to_feet = 3.28084;
			public static double feet_to_meter = 0.3048;
			public static double SECINYEAR = 31536000.0;
			public static double SECINDAY = 86400.0;
			public static double SECINHOUR = 3600.0;
			public static double SECINMINUTE = 60.0;
			public static int IMININHOUR = 60;
			/// <summary>
			/// Days in a non-leap year before each month, indexed from 0 for January; March at
			/// index 2 is 59.
			/// </summary>
			public static int[] yday = new int[] {0,31,59,90,120,151,181,212,243,273,304,334};
		}

		public class file_utilities {
			public static void remove_extension(string in_name, ref string out_name) {
				// Cuts at the last dot of the file name; a dot in a folder name is left, and a
				// name without a dot is returned unchanged.
				if (in_name.LastIndexOf('.') > in_name.LastIndexOfAny(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar })) { // last '.')
					out_name = in_name.Substring(0, in_name.LastIndexOf('.'));
				}
				else {
					out_name = in_name;
				}
			}

			/// <summary>
			/// Keeps the piece after the last backslash; "A\\b.xtf" gives "b.xtf". Only '\\'
			/// splits, so a name with no backslash, or with forward slashes, comes back whole.
			/// </summary>
			public static void get_basename(string in_name, ref string out_name) {
				string[] path = null;
				char[]  spliter  = {'\\'};

				path = in_name.Split(spliter);

				foreach(string retval in path) {
					out_name = retval;
				}
			}
		}
	}
}
