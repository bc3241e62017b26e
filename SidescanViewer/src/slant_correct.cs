/*
 * Remaps one ping's samples in place to undo slant range. A sample at slant distance r, with the
 * bottom first reached at slant_pixel, moves to horizontal distance sqrt(r² − slant_pixel²); in
 * most variants this is stretched so the far edge still reaches the last sample. Each method
 * copies the input aside, zeroes the caller's buffer, then rebuilds the buffer from the copy.
 * apply_slant_channel3, apply_slant_channel5 and apply_slant push each input sample forward over
 * the output cells it covers. apply_slant_channel and apply_slant_channel2 pull each output cell
 * from a computed input index.
 */
using System;
using System.Collections.Generic;
namespace SidescanViewer
{
    public class slant_correct
    {

     
        /// <summary>
        /// Forward fill with a stretch: scale_ratio = (samples+1)/sqrt(samples² − slant_pixel²)
        /// puts the farthest input at or just below output samples, so writes stay in the buffer.
        /// With samples 10 and slant_pixel 6, scale_ratio is 11/8 = 1.375. On starboard, i=7 gives
        /// ceil(3.606·1.375) = 5 and fills outputs 0–4 with input 6. i=8 gives 8 and fills 5–7 with
        /// input 7. i=9 gives 10 and fills 8–9 with input 8. If slant_pixel is samples or more,
        /// neither loop runs and the ping comes back all zero.
        /// </summary>
        public static void apply_slant_channel3(bool port_channel, int slant_pixel, int samples, ref Int32[] ss_data)
        {
            
            // ss_data must hold at least samples entries; only the first samples are copied and
            // cleared, and any output cell that no fill reaches stays 0.
            Int32[] data_before_corrections = new Int32[samples];
            Int32 last_data_value = 0;
            Int32 sample_skip = 0;
            Int32 test_samples = 0;
            Int32 out_index = 0;
            double res = 0.0;
            double scale_ratio = 1.0;
            for (int i = 0; i < samples; i++)
            {
                data_before_corrections[i] = ss_data[i];
                ss_data[i] = 0;
            }
            res = Math.Sqrt(samples * (double)samples - slant_pixel * (double)slant_pixel);
            scale_ratio = (samples+1)/res;
            if (port_channel)
            {

                out_index = samples - 1;
                // Port runs mirrored: the distance from the sonar is samples − 1 − i, so the first
                // sample handled sits at distance slant_pixel and fills from output samples − 1
                // downward.
                for (int i = samples - 1 - slant_pixel; i >= 0; i--)
                {

                    res = Math.Sqrt((samples-1-i)*(double)(samples-1-i) - (slant_pixel * (double)slant_pixel));
                    res = res * scale_ratio;
                    //make Int the upper length

                    test_samples = (Int32)Math.Ceiling(res);
                    // The first sample handled is the bottom itself, at horizontal distance 0, so
                    // nothing is written yet. Its value is held and written once the next sample
                    // shows how far it reaches.
                    if (i == samples - 1 - slant_pixel)
                    {
                        sample_skip = test_samples;
                        last_data_value = data_before_corrections[i];
                    }
                    else
                    {
                        // At i = 0 the distance is samples − 1, as on starboard, so the target
                        // stays at or below samples and the fill ends at output 0.
                        while (sample_skip < test_samples && out_index >= 0)
                        {
                            ss_data[out_index] = last_data_value;

                            out_index = out_index - 1;
                            sample_skip = sample_skip + 1;
                        }
                        // The while loop ends with sample_skip equal to test_samples, so out_index
                        // stays at samples − 1 − sample_skip here, just as it stays at sample_skip
                        // on starboard.
                        sample_skip = test_samples;
                        last_data_value = data_before_corrections[i];

                    }

                }
            }
            else
            {
                out_index = 0;
                for (int i = slant_pixel; i < samples; i++)
                {

                    res = Math.Sqrt(i*i - (slant_pixel * (double)slant_pixel));
                    res = res * scale_ratio;
                    //make Int the upper length
                    test_samples = (Int32)Math.Ceiling(res);
                    // Same start as the port branch: the bottom sample only seeds last_data_value.
                    if (i == slant_pixel)
                    {
                        sample_skip = test_samples;
                        last_data_value = data_before_corrections[i];
                    }
                    else
                    {
                        while (sample_skip < test_samples)
                        {
                            ss_data[out_index] = last_data_value;

                            out_index = out_index + 1;
                            sample_skip = sample_skip + 1;
                        }
                        sample_skip = test_samples;
                        last_data_value = data_before_corrections[i];

                    }
                }

            }

            return;
        }
        /// <summary>
        /// List variant with no stretch factor. On starboard each input fills outputs up to
        /// ceil(sqrt(i² − slant_pixel²)), so the result is shorter than the buffer and its tail
        /// stays 0. With samples 10 and slant_pixel 6: input 6 fills outputs 0–3, input 7 fills
        /// 4–5, input 8 fills 6, and outputs 7–9 stay 0. The port branch does no remapping: it
        /// keeps inputs 0 to samples − 2 − slant_pixel in place and zeroes the rest.
        /// </summary>
        public static void apply_slant_channel5(bool port_channel, int slant_pixel, int samples, ref List<Int32> ss_data)
        {

            List<Int32> data_before_corrections = new List<Int32>();
            Int32 last_data_value = 0;
            Int32 sample_skip = 0;
            Int32 test_samples = 0;
            Int32 out_index = 0;
            double res = 0.0;
            for (int i = 0; i < samples; i++)
            {
                data_before_corrections.Add(ss_data[i]);
                ss_data[i] = 0;
            }

            if (port_channel)
            {

                for (int i = samples - 1; i >= 0; i--)
                {

                    if (i >= (samples - 1 - slant_pixel)) ss_data[i] = 0;
                    else ss_data[i] = data_before_corrections[i];

                }
            }
            else
            {
                out_index = 0;
                for (int i = slant_pixel; i < samples; i++)
                {

                    res = Math.Sqrt(i*i - (slant_pixel * (double)slant_pixel));
                    //make Int the upper length
                    test_samples = (Int32)Math.Ceiling(res);
                    if (i == slant_pixel)
                    {
                        sample_skip = test_samples;
                        last_data_value = data_before_corrections[i];
                    }
                    else
                    {
                        while (sample_skip < test_samples)
                        {
                            ss_data[out_index] = last_data_value;

                            out_index = out_index + 1;
                            sample_skip = sample_skip + 1;
                        }
                        sample_skip = test_samples;
                        last_data_value = data_before_corrections[i];

                    }
                }

            }

            return;
        }

