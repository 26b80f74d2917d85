using System;
using System.Linq;

using CALDAREX;
using CALDAREX.Collections;

namespace CALDAREX.Ydf {
	/// <summary>
	/// Turns a stream of frames into samples on the root tables and assembles complex samples (a
	/// master sample plus child-table bursts) across several frames.
	/// </summary>
	public class YdfFrameParser {

		#region IErrorReporter Members

		IErrorHandler errorHandler;

		public IErrorHandler ErrorHandler {
			get {
				return errorHandler;
			}
			set {
				errorHandler = value;
			}
		}

		/// <summary>
		/// Errors are only reported to the handler, never thrown. When no handler is set they are
		/// dropped.
		/// </summary>
		void Error(ErrorCode code) {
			Error(code, "");
		}

		void Error(ErrorCode code, string message) {
			if( errorHandler != null ) {
				if( message == null || message == "" )
					message = code.ToString();

				errorHandler.Error((uint)code, message);
			}
		}

		#endregion

		/// <summary>
		/// Strict abandons a complex sample that is interrupted by unrelated frames. Relaxed
		/// tolerates this and can build a complex sample from plain sample frames and child-table
		/// starts.
		/// </summary>
		public enum ComplexSampleHandling {
			Strict,
			Relaxed
		}

		// This class defines the root tables that will be parsed.
		YdfTable[] rootTables;
		ComplexSampleHandling complexSampleHandling;
		YdfChildTableControlRecord ctr = new YdfChildTableControlRecord();
		internal ParserState state = new ParserState();
		#region Constructors

		public YdfFrameParser(YdfTable[] rootTables)
			: this(rootTables, ComplexSampleHandling.Strict) {
		}

		public YdfFrameParser(YdfTable[] rootTables, ComplexSampleHandling complexSampleHandling) {
			this.rootTables = rootTables;
			this.complexSampleHandling = complexSampleHandling;
			state.Reset();
		}

		#endregion

		/// <summary>
		/// The complex sample currently being assembled. expectedBurstCount is -1 when no count was
		/// announced.
		/// </summary>
		public class ParserState {
			internal YdfSample currentMasterSample;
			internal uint currentMasterSampleNumber;
			internal YdfTableData currentBurst;
			internal int expectedBurstCount;
			internal int receivedBurstCount;

			public bool InSample {
				get { return currentMasterSample != null; }
			}

			public bool InBurst {
				get { return currentBurst != null && currentMasterSample != null; }
			}

			public uint CurrentMasterSampleNumber {
				get { return currentMasterSampleNumber; }
			}

			public YdfSample CurrentMasterSample {
				get { return currentMasterSample; }
			}

			public YdfTableData CurrentBurst {
				get { return currentBurst; }
			}

			public void Reset() {
				currentMasterSample = null;
				currentMasterSampleNumber = 0;
				currentBurst = null;
				expectedBurstCount = -1;
				receivedBurstCount = 0;
			}
		}

		public ParserState State {
			get {
				return state;
			}
		}

		#region Parsing

		public YdfTable[] RootTables {
			get {
				return rootTables;
			}
		}

		public void ParseYdfFrame(YdfFrameCode code, ByteArrayView data) {
			ParseYdfFrame(code, data, 0);
		}

		/// <summary>
		/// Parses a YDF frame.
		/// </summary>
		/// <param name="code">The code.</param>
		/// <param name="data">The data.</param>
		/// <param name="filePosition">File position</param>
		public void ParseYdfFrame(YdfFrameCode code, ByteArrayView data, long filePosition) {
			ushort code_ushort = unchecked((ushort)code);

			// Codes up to 0xC7 are sample frames, with the code itself serving as the table sin.
			// All higher codes are control frames.
			if( code_ushort <= unchecked(0xC7) )
				OnSamples(unchecked((ushort)code_ushort), data);
			else if( code == YdfFrameCode.ComplexSampleStart )
				OnSampleStart(data);
			else if( code == YdfFrameCode.ComplexSampleEnd )
				OnSampleEnd(data);
			else if( code == YdfFrameCode.ChildTable )
				OnChildTable(data);
			else if( code == YdfFrameCode.ChildTableStart )
				OnChildTableStart(data);
			else if( code == YdfFrameCode.ChildTableEnd )
				OnChildTableEnd(data);
			else
				Error(ErrorCode.Ydf_InvalidFrame);
		}

