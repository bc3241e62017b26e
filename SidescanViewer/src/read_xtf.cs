/*
 * Parses the binary XTF sonar format from a BinaryReader and copies each field into the static
 * members of xtf_fileheader, xtf_ping_header and xtf_ping_channel_header. There is therefore one
 * shared copy of each header, and every call overwrites what the previous call stored. Each method
 * reads from the reader's current position, and only read_xtf_check_magic seeks, so the stream
 * must already sit at the start of the matching record. read_xtf_check_magic looks at a record's
 * type without consuming it; the ping header, its per-channel headers and the sample data can then
 * be read in turn.
 */
using System;
using System.IO;
using System.Collections.Generic;
namespace SidescanViewer
{
	/// <summary>
	/// Keeps no state of its own; every parsed value lands in the static header classes.
	/// </summary>
	public class read_xtf
    {
        /// <summary>
        /// Reads the fixed file header field by field, 256 bytes when the text fields decode one
        /// byte per character. That is 164 bytes up to ThisFileName, 10 for NavUnits and the four
        /// channel counts, 8 for the interferometry count and reserved fields, 22 for
        /// ProjectionType and SpheriodType, 4 for NavigationLatency and 48 for the twelve origin
        /// and offset floats. Any exception writes a console message and returns false.
        /// </summary>
        public bool read_xtf_file_header (BinaryReader br)
        {
            try
            {
                xtf_fileheader.FileFormat = br.ReadByte();
                xtf_fileheader.SystemType = br.ReadByte();
                xtf_fileheader.RecordingProgramName = new string(br.ReadChars(8));
                xtf_fileheader.RecordingProgramVersion = new string(br.ReadChars(8));
                xtf_fileheader.SonarName = new string(br.ReadChars(16));
                xtf_fileheader.SonarType = br.ReadUInt16();
                xtf_fileheader.NoteString = new string(br.ReadChars(64));
                xtf_fileheader.ThisFileName = new string(br.ReadChars(64));
                xtf_fileheader.NavUnits = br.ReadUInt16();
                xtf_fileheader.NumberOfSonarChannels = br.ReadUInt16();
                xtf_fileheader.NumberOfBathymetryChannels = br.ReadUInt16();
                xtf_fileheader.NumberOfForwardLookArrays = br.ReadUInt16();
                xtf_fileheader.NumberOfEchoStrengthChannels = br.ReadUInt16();
                xtf_fileheader.NumberOfInterferometryChannels = br.ReadByte();
                xtf_fileheader.Reserved1 = br.ReadByte();
                xtf_fileheader.Reserved2 = br.ReadUInt16();
                xtf_fileheader.Reserved3 = br.ReadUInt16();
                xtf_fileheader.Reserved4 = br.ReadUInt16();

                xtf_fileheader.ProjectionType = br.ReadBytes(12);
                xtf_fileheader.SpheriodType = br.ReadBytes(10);

                xtf_fileheader.NavigationLatency = br.ReadInt32();
                xtf_fileheader.OriginY = br.ReadSingle();
                xtf_fileheader.OriginX = br.ReadSingle();
                xtf_fileheader.NavOffsetY = br.ReadSingle();
                xtf_fileheader.NavOffsetX = br.ReadSingle();
                xtf_fileheader.NavOffsetZ = br.ReadSingle();
                xtf_fileheader.NavOffsetYaw = br.ReadSingle();
                xtf_fileheader.MRUOffsetY = br.ReadSingle();
                xtf_fileheader.MRUOffsetX = br.ReadSingle();
                xtf_fileheader.MRUOffsetZ = br.ReadSingle();
                xtf_fileheader.MRUOffsetYaw = br.ReadSingle();
                xtf_fileheader.MRUOffsetPitch = br.ReadSingle();
                xtf_fileheader.MRUOffsetRoll = br.ReadSingle();

                // The format byte is checked only after every field is read, so a mismatch still
                // leaves the reader past the whole header and xtf_fileheader overwritten.
                if (xtf_fileheader.FileFormat != xtf_defines.XTF_FMT) { return false; }

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("KIM -- failed to read file header with " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads six 128-byte channel entries, 768 bytes in all, into slot i of each xtf_fileheader
        /// array. The count is fixed at six, the arrays' length, and does not depend on
        /// NumberOfSonarChannels. With no try block, a short stream throws EndOfStreamException to
        /// the caller; otherwise the method always returns true.
        /// </summary>
        public bool read_xtf_channel_headers(BinaryReader br)
        {
            int max_chans = 6;

            for (int i = 0; i < max_chans; ++i)
            {
                xtf_fileheader.TypeOfChannel[i] = br.ReadByte();
                xtf_fileheader.SubChannelNumber[i] = br.ReadByte();
                xtf_fileheader.CorrectionFlags[i] = br.ReadUInt16();
                xtf_fileheader.UniPolar[i] = br.ReadUInt16();
                xtf_fileheader.BytesPerSample[i] = br.ReadUInt16();
                xtf_fileheader.Reserved[i] = br.ReadUInt32();
                // Skips 16 bytes between Reserved and VoltScale without storing them, so
                // ChannelName is not filled here.
                br.ReadBytes(16);
                xtf_fileheader.VoltScale[i] = br.ReadSingle();
                xtf_fileheader.Frequency[i] = br.ReadSingle();
                xtf_fileheader.HorizBeamAngle[i] = br.ReadSingle();
                xtf_fileheader.TiltAngle[i] = br.ReadSingle();
                xtf_fileheader.BeamWidth[i] = br.ReadSingle();
                xtf_fileheader.OffsetX[i] = br.ReadSingle();
                xtf_fileheader.OffsetY[i] = br.ReadSingle();
                xtf_fileheader.OffsetZ[i] = br.ReadSingle();
                xtf_fileheader.OffsetYaw[i] = br.ReadSingle();
                xtf_fileheader.OffsetPitch[i] = br.ReadSingle();
                xtf_fileheader.OffsetRoll[i] = br.ReadSingle();
                xtf_fileheader.BeamsPerArray[i] = br.ReadUInt16();
                // Skips the last 54 bytes of the entry; with 58 bytes of fields and the 16 skipped
                // above, each pass advances the reader 128 bytes.
                br.ReadBytes(54);
            }
            return true;
        }

        /// <summary>
        /// Tests whether the reader sits at a record start, reading the magic as a little-endian
        /// ushort as BinaryReader does. Seek needs a seekable base stream.
        /// </summary>
        public bool read_xtf_check_magic(BinaryReader br, ref byte record_type)
        {
            ushort magic = br.ReadUInt16();

            if (magic != 0xFACE)
            {
                // On a mismatch record_type is set to 255 and 62 more bytes are skipped, so the
                // reader moves 64 bytes in total from where it began.
                br.BaseStream.Seek(62, SeekOrigin.Current);
                record_type = 255;
                return false;
            }
            else
            {
                record_type = br.ReadByte();
                // Seeking back over the type byte and the 2-byte magic leaves the position
                // unchanged, so read_xtf_ping_header can read MagicNumber and HeaderType itself.
                br.BaseStream.Seek(-3, SeekOrigin.Current);
                return true;
            }
        }

        /// <summary>
        /// Reads one 256-byte ping header starting at the magic number, which is why
        /// read_xtf_check_magic rewinds. NumChansToFollow and NumBytesThisRecord are only stored,
        /// not used to move the reader, so the caller must read the channel headers and samples
        /// that follow. Always returns true; read errors throw.
        /// </summary>
        public bool read_xtf_ping_header(BinaryReader br)
        {
            xtf_ping_header.MagicNumber = br.ReadUInt16();
            xtf_ping_header.HeaderType = br.ReadByte();
            xtf_ping_header.SubChannelNumber = br.ReadByte();
            xtf_ping_header.NumChansToFollow = br.ReadUInt16();
            xtf_ping_header.Reserved1a = br.ReadUInt16();
            xtf_ping_header.Reserved1b = br.ReadUInt16();
            xtf_ping_header.NumBytesThisRecord = br.ReadUInt32();
            xtf_ping_header.Year = br.ReadUInt16();
            xtf_ping_header.Month = br.ReadByte();
            xtf_ping_header.Day = br.ReadByte();
            xtf_ping_header.Hour = br.ReadByte();
            xtf_ping_header.Minute = br.ReadByte();
            xtf_ping_header.Second = br.ReadByte();
            xtf_ping_header.HSeconds = br.ReadByte();
            xtf_ping_header.JulianDay = br.ReadUInt16();
            xtf_ping_header.EventNumber = br.ReadUInt32();
            xtf_ping_header.PingNumber = br.ReadUInt32();
            xtf_ping_header.SoundVelocity = br.ReadSingle();
            xtf_ping_header.OceanTide = br.ReadSingle();
            xtf_ping_header.Reserved2 = br.ReadUInt32();
            xtf_ping_header.ConductivityFreq = br.ReadSingle();
            xtf_ping_header.TemperatureFreq = br.ReadSingle();
            xtf_ping_header.PressureFreq = br.ReadSingle();
            xtf_ping_header.PressureTemp = br.ReadSingle();
            xtf_ping_header.Conductivity = br.ReadSingle();
            xtf_ping_header.WaterTemperature = br.ReadSingle();
            xtf_ping_header.Pressure = br.ReadSingle();
            xtf_ping_header.ComputedSoundVelocity = br.ReadSingle();
            xtf_ping_header.MagX = br.ReadSingle();
            xtf_ping_header.MagY = br.ReadSingle();
            xtf_ping_header.MagZ = br.ReadSingle();
            xtf_ping_header.AuxVal1 = br.ReadSingle();
            xtf_ping_header.AuxVal2 = br.ReadSingle();
            xtf_ping_header.AuxVal3 = br.ReadSingle();
            xtf_ping_header.AuxVal4 = br.ReadSingle();
            xtf_ping_header.AuxVal5 = br.ReadSingle();
            xtf_ping_header.AuxVal6 = br.ReadSingle();
            xtf_ping_header.SpeedLog = br.ReadSingle();
            xtf_ping_header.Turbidity = br.ReadSingle();
            xtf_ping_header.ShipSpeed = br.ReadSingle();
            xtf_ping_header.ShipGyro = br.ReadSingle();
            // The ship and sensor coordinates are 8-byte doubles, unlike the 4-byte floats around
            // them.
            xtf_ping_header.ShipYcoordinate = br.ReadDouble();
            xtf_ping_header.ShipXcoordinate = br.ReadDouble();
            xtf_ping_header.ShipAltitude = br.ReadUInt16();
            xtf_ping_header.ShipDepth = br.ReadUInt16();
            xtf_ping_header.FixTimeHour = br.ReadByte();
            xtf_ping_header.FixTimeMinute = br.ReadByte();
            xtf_ping_header.FixTimeSecond = br.ReadByte();
            xtf_ping_header.Reserved4 = br.ReadByte();
            xtf_ping_header.SensorSpeed = br.ReadSingle();
            xtf_ping_header.KP = br.ReadSingle();
            xtf_ping_header.SensorYcoordinate = br.ReadDouble();
            xtf_ping_header.SensorXcoordinate = br.ReadDouble();
            xtf_ping_header.SonarStatus = br.ReadUInt16();
            xtf_ping_header.RangeToFish = br.ReadUInt16();
            xtf_ping_header.BearingToFish = br.ReadUInt16();
            xtf_ping_header.CableOut = br.ReadUInt16();
            xtf_ping_header.Layback = br.ReadSingle();
            xtf_ping_header.CableTension = br.ReadSingle();
            xtf_ping_header.SensorDepth = br.ReadSingle();
            xtf_ping_header.SensorPrimaryAltitude = br.ReadSingle();
            xtf_ping_header.SensorAuxAltitude = br.ReadSingle();
            xtf_ping_header.SensorPitch = br.ReadSingle();
            xtf_ping_header.SensorRoll = br.ReadSingle();
            xtf_ping_header.SensorHeading = br.ReadSingle();
            xtf_ping_header.Heave = br.ReadSingle();
            xtf_ping_header.Yaw = br.ReadSingle();
            xtf_ping_header.AttitudeTimeTag = br.ReadUInt32();
            xtf_ping_header.DOT = br.ReadSingle();
            xtf_ping_header.NavFixMilliseconds = br.ReadUInt32();
            xtf_ping_header.ComputerClockHour = br.ReadByte();
            xtf_ping_header.ComputerClockMinute = br.ReadByte();
            xtf_ping_header.ComputerClockSecond = br.ReadByte();
            xtf_ping_header.ComputerClockHsec = br.ReadByte();
            xtf_ping_header.FishPositionDeltaX = br.ReadInt16();
            xtf_ping_header.FishPositionDeltaY = br.ReadInt16();
            xtf_ping_header.FishPositionErrorCode = br.ReadByte();
            // The 11 reserved bytes close the header: 245 bytes of fields plus these 11 make 256.
            xtf_ping_header.ReservedSpace2 = br.ReadBytes(11);
            return true;
        }

        /// <summary>
        /// Reads one 64-byte channel header; NumSamples holds the number of samples in the block
        /// that comes next. Always returns true; read errors throw.
        /// </summary>
        public bool read_xtf_ping_channel_header(BinaryReader br)
        {
            xtf_ping_channel_header.ChannelNumber = br.ReadUInt16();
            xtf_ping_channel_header.DownsampleMethod = br.ReadUInt16();
            xtf_ping_channel_header.SlantRange = br.ReadSingle();
            xtf_ping_channel_header.GroundRange = br.ReadSingle();
            xtf_ping_channel_header.TimeDelay = br.ReadSingle();
            xtf_ping_channel_header.TimeDuration = br.ReadSingle();
            xtf_ping_channel_header.SecondsPerPing = br.ReadSingle();
            xtf_ping_channel_header.ProcessingFlags = br.ReadUInt16();
            xtf_ping_channel_header.Frequency = br.ReadUInt16();
            xtf_ping_channel_header.InitialGainCode = br.ReadUInt16();
            xtf_ping_channel_header.GainCode = br.ReadUInt16();
            xtf_ping_channel_header.BandWidth = br.ReadUInt16();
            xtf_ping_channel_header.ContactNumber = br.ReadUInt32();
            xtf_ping_channel_header.ContactClassification = br.ReadUInt16();
            xtf_ping_channel_header.ContactSubNumber = br.ReadByte();
            xtf_ping_channel_header.ContactType = br.ReadByte();
            xtf_ping_channel_header.NumSamples = br.ReadUInt32();
            xtf_ping_channel_header.Reserved = br.ReadUInt16();
            xtf_ping_channel_header.ContactTimeOffTrack = br.ReadSingle();
            xtf_ping_channel_header.ContactCloseNumber = br.ReadByte();
            xtf_ping_channel_header.Reserved2 = br.ReadByte();
            xtf_ping_channel_header.FixedVSOP = br.ReadSingle();
            // The 58 bytes of fields plus these 6 make 64.
            xtf_ping_channel_header.ReservedSpace = br.ReadBytes(6);
            return true;
        }

        /// <summary>
        /// Reads exactly samples values whatever the array's length, so the reader ends right after
        /// the block even when the array is too short; values past data.Length are read and
        /// dropped. sample_bytes of 2 gives signed 16-bit samples, and any other value reads one
        /// unsigned byte per sample. Example: samples 5, sample_bytes 2, data length 3 consumes 10
        /// bytes and fills data[0] to data[2]. Read errors throw.
        /// </summary>
        public bool read_xtf_ping_data(BinaryReader br, uint samples, uint sample_bytes, ref int[] data)
        {
            Int16 sample_int16;
            byte sample_byte;
            int n = 0;

            while (n < samples)
            {
                // A raw 0xFFFF reads as -1 here, while in the byte branch 0xFF gives 255.
                if (sample_bytes == 2)
                {
                    sample_int16 = br.ReadInt16();
                    if (n < data.Length)
                    {
                        data[n] = sample_int16;
                    }
                }
                else
                {
                    sample_byte = br.ReadByte();
                    if (n < data.Length)
                    {
                        data[n] = sample_byte;
                    }
                }
                n = n + 1;
            }
            return true;
        }

        /// <summary>
        /// Reads like read_xtf_ping_data but appends each value to the list, which is not cleared
        /// first, so earlier contents stay in front. samples of 0 reads nothing and returns true.
        /// Any exception, such as the stream ending mid-block, returns false and leaves the values
        /// already appended in the list and the reader partway through the block.
        /// </summary>
        public bool read_xtf_ping_data2(BinaryReader br, uint samples, uint sample_bytes, ref List<int> data)
        {
            try
            {
                Int16 sample_int16;
                byte sample_byte;
                int n = 0;

                while (n < samples)
                {
                    if (sample_bytes == 2)
                    {
                        sample_int16 = br.ReadInt16();
                        data.Add(sample_int16);
                    }
                    else
                    {
                        sample_byte = br.ReadByte();
                        data.Add(sample_byte);
                    }
                    n = n + 1;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