        /// <summary>
        /// Pull mapping with rounding. scale_ratio = sqrt(samples² − slant_pixel²)/samples, and
        /// output i takes input round(sqrt((i·scale_ratio)² + (slant_pixel+1)²)), clamped to
        /// 0…samples − 1, so every output cell is written once. With samples 10 and slant_pixel 6,
        /// scale_ratio is 0.8. Output 0 takes input 7, output 5 takes input round(sqrt(16+49)) = 8,
        /// and output 9 computes 10, which is clamped to 9. Math.Round sends exact halves to the
        /// even neighbour.
        /// </summary>
        public static void apply_slant_channel(bool port_channel, int slant_pixel, int samples, ref List<Int32> ss_data)
        {
            
            List<Int32> data_before_corrections = new List<Int32>();
            double res = 0.0;
            double scale_ratio = 1.0;
            for (int i = 0; i < samples; i++)
            {
                data_before_corrections.Add(ss_data[i]);
                ss_data[i] = 0;
            }
            res = Math.Sqrt(samples * (double)samples - slant_pixel * (double)slant_pixel);
            scale_ratio = res / samples;
            int new_index = 0;
            if (port_channel)
            {

                for (int i = 0; i < samples; i++)
                {
                    new_index = (Int32)(Math.Round(Math.Sqrt(i * scale_ratio * i * scale_ratio + (slant_pixel + 1) * (double)(slant_pixel + 1))));
                    // Port is the same mapping counted from the far end: output samples − 1 − i
                    // takes input samples − 1 − new_index. A new_index past the end drives
                    // temp_ind below 0, which the next line clamps.
                    int temp_ind = samples - 1 - new_index;
                    if (temp_ind < 0) temp_ind = 0;
                    if (temp_ind > samples - 1) temp_ind = samples - 1;
                    ss_data[samples-1-i] = data_before_corrections[temp_ind];
                }
            }
            else
            {
                for (int i = 0; i < samples; i++)
                {
                    new_index = (Int32)(Math.Round(Math.Sqrt(i*scale_ratio*i*scale_ratio + (slant_pixel + 1) * (double)(slant_pixel + 1))));
                    if (new_index < 0) new_index = 0;
                    if (new_index > samples - 1) new_index = samples - 1;
                    ss_data[i] = data_before_corrections[new_index];
                }

            }

        }