		void OnSamples(ushort sin, ByteArrayView data) {
			if( state.InSample ) {
				// While a burst is open, a frame whose sin matches that burst adds child samples
				// to it instead of being treated as root samples.
				if( state.InBurst && sin == state.currentBurst.Sin ) {
					int tss = state.currentBurst.Structure.TotalSampleSize;

					if( data.Size % tss != 0 ) {
						Error(ErrorCode.Ydf_InvalidFrame);
						return;
					}

					// This is the complex sample burst mode
					int cnt = data.Size / tss;

					for( int i = 0; i < cnt; ++i ) {
						ByteArrayView subData = data.Range(i * tss, tss);
						YdfDataView view = state.currentBurst.AddSampleAndReturnDataView();

						view.DataBuffer.Write(0, subData);
					}

					return;
				} else if( complexSampleHandling == ComplexSampleHandling.Strict ) {
					// In Strict mode, any other sample frame arriving inside a complex sample
					// discards that sample.
					state.Reset();
					Error(ErrorCode.Ydf_IncompleteSample);
					return;
				}
			}

			YdfTable table = rootTables.GetBySinOrNull(sin);

			if( table == null ) {
				Error(ErrorCode.Ydf_OutOfSequenceFrame);
				return;
			}

			int tableTss = table.Structure.TotalSampleSize;

			// The frame must hold a whole number of samples. A frame that is not a multiple of the
			// sample size is rejected entirely.
			if( data.Size % tableTss != 0 ) {
				Error(ErrorCode.Ydf_InvalidFrame);
				return;
			}

			int sampleCount = data.Size / tableTss;

			// In Relaxed mode a single-sample frame is treated as a complex sample master. Its
			// first four bytes hold the sample number.
			if( sampleCount == 1 && complexSampleHandling == ComplexSampleHandling.Relaxed ) {
				// Start of complex sample or a complex part is given.
				// If the complex sample number is not equal with the current master sample
				// a new master sample begins

				uint sampleNumber = data.Read<uint>(0);

				if( state.currentMasterSample != null && state.currentMasterSampleNumber != sampleNumber ) {
					// The previous master never finished properly
					state.Reset();
				}

				if( state.currentMasterSample == null )
					NewSample(sin, sampleNumber, data[0, tableTss]);
				else {
					// The complex sample number is equal with the current master sample number
					// We need to overwrite the current master sample
					state.currentMasterSample.DataBuffer.Write(0, data[0, tableTss]);
				}

				// Stores the possibly overwritten master in the table immediately, keeping it
				// current so that later bursts attach to it.
				state.currentMasterSample = table.AddSample(state.currentMasterSample);
				state.currentMasterSampleNumber = sampleNumber;
				state.currentBurst = null;
				state.expectedBurstCount = 0;
				state.receivedBurstCount = 0;
			} else {
				// Normal sample. We are at this point because we are not in a complex sample mode

				state.Reset();

				for( int i = 0; i < sampleCount; ++i ) {
					ByteArrayView subData = data.Range(i * tableTss, tableTss);
					YdfSample sample = table.NewSample();

					sample.DataBuffer.Write(0, subData);
				}
			}
		}

		void OnSampleStart(ByteArrayView data) {
			// The payload is a one-byte sin, a one-byte burst count, and then the master sample
			// bytes.
			if( data == null || data.Length < 2 ) {
				Error(ErrorCode.Ydf_InvalidFrame);
				return;
			}

			// A new start arriving mid-sample drops the old sample in Strict mode but stores it in
			// Relaxed mode.
			if( state.InSample ) {
				if( complexSampleHandling == ComplexSampleHandling.Strict )
					state.Reset();
				else
					CompleteSample();
			}

			byte sin = data.Read<byte>(0);
			byte burstCount = data.Read<byte>(1);

			ushort sin16 = unchecked((ushort)sin);

			// Here we use only the first data part, because we use master sample logic
			NewSample(sin16, 0, data[2, data.Length - 2]);
			// Set after NewSample, because NewSample resets the count to -1.
			state.expectedBurstCount = burstCount;
		}

