/*
 * Serializes XTF structures to a BinaryWriter from the static fields of xtf_fileheader,
 * xtf_ping_header and xtf_ping_channel_header, plus raw sample values. Each method writes at the
 * stream's current position and leaves it just after what it wrote, so the caller's order of calls
 * fixes the file layout. Field widths follow the declared types of those fields, because
 * BinaryWriter writes each value at its own type's little-endian size. Reserved gaps are skipped
 * with BaseStream.Seek, which moves the position without writing. Every method except
 * write_xtf_ping_header_seek catches exceptions, prints a message and returns false, leaving bytes
 * already written in place.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace SidescanViewer
{
    public class write_xtf
    {
        ///<summary>
        ///write_xtf_file_header.  function writes the xtf file header.
        ///</summary>
    	public bool write_xtf_file_header(BinaryWriter br)
    	{
    		try
    		{
    			
                // The order of these writes is the on-disk order, so moving a line moves that
                // field in the file.
                br.Write(xtf_fileheader.FileFormat);
                br.Write(xtf_fileheader.SystemType);
                br.Write(Encoding.ASCII.GetBytes(xtf_fileheader.RecordingProgramName));
                br.Write(Encoding.ASCII.GetBytes(xtf_fileheader.RecordingProgramVersion));
                br.Write(Encoding.ASCII.GetBytes(xtf_fileheader.SonarName));
                br.Write(xtf_fileheader.SonarType);
                br.Write(Encoding.ASCII.GetBytes(xtf_fileheader.NoteString));
                br.Write(Encoding.ASCII.GetBytes(xtf_fileheader.ThisFileName));
                br.Write(xtf_fileheader.NavUnits);
                br.Write(xtf_fileheader.NumberOfSonarChannels);
                br.Write(xtf_fileheader.NumberOfBathymetryChannels);
                br.Write(xtf_fileheader.NumberOfForwardLookArrays);
                br.Write(xtf_fileheader.NumberOfEchoStrengthChannels);
                br.Write(xtf_fileheader.NumberOfInterferometryChannels);
                br.Write(xtf_fileheader.Reserved1);
                br.Write(xtf_fileheader.Reserved2);
                br.Write(xtf_fileheader.Reserved3);
                br.Write(xtf_fileheader.Reserved4);
                br.Write(xtf_fileheader.ProjectionType);
                br.Write(xtf_fileheader.SpheriodType);
                br.Write(xtf_fileheader.NavigationLatency);
                br.Write(xtf_fileheader.OriginY);
                br.Write(xtf_fileheader.OriginX);
                br.Write(xtf_fileheader.NavOffsetY);
                br.Write(xtf_fileheader.NavOffsetX);
                br.Write(xtf_fileheader.NavOffsetZ);
                br.Write(xtf_fileheader.NavOffsetYaw);
                br.Write(xtf_fileheader.MRUOffsetY);
                br.Write(xtf_fileheader.MRUOffsetX);
                br.Write(xtf_fileheader.MRUOffsetZ);
                br.Write(xtf_fileheader.MRUOffsetYaw);

                br.Write(xtf_fileheader.MRUOffsetPitch);
                br.Write(xtf_fileheader.MRUOffsetRoll);

				return true;
			}
			catch(Exception e)
			{
				Console.WriteLine("DANA -- failed to write file header with "+e.Message);
			}
			return false;
    	}
    	///<summary>
    	///write_xtf_channel_headers()
    	///assume only 6 channels of data right now
    	///</summary>
    	public bool write_xtf_channel_headers(BinaryWriter br)
    	{
    		try
    		{
    			int len = 6;
                for (int i = 0; i < len; i++)
                {
                    // Entry i takes element i from each per-channel collection, so all of them are
                    // indexed in step.
                    br.Write(xtf_fileheader.TypeOfChannel[i]);
                    br.Write(xtf_fileheader.SubChannelNumber[i]);
                    br.Write(xtf_fileheader.CorrectionFlags[i]);
                    br.Write(xtf_fileheader.UniPolar[i]);
                    br.Write(xtf_fileheader.BytesPerSample[i]);
                    br.Write(xtf_fileheader.Reserved[i]);

                    // next is reserved2[16];  so we need to burn 16 bytes
                    br.BaseStream.Seek(16, SeekOrigin.Current);

                    br.Write(xtf_fileheader.VoltScale[i]);
                    br.Write(xtf_fileheader.Frequency[i]);
                    br.Write(xtf_fileheader.HorizBeamAngle[i]);
                    br.Write(xtf_fileheader.TiltAngle[i]);
                    br.Write(xtf_fileheader.BeamWidth[i]);
                    br.Write(xtf_fileheader.OffsetX[i]);
                    br.Write(xtf_fileheader.OffsetY[i]);
                    br.Write(xtf_fileheader.OffsetZ[i]);
                    br.Write(xtf_fileheader.OffsetYaw[i]);
                    br.Write(xtf_fileheader.OffsetPitch[i]);
                    br.Write(xtf_fileheader.OffsetRoll[i]);
                    br.Write(xtf_fileheader.BeamsPerArray[i]);

                    // need to seek to next entry
                    // skip the 54 reserved bytes
                    br.BaseStream.Seek(54, SeekOrigin.Current);
               
                }
				return true;
			}
			catch(Exception e)
			{
				Console.WriteLine("Dana failed to write channel header ... "+e.Message);
			}
			return false;
    	}
    	///<summary>
    	///write_xtf_ping_header_seek()
    	///</summary>
    	public bool write_xtf_ping_header_seek(BinaryWriter br)
    	{
            br.BaseStream.Seek(-256, SeekOrigin.Current);
            br.Write(xtf_ping_header.MagicNumber);
            br.Write(xtf_ping_header.HeaderType);
            br.Write(xtf_ping_header.SubChannelNumber);
            br.Write(xtf_ping_header.NumChansToFollow);
            br.Write(xtf_ping_header.Reserved1a);
            br.Write(xtf_ping_header.Reserved1b);
            br.Write(xtf_ping_header.NumBytesThisRecord);
            br.Write(xtf_ping_header.Year);
            br.Write(xtf_ping_header.Month);
            br.Write(xtf_ping_header.Day);
            br.Write(xtf_ping_header.Hour);
            br.Write(xtf_ping_header.Minute);
            br.Write(xtf_ping_header.Second);
            br.Write(xtf_ping_header.HSeconds);
            br.Write(xtf_ping_header.JulianDay);
            br.Write(xtf_ping_header.EventNumber);
            br.Write(xtf_ping_header.PingNumber);
            br.Write(xtf_ping_header.SoundVelocity);
            br.Write(xtf_ping_header.OceanTide);
            br.Write(xtf_ping_header.Reserved2);
            br.Write(xtf_ping_header.ConductivityFreq);
            br.Write(xtf_ping_header.TemperatureFreq);
            br.Write(xtf_ping_header.PressureFreq);
            br.Write(xtf_ping_header.PressureTemp);
            br.Write(xtf_ping_header.Conductivity);
            br.Write(xtf_ping_header.WaterTemperature);

            br.Write(xtf_ping_header.Pressure);
            br.Write(xtf_ping_header.ComputedSoundVelocity);
            br.Write(xtf_ping_header.MagX);
            br.Write(xtf_ping_header.MagY);
            br.Write(xtf_ping_header.MagZ);
            br.Write(xtf_ping_header.AuxVal1);
            br.Write(xtf_ping_header.AuxVal2);
            br.Write(xtf_ping_header.AuxVal3);
            br.Write(xtf_ping_header.AuxVal4);
            br.Write(xtf_ping_header.AuxVal5);
            br.Write(xtf_ping_header.AuxVal6);
            br.Write(xtf_ping_header.SpeedLog);
            br.Write(xtf_ping_header.Turbidity);
            br.Write(xtf_ping_header.ShipSpeed);
            br.Write(xtf_ping_header.ShipGyro);
            br.Write(xtf_ping_header.ShipYcoordinate);
            br.Write(xtf_ping_header.ShipXcoordinate);
            br.Write(xtf_ping_header.ShipAltitude);
            br.Write(xtf_ping_header.ShipDepth);
            br.Write(xtf_ping_header.FixTimeHour);
            br.Write(xtf_ping_header.FixTimeMinute);
            br.Write(xtf_ping_header.FixTimeSecond);
            br.Write(xtf_ping_header.Reserved4);
            br.Write(xtf_ping_header.SensorSpeed);
            br.Write(xtf_ping_header.KP);
            br.Write(xtf_ping_header.SensorYcoordinate);
            br.Write(xtf_ping_header.SensorXcoordinate);
            br.Write(xtf_ping_header.SonarStatus);
            br.Write(xtf_ping_header.RangeToFish);
            br.Write(xtf_ping_header.BearingToFish);
            br.Write(xtf_ping_header.CableOut);
            br.Write(xtf_ping_header.Layback);
            br.Write(xtf_ping_header.CableTension);
            br.Write(xtf_ping_header.SensorDepth);
            br.Write(xtf_ping_header.SensorPrimaryAltitude);
            br.Write(xtf_ping_header.SensorAuxAltitude);
            br.Write(xtf_ping_header.SensorPitch);
            br.Write(xtf_ping_header.SensorRoll);
            br.Write(xtf_ping_header.SensorHeading);
            br.Write(xtf_ping_header.Heave);
            br.Write(xtf_ping_header.Yaw);
            br.Write(xtf_ping_header.AttitudeTimeTag);
            br.Write(xtf_ping_header.DOT);
            br.Write(xtf_ping_header.NavFixMilliseconds);
            br.Write(xtf_ping_header.ComputerClockHour);
            br.Write(xtf_ping_header.ComputerClockMinute);
            br.Write(xtf_ping_header.ComputerClockSecond);
            br.Write(xtf_ping_header.ComputerClockHsec);
            br.Write(xtf_ping_header.FishPositionDeltaX);
            br.Write(xtf_ping_header.FishPositionDeltaY);
            br.Write(xtf_ping_header.FishPositionErrorCode);
            // The 11 trailing bytes are skipped, not rewritten, so they keep whatever the stream
            // already held there.
            br.BaseStream.Seek(11, SeekOrigin.Current);
			return true;
    	}
    	///<summary>
    	///write_xtf_ping_header()
    	///</summary>

    	public bool write_xtf_ping_header(BinaryWriter br)
    	{
            try
            {
               
                br.Write(xtf_ping_header.MagicNumber);
                br.Write(xtf_ping_header.HeaderType);
                br.Write(xtf_ping_header.SubChannelNumber);
                br.Write(xtf_ping_header.NumChansToFollow);
                br.Write(xtf_ping_header.Reserved1a);
                br.Write(xtf_ping_header.Reserved1b);
                br.Write(xtf_ping_header.NumBytesThisRecord);
                br.Write(xtf_ping_header.Year);
                br.Write(xtf_ping_header.Month);
                br.Write(xtf_ping_header.Day);
                br.Write(xtf_ping_header.Hour);
                br.Write(xtf_ping_header.Minute);
                br.Write(xtf_ping_header.Second);
                br.Write(xtf_ping_header.HSeconds);
                br.Write(xtf_ping_header.JulianDay);
                br.Write(xtf_ping_header.EventNumber);
                br.Write(xtf_ping_header.PingNumber);
                br.Write(xtf_ping_header.SoundVelocity);
                br.Write(xtf_ping_header.OceanTide);
                br.Write(xtf_ping_header.Reserved2);
                br.Write(xtf_ping_header.ConductivityFreq);
                br.Write(xtf_ping_header.TemperatureFreq);
                br.Write(xtf_ping_header.PressureFreq);
                br.Write(xtf_ping_header.PressureTemp);
                br.Write(xtf_ping_header.Conductivity);
                br.Write(xtf_ping_header.WaterTemperature);

                br.Write(xtf_ping_header.Pressure);
                br.Write(xtf_ping_header.ComputedSoundVelocity);
                br.Write(xtf_ping_header.MagX);
                br.Write(xtf_ping_header.MagY);
                br.Write(xtf_ping_header.MagZ);
                br.Write(xtf_ping_header.AuxVal1);
                br.Write(xtf_ping_header.AuxVal2);
                br.Write(xtf_ping_header.AuxVal3);
                br.Write(xtf_ping_header.AuxVal4);
                br.Write(xtf_ping_header.AuxVal5);
                br.Write(xtf_ping_header.AuxVal6);
                br.Write(xtf_ping_header.SpeedLog);
                br.Write(xtf_ping_header.Turbidity);
                br.Write(xtf_ping_header.ShipSpeed);
                br.Write(xtf_ping_header.ShipGyro);
                br.Write(xtf_ping_header.ShipYcoordinate);
                br.Write(xtf_ping_header.ShipXcoordinate);
                br.Write(xtf_ping_header.ShipAltitude);
                br.Write(xtf_ping_header.ShipDepth);
                br.Write(xtf_ping_header.FixTimeHour);
                br.Write(xtf_ping_header.FixTimeMinute);
                br.Write(xtf_ping_header.FixTimeSecond);
                br.Write(xtf_ping_header.Reserved4);
                br.Write(xtf_ping_header.SensorSpeed);
                br.Write(xtf_ping_header.KP);
                br.Write(xtf_ping_header.SensorYcoordinate);
                br.Write(xtf_ping_header.SensorXcoordinate);
                br.Write(xtf_ping_header.SonarStatus);
                br.Write(xtf_ping_header.RangeToFish);
                br.Write(xtf_ping_header.BearingToFish);
                br.Write(xtf_ping_header.CableOut);
                br.Write(xtf_ping_header.Layback);
                br.Write(xtf_ping_header.CableTension);
                br.Write(xtf_ping_header.SensorDepth);
                br.Write(xtf_ping_header.SensorPrimaryAltitude);
                br.Write(xtf_ping_header.SensorAuxAltitude);
                br.Write(xtf_ping_header.SensorPitch);
                br.Write(xtf_ping_header.SensorRoll);
                br.Write(xtf_ping_header.SensorHeading);
                br.Write(xtf_ping_header.Heave);
                br.Write(xtf_ping_header.Yaw);
                br.Write(xtf_ping_header.AttitudeTimeTag);
                br.Write(xtf_ping_header.DOT);
                br.Write(xtf_ping_header.NavFixMilliseconds);
                br.Write(xtf_ping_header.ComputerClockHour);
                br.Write(xtf_ping_header.ComputerClockMinute);
                br.Write(xtf_ping_header.ComputerClockSecond);
                br.Write(xtf_ping_header.ComputerClockHsec);
                br.Write(xtf_ping_header.FishPositionDeltaX);
                br.Write(xtf_ping_header.FishPositionDeltaY);
                br.Write(xtf_ping_header.FishPositionErrorCode);
                // reserved 11 bytes
                br.BaseStream.Seek(11, SeekOrigin.Current);
                return true;
    		}
            catch (Exception e)
            {
                Console.WriteLine("DANA -- failed to write ping header" + e.Message);
            }
            return false;
        }
    	///<summary>
    	///write_xtf_ping_channel_header()
    	///</summary>
    	public bool write_xtf_ping_channel_header(BinaryWriter br)
    	{
            
            try
    		{
                br.Write(xtf_ping_channel_header.ChannelNumber);
                br.Write(xtf_ping_channel_header.DownsampleMethod);
                br.Write(xtf_ping_channel_header.SlantRange);
                br.Write(xtf_ping_channel_header.GroundRange);
                br.Write(xtf_ping_channel_header.TimeDelay);
                br.Write(xtf_ping_channel_header.TimeDuration);
                br.Write(xtf_ping_channel_header.SecondsPerPing);
                br.Write(xtf_ping_channel_header.ProcessingFlags);
                br.Write(xtf_ping_channel_header.Frequency);
                br.Write(xtf_ping_channel_header.InitialGainCode);
                br.Write(xtf_ping_channel_header.GainCode);
                br.Write(xtf_ping_channel_header.BandWidth);
                br.Write(xtf_ping_channel_header.ContactNumber);
                br.Write(xtf_ping_channel_header.ContactClassification);
                br.Write(xtf_ping_channel_header.ContactSubNumber);
                br.Write(xtf_ping_channel_header.ContactType);
                // NumSamples is written as stored; nothing here ties it to the samples count later
                // passed to write_xtf_ping_data.
                br.Write(xtf_ping_channel_header.NumSamples);
                br.Write(xtf_ping_channel_header.Reserved);
                br.Write(xtf_ping_channel_header.ContactTimeOffTrack);
                br.Write(xtf_ping_channel_header.ContactCloseNumber);
                br.Write(xtf_ping_channel_header.Reserved2);
                br.Write(xtf_ping_channel_header.FixedVSOP);
                br.Write(xtf_ping_channel_header.ReservedSpace);
				return true;
    		}
            catch (Exception e)
            {
                Console.WriteLine("DANA -- failed to write ping channel header --- " + e.Message);
            }
            return false;
		}
	    ///<summary>
	    ///write_xtf_ping_data()
	    ///</summary>
    	public bool write_xtf_ping_data(BinaryWriter br, uint samples, uint sample_bytes, List<Int32>data)
    	{

            try
            {
                Int16 s16;
                byte s8;
                for (int i = 0; i < samples; i++)
                {
                    if (sample_bytes == 2)
                    {
                        // Convert.ToInt16 throws OverflowException outside −32768…32767 instead of
                        // wrapping as a cast would, so out-of-range samples end the write rather
                        // than being stored altered.
                        s16 = Convert.ToInt16(data[i]);
                        br.Write(s16);
                    }
                    else
                    {
                        // Convert.ToByte throws for values outside 0…255, so negative or large
                        // samples end the write in the one-byte path.
                        s8 = Convert.ToByte(data[i]);
                        br.Write(s8);
                    }

                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("DANA -- failed to write ping data " + e.Message);
            }
            return false;
        }
	 }

}