        /// <summary>
        /// Pull mapping from horizontal to slant distance. scale_ratio = samples/sqrt(samples² +
        /// slant_pixel²), and the output at horizontal distance d takes input
        /// ceil(scale_ratio·sqrt(d² + slant_pixel²)), capped at samples − 1. With samples 10 and
        /// slant_pixel 6, scale_ratio ≈ 0.8575: distance 0 takes input 6 (5.145 rounded up), and
        /// distance 9 computes 10, capped to 9. The index is never negative, so only the upper cap
        /// is needed.
        /// </summary>
        public static void apply_slant_channel2(bool port_channel, int slant_pixel, int samples, ref int[] ss_data)
        {
            
            int[] data_before_corrections = new int[samples];
            int test_samples = 0;
            double res = 0.0;
            double scale_ratio = 1.0;
            for (int i = 0; i < samples; i++)
            {
                data_before_corrections[i] = ss_data[i];
                ss_data[i] = 0;
            }
            res = Math.Sqrt(samples * (double)samples + slant_pixel * (double)slant_pixel);
            scale_ratio = samples / res;
            if (port_channel)
            {

                for (int i = 0; i < samples; i++)
                {
                    // On port the distance of output i is samples − 1 − i, and the chosen input is
                    // counted back from the far end as well.
                    test_samples = samples - i - 1;
                    res = Math.Sqrt(test_samples * (double)test_samples + slant_pixel * (double)slant_pixel);
                    test_samples = (Int32)(Math.Ceiling(scale_ratio * res));
                    if (test_samples > samples - 1) test_samples = samples - 1;
                    ss_data[i] = data_before_corrections[samples - 1 - test_samples];
                }
            }
            else

            {

                for (int i = 0; i < samples; i++)
                {

                    res = Math.Sqrt(i*i + (slant_pixel * (double)slant_pixel));
                    //make Int the upper length
                    test_samples = (Int32)(Math.Ceiling(scale_ratio * res));
                    if (test_samples > samples - 1) test_samples = samples - 1;
                    ss_data[i] = data_before_corrections[test_samples];

                }

            }

            return;
        }
        /// <summary>
        /// Combined ping split at center = samples/2. The left half runs from center − 1 down to 0
        /// and the right half from center upward. Both halves use the channel3 forward fill with
        /// scale_ratio = (center+1)/sqrt(center² − slant_pixel²) and write mirrored pairs. With
        /// samples 20 and slant_pixel 6, center is 10 and scale_ratio 1.375; at i = 7, inputs 3 and
        /// 16 fill outputs 9 down to 5 and 10 up to 14. For an odd samples, index samples − 1 is
        /// never written and stays 0.
        /// </summary>
        public static void apply_slant(int slant_pixel, int samples, ref int[] ss_data)
        {
            
            int[] data_before_corrections = new int[samples];
            int temp_data_left = 0;
            int temp_data_right = 0;
            int sample_skip = 0;
            int test_samples = 0;
            int center = samples / 2;
            double res = 0.0;
            double scale_ratio = 1.0;
            for (int i = 0; i < samples; i++)
            {
                data_before_corrections[i] = ss_data[i];
                ss_data[i] = 0;
            }

            res = Math.Sqrt(center * center - slant_pixel * slant_pixel);
            scale_ratio = (center + 1) / res;
            for (int i = slant_pixel; i < samples / 2; i++)
            {
                res = Math.Sqrt(i * i - slant_pixel * slant_pixel);
                res = res * scale_ratio;
                test_samples = (Int32)Math.Ceiling(res);
                if (i == slant_pixel)
                {
                    sample_skip = test_samples;
                    // Each step reads the two inputs at the same distance i from the middle:
                    // center + i on the right and center − 1 − i on the left.
                    temp_data_right = data_before_corrections[center + i];
                    temp_data_left = data_before_corrections[center - 1 - i];
                }
                else
                {
                    while (sample_skip < test_samples)
                    {

                        ss_data[center - 1 - sample_skip] = temp_data_left;
                        ss_data[center + sample_skip] = temp_data_right;
                        sample_skip++;
                    }
                    sample_skip = test_samples;
                    temp_data_right = data_before_corrections[center + i];
                    temp_data_left = data_before_corrections[center - 1 - i];

                }

            }


        }


    }

    


}