		void OnSampleEnd(ByteArrayView data) {
			if( !state.InSample ) {
				Error(ErrorCode.Ydf_OutOfSequenceFrame);
				return;
			}

			if( data == null || data.Length < 2 ) {
				Error(ErrorCode.Ydf_InvalidFrame);
				return;
			}

			byte sin = data.Read<byte>(0);
			byte burstCount = data.Read<byte>(1);
			YdfSampleStructure structure = state.currentMasterSample.Structure;

			if( sin != structure.Sin ) {
				state.Reset();
				Error(ErrorCode.Ydf_OutOfSequenceFrame);
				return;
			}

			// The end frame may carry a replacement copy of the master data. It is applied only
			// when its length matches the sample size exactly.
			if( data.Length == ( int )structure.TotalSampleSize + 2 ) {
				state.currentMasterSample.DataBuffer.Write(0, data[2, ( int )structure.TotalSampleSize]);
			}

			// The announced burst count must match both the count given at the start and the
			// number of bursts actually received. Otherwise the sample is discarded.
			if( burstCount != state.expectedBurstCount || burstCount != state.receivedBurstCount ) {
				state.Reset();
				Error(ErrorCode.Ydf_OutOfSequenceFrame);
				return;
			}

			CompleteSample();
		}

		void OnChildTable(ByteArrayView data) {
			if( !state.InSample || state.InBurst ) {
				Error(ErrorCode.Ydf_OutOfSequenceFrame);
				return;
			}

			// A child-table frame begins with a 10-byte control record: sin, parent sin, parent
			// sample number and sample count.
			if( data == null || data.Length < 10 ) {
				Error(ErrorCode.Ydf_InvalidFrame);
				return;
			}

			ReadChildTableRecord(data);

			if( ctr.parentSin != state.currentMasterSample.Structure.Sin ) {
				state.Reset();
				Error(ErrorCode.Ydf_OutOfSequenceFrame);
				return;
			}

			// A master sample number of 0 means it is unknown, so the parent number is not
			// checked.
			if( state.currentMasterSampleNumber > 0 ) {
				if( ctr.parentSampleNumber != state.currentMasterSampleNumber ) {
					state.Reset();
					Error(ErrorCode.Ydf_OutOfSequenceFrame);
					return;
				}
			}

			data = data[10, data.Length - 10];

			YdfTableData burst = state.currentMasterSample.Bursts.GetBySinOrNull(ctr.sin);

			if( burst == null ) {
				Error(ErrorCode.Ydf_InvalidSample);
				return;
			}

			int tss = burst.Structure.TotalSampleSize;

			if( data.Size % tss != 0 ) {
				Error(ErrorCode.Ydf_InvalidFrame);
				return;
			}

			int cnt = data.Size / tss;

			for( int i = 0; i < cnt; ++i ) {
				ByteArrayView subData = data.Range(i * tss, tss);
				YdfDataView view = burst.AddSampleAndReturnDataView();

				view.DataBuffer.Write(0, subData);
			}

			// The burst is complete in this single frame, so memory is shrunk and it counts as one
			// received burst.
			burst.ShrinkMemory();

			++state.receivedBurstCount;
		}

		void OnChildTableStart(ByteArrayView data) {
			if( data == null || data.Length < 10 ) {
				Error(ErrorCode.Ydf_InvalidFrame);
				return;
			}

			ReadChildTableRecord(data);

			if( complexSampleHandling != ComplexSampleHandling.Relaxed ) {
				if( !state.InSample || state.InBurst ) {
					Error(ErrorCode.Ydf_OutOfSequenceFrame);
					return;
				}

				if(ctr.parentSin != state.currentMasterSample.Structure.Sin || 
					( state.currentMasterSampleNumber > 0 && ctr.parentSampleNumber != state.currentMasterSampleNumber )) {
					Error(ErrorCode.Ydf_OutOfSequenceFrame);
					return;
				}
			} else {
				// In Relaxed mode, a start for a different parent creates a fresh master sample
				// with no data, taken from the control record.
				if( !( state.InSample
				&& state.currentMasterSample.Structure.Sin == ctr.parentSin
				&& state.currentMasterSampleNumber == ctr.parentSampleNumber ) ) {

					state.Reset();

					// Create the master sample
					NewSample(ctr.parentSin, ctr.parentSampleNumber, null);

					// Check whether is a root table
					YdfTable rootTable = rootTables.GetBySinOrNull(ctr.parentSin);

					if( rootTable == null ) {
						Error(ErrorCode.Ydf_OutOfSequenceFrame);
						return;
					}

					// See whether we can use master sample no from the peer
					state.currentMasterSampleNumber = ctr.parentSampleNumber;
					state.currentBurst = null;
					state.expectedBurstCount = 0;
					state.receivedBurstCount = 0;
				} else if( state.InBurst ) {
					state.currentBurst = null;
					++state.receivedBurstCount;
				}
			}

			state.currentBurst = state.currentMasterSample.Bursts.GetBySinOrNull(ctr.sin);

			if( state.currentBurst == null )
				Error(ErrorCode.Ydf_InvalidSample);
		}

