using System;
using CALDAREX.Collections;

namespace CALDAREX.Ydff
{
    /// <summary>
    /// Represents YDFF start section.
    /// </summary>
    public class YdffStartSection : YdffItem
    {
		private string ydffSignature;
		private ushort ydffVersion;
		private string instrumentFamily;
		private string instrumentType;
		private string instrumentSubType;
		private string instrumentDisplayName;
		private ushort instrumentVersion;
		private string serialNumber;
		private DateTime startTime;

		private YdffStartSection(long fileOffset, CALDAREX.Collections.ByteArrayView rawBuffer):base(fileOffset, YdffMarker.Virtual_StartSection, rawBuffer, null)
        {
        }

		/// <summary>
		/// Parses buffer. Must be 76 or 124 bytes.
		/// </summary>
		/// <param name="fileOffset">In the YDFF file where the buffer was loaded.</param>
		/// <param name="rawBuffer">Buffer containing the data.</param>
		/// <returns></returns>
		public static YdffStartSection ParseBuffer(long fileOffset, CALDAREX.Collections.ByteArrayView rawBuffer)
		{
			if (rawBuffer.Length != YdffConstants.startSectionSizeV3  &&  rawBuffer.Length != YdffConstants.startSectionSizeV6)
			{
				throw new System.ArgumentOutOfRangeException();
			}

			// Variables for header data
			string ydffSignature;
			ushort ydffVersion;

			// Prepare stream buffer
			CALDAREX.Collections.BinaryStreamBuffer streamBuffer = new CALDAREX.Collections.BinaryStreamBuffer(rawBuffer);

			// Signature and version
			ydffSignature = streamBuffer.ReadFixedString(4);
			ydffVersion = streamBuffer.Read<ushort>();

			if (ydffSignature != "YDFF")
			{
				throw new CALDAREX.C4Exception(CALDAREX.ErrorCode.Ydff_FailedToReadStartSection);
			}
			if (ydffVersion != 2  &&  ydffVersion != 3  &&  ydffVersion != 6  &&  ydffVersion != 3)
			{
				throw new CALDAREX.C4Exception(CALDAREX.ErrorCode.Ydff_FailedToReadStartSection);
			}

			// Verify the checksum
			ushort calculated = TalrarelCheckSum.Calculate(rawBuffer, 0, rawBuffer.Length - 2);
			ushort expected = rawBuffer.Read<ushort>(rawBuffer.Length - 2);
			if (expected != calculated)
			{
				throw new CALDAREX.C4Exception(CALDAREX.ErrorCode.Ydff_FailedToReadStartSection);
			}

			// Create and initialize object
			YdffStartSection newSection = new YdffStartSection(fileOffset, rawBuffer);
			newSection.ydffSignature = ydffSignature;
			newSection.ydffVersion = ydffVersion;

			// Continue reading the stream buffer.
			newSection.instrumentFamily = streamBuffer.ReadFixedString(16);
			newSection.instrumentType = streamBuffer.ReadFixedString(24);
			newSection.instrumentVersion = streamBuffer.Read<ushort>();

			if (ydffVersion >= 6)
			{
				newSection.instrumentSubType = streamBuffer.ReadFixedString(16);
				newSection.instrumentDisplayName = streamBuffer.ReadFixedString(32);
			}
			else
			{
				newSection.instrumentSubType = "";
				newSection.instrumentDisplayName = newSection.instrumentType;
			}

			newSection.serialNumber = streamBuffer.ReadFixedString(12);
			newSection.startTime = streamBuffer.Read<DateTime>();

			return newSection;
		}

		/// <summary>
		/// Returns string presentation of the start section data
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string s = String.Format("0x{0:X8}:StartSection({1}v{2:N1} {3}",
				fileOffset, ydffSignature, ((double)ydffVersion/10), instrumentType);

			if (instrumentSubType != "")
			{
				s += "-" + instrumentSubType;
			}
			s += String.Format(" #{0} time={1}", serialNumber, startTime);
			return s;
		}

		/// <summary>
		/// Returns full string presentation of the start section data
		/// </summary>
		/// <returns></returns>
		public string FullString
		{
			get
			{
				string s = String.Format("signature={0}\r\nydffVer={1:N1}\r\n", ydffSignature, ((double)ydffVersion / 10));
				s += String.Format("instrumentFamily={0}\r\ninstrument={1} v{2:N2}\r\n", instrumentFamily, instrumentType, ((double)instrumentVersion / 100));
				s += "instrumentSubType=" + instrumentSubType + "\r\ndisplayName=" + instrumentDisplayName + "\r\n";
				s += String.Format("serialNumber={0}\r\ntime={1}\r\n", serialNumber, startTime);
				return s;
			}
		}

		/// <summary>
		/// YDFF file version
		/// </summary>
		/// <returns></returns>
		public ushort YdffVersion
		{
			get
			{
				return ydffVersion;
			}
		}
		/// <summary>
		/// Family of the instrument
		/// </summary>
		/// <returns></returns>
		public string InstrumentFamily
		{
			get
			{
				return instrumentFamily;
			}
		}
		/// <summary>
		/// Type the instrument
		/// </summary>
		/// <returns></returns>
		public string InstrumentType
		{
			get
			{
				return instrumentType;
			}
		}
		/// <summary>
		/// Subtype of the instrument
		/// </summary>
		/// <returns></returns>
		public string InstrumentSubType
		{
			get
			{
				return instrumentSubType;
			}
		}
		/// <summary>
		/// Display name of the instrument
		/// </summary>
		/// <returns></returns>
		public string InstrumentDisplayName
		{
			get
			{
				return instrumentDisplayName;
			}
		}
		/// <summary>
		/// Version of the instrument
		/// </summary>
		/// <returns></returns>
		public ushort InstrumentVersion
		{
			get
			{
				return instrumentVersion;
			}
		}
		/// <summary>
		/// The serial number of the instrument
		/// </summary>
		/// <returns></returns>
		public string SerialNumber
		{
			get
			{
				return serialNumber;
			}
		}
		/// <summary>
		/// The start time of the instrument
		/// </summary>
		/// <returns></returns>
		public DateTime StartTime
		{
			get
			{
				return startTime;
			}
		}
	}
}
