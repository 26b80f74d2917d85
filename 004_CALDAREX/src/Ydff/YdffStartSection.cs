/*
 * Parses the fixed 76-byte block at the start of a YDFF file. It first checks a checksum over
 * bytes 0 to 73 against the word stored at offset 74. It then checks the 4-byte "YDFF" signature
 * and version 2 or 3. After that it reads the instrument family, name, version, serial number and
 * start time in sequence. Any failure throws, and the resulting item has the Virtual_StartSection
 * marker, with the whole block as its raw header.
 */
namespace CALDAREX.Ydff
{
	using System;

	using CALDAREX.Collections;



	public class YdffStartSection : YdffItem
	{
		private string ydffSignature;	// "YDFF"
		private ushort ydffVersion;
		
		private string instrumentFamily;
		private string instrumentName;
		private ushort instrumentVersion;
		private string serialNumber;

		private DateTime startTime;

		/// <summary>
		/// The constructor is private, so only ParseBuffer creates instances, after validation.
		/// </summary>
		private YdffStartSection(long fileOffset, ByteArrayView rawBuffer)
			: base(fileOffset, YdffMarker.Virtual_StartSection, rawBuffer, null) { }

		public static YdffStartSection ParseBuffer(long fileOffset, ByteArrayView rawBuffer)
		{
			if (rawBuffer.Length != 76)
			{
				throw new ArgumentOutOfRangeException();
			}

			// The checksum is checked before any field is read, so a damaged block is rejected
			// without being parsed.
			ushort chkSumToVerify = TalrarelCheckSum.Calculate(rawBuffer, 0, 74);
			ushort storedChkSum = rawBuffer.Read<ushort>(74);

			if (storedChkSum != chkSumToVerify)
			{
				throw new C4Exception(ErrorCode.Ydff_FailedToReadStartSection);
			}

			BinaryStreamBuffer stream = new BinaryStreamBuffer(rawBuffer);

			// These reads are sequential from offset 0, so their order has to match the block
			// layout.
			string ydffSignature = stream.ReadFixedString(4);
			ushort ydffVersion = (ushort)stream.Read<ushort>();

			if (ydffSignature != "YDFF")
			{
				throw new C4Exception(ErrorCode.Ydff_FailedToReadStartSection);
			}
			if (ydffVersion != 2 && ydffVersion != 3)
			{
				throw new C4Exception(ErrorCode.Ydff_FailedToReadStartSection);
			}

			YdffStartSection startSection = new YdffStartSection(fileOffset, rawBuffer);
			startSection.ydffSignature = ydffSignature;
			startSection.ydffVersion = ydffVersion;
			startSection.instrumentFamily = stream.ReadFixedString(16);
			startSection.instrumentName = stream.ReadFixedString(24);
			startSection.instrumentVersion = (ushort)stream.Read<ushort>();
			startSection.serialNumber = stream.ReadFixedString(12);
			startSection.startTime = stream.Read<DateTime>();

			return startSection;
		}

		////////////////////////////////////////////////////////////////

		public override string ToString()
		{
			// The instrument version is shown divided by 100; for example, 250 is shown as v2.5.
			return String.Format("0x{0:X8}:StartSection({1}v{2}) instrument={3}(v{4}) SN={5} time={6} ",
				this.fileOffset, this.ydffSignature, this.ydffVersion,
				this.instrumentName, this.instrumentVersion/100.0,
				this.serialNumber, this.startTime);
		}

		public ushort YdffVersion
		{
			get { return this.ydffVersion; }
		}

		public string InstrumentFamily
		{
			get { return this.instrumentFamily; }
		}

		public string InstrumentName
		{
			get { return this.instrumentName; }
		}

		public ushort InstrumentVersion
		{
			get { return this.instrumentVersion; }
		}

		public string SerialNumber
		{
			get { return this.serialNumber; }
		}

		public DateTime StartTime
		{
			get { return this.startTime; }
		}
	}
}