		void OnChildTableEnd(ByteArrayView data) {
			if( !state.InBurst ) {
				Error(ErrorCode.Ydf_OutOfSequenceFrame);
				return;
			}

			if( data == null || data.Length < 10 ) {
				Error(ErrorCode.Ydf_InvalidFrame);
				return;
			}

			// Copies the start record (it is a struct) before ReadChildTableRecord overwrites the
			// field.
			YdfChildTableControlRecord startCtr = ctr;

			ReadChildTableRecord(data);

			// This one must match the last ChildTableStart
			if( ctr.sin != state.currentBurst.Sin ) {
				Error(ErrorCode.Ydf_OutOfSequenceFrame);
				return;
			}

			if( state.currentMasterSampleNumber > 0 && ctr.parentSampleNumber != state.currentMasterSampleNumber ) {
				Error(ErrorCode.Ydf_OutOfSequenceFrame);
				return;
			}

			// Rejects an end count that disagrees with the samples actually received, unless the
			// start count was zero.
			if( startCtr.sampleCount != 0 && ctr.sampleCount != state.currentBurst.SampleCount ) {
				Error(ErrorCode.Ydf_OutOfSequenceFrame);
				return;
			}

			state.currentBurst.ShrinkMemory();
			state.currentBurst = null;
			++state.receivedBurstCount;
		}

		void NewSample(ushort sin, uint sampleNumber) {
			NewSample(sin, sampleNumber, null);
		}

		/// <summary>
		/// When data is given, the sample number is taken from its first four bytes and the
		/// sampleNumber argument is ignored. A length mismatch leaves the state unchanged.
		/// </summary>
		void NewSample(ushort sin, uint sampleNumber, ByteArrayView data) {
			YdfTable table = rootTables.GetBySinOrNull(sin);

			if( table == null ) {
				Error(ErrorCode.Ydf_InvalidSample);
				return;
			}

			YdfSampleStructure st = table.Structure;
			YdfSample sample = new YdfSample(st);

			if( data != null ) {
				if( data.Length != st.TotalSampleSize ) {
					Error(ErrorCode.Ydf_InvalidSample);
					return;
				}

				sample.DataBuffer.Write(0, data);
				sampleNumber = sample.DataBuffer.Read<uint>(0);
			}

			state.currentMasterSampleNumber = sampleNumber;
			state.currentMasterSample = sample;
			state.currentBurst = null;
			state.expectedBurstCount = -1;
		}

		/// <summary>
		/// Stores the master in its root table and always resets the state, even if the table
		/// lookup fails.
		/// </summary>
		void CompleteSample() {
			YdfTable table = rootTables.GetBySinOrNull(state.currentMasterSample.Structure.Sin);

			if( table != null )
				table.AddSample(state.currentMasterSample);
			else
				Error(ErrorCode.Ydf_InvalidSample);

			state.Reset();
		}

		struct YdfChildTableControlRecord {
			internal ushort sin;
			internal ushort parentSin;
			internal uint parentSampleNumber;
			internal ushort sampleCount;
		}

	
		/// <summary>
		/// Little-endian offsets are assumed to be whatever ByteArrayView.Read uses. The layout is
		/// sin@0, parentSin@2, parentSampleNumber@4, sampleCount@8.
		/// </summary>
		void ReadChildTableRecord(ByteArrayView data) {
			ctr.sin = data.Read<ushort>(0);
			ctr.parentSin = data.Read<ushort>(2);
			ctr.parentSampleNumber = data.Read<uint>(4);
			ctr.sampleCount = data.Read<ushort>(8);
		}


		#endregion
	}
}
