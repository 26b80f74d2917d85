/*
 * Converts each raw sample of the ADV auxiliary table into an AuxSample, including a burst of
 * sub-samples that become SNR and range profiles. The constructor resolves accessors with
 * GetFieldAccessOrNullAccess and locates the burst named AuxProfile once. ParseSample reads scalar
 * and three-element fields from the main sample. It then walks the burst's sub-samples to fill
 * profile arrays sized to that burst's sample count. VelocityAmbiguity and MaxPingPrecision are
 * read with a NaN default.
 */
using CALDAREX.Peldetro;
using CALDAREX.Ydf;
using CALDAREX.Systems.Base;

namespace CALDAREX.Systems.Adv
{

	/// <summary>
	/// Internal class that translates YDFF samples to Adv typed samples.
	/// Uses named fields to read the sample data, which is robust against changes 
	/// to the sample structure in the file.
	/// </summary>
	internal class AuxSampleParser : BaseSampleParser<AuxSample>
	{

		YdfDataAccess accessorSampleNumber;

		YdfDataAccess accessorNoiseLevel;
		YdfDataAccess accessorPeakPositionCm;
		YdfDataAccess accessorPeakLevelDb;

		YdfDataAccess accessorBoundaryRangeCm;
		YdfDataAccess accessorVelocityAmbiguityCms;
		YdfDataAccess accessorMaxPingPrecisionCms;
		YdfDataAccess accessorSnrProfilesDb;
		YdfDataAccess accessorRangeProfilesCm;

		YdfDataAccess accessorVoltageV;
		YdfDataAccess accessorTempC;
		YdfDataAccess accessorSoundSpeedMps;
		YdfDataAccess accessorPressureDbar;
		YdfDataAccess accessorPressureRawCounts;
		YdfDataAccess accessorAccelerometer;
		YdfDataAccess accessorPitchInDeg;
		YdfDataAccess accessorRollDeg;

		YdfDataAccess accessorVelCms;
		YdfDataAccess accessorVelStdCms;
		YdfDataAccess accessorSnrDb;
		
		/// <summary>
		/// Position of the AuxProfile burst in the root structure's burst list. The same index
		/// selects that burst from every parsed sample's Bursts.
		/// </summary>
		int auxProfileBurstIndex;
	
		/// <summary>
		/// Every lookup uses the null-access variant, whose result can be a null accessor (IsNull,
		/// as the compass driver tests) when the structure lacks the field.
		/// </summary>
		public AuxSampleParser(YdfSampleStructure rootStructure) : base(rootStructure)
		{
			// Data field accessors for all sample fields
			this.accessorSampleNumber				= rootStructure.GetFieldAccessOrNullAccess("SampleNumber");
			
			this.accessorNoiseLevel					= rootStructure.GetFieldAccessOrNullAccess("NoiseLevel");
			this.accessorPeakPositionCm				= rootStructure.GetFieldAccessOrNullAccess("PeakPosition", "cm");
			this.accessorPeakLevelDb				= rootStructure.GetFieldAccessOrNullAccess("PeakLevel", "dB");

			this.accessorBoundaryRangeCm			= rootStructure.GetFieldAccessOrNullAccess("BoundaryRange", "cm");
			this.accessorVelocityAmbiguityCms		= rootStructure.GetFieldAccessOrNullAccess("VelocityAmbiguity", "cm/s");
			this.accessorMaxPingPrecisionCms		= rootStructure.GetFieldAccessOrNullAccess("MaxPingPrecision", "cm/s");
			// The burst index has to be found before the Snr and Range accessors, because those
			// two are resolved against that burst's own structure rather than the root.
			this.auxProfileBurstIndex				= rootStructure.BurstStructures.IndexOfName("AuxProfile");
			this.accessorSnrProfilesDb				= rootStructure.BurstStructures[auxProfileBurstIndex].GetFieldAccessOrNullAccess("Snr", "dB");
			this.accessorRangeProfilesCm			= rootStructure.BurstStructures[auxProfileBurstIndex].GetFieldAccessOrNullAccess("Range", "cm");
			
			this.accessorVoltageV					= rootStructure.GetFieldAccessOrNullAccess("Sensors.Voltage", "v");
			this.accessorTempC						= rootStructure.GetFieldAccessOrNullAccess("Sensors.Temp", "C");
			this.accessorSoundSpeedMps				= rootStructure.GetFieldAccessOrNullAccess("Sensors.SoundSpeed", "m/s");
			this.accessorPressureDbar				= rootStructure.GetFieldAccessOrNullAccess("Sensors.Pressure", "dbar");
			this.accessorPressureRawCounts			= rootStructure.GetFieldAccessOrNullAccess("Sensors.RawPressure", "count");
			this.accessorAccelerometer				= rootStructure.GetFieldAccessOrNullAccess("Sensors.accelerometer"); 
			this.accessorPitchInDeg					= rootStructure.GetFieldAccessOrNullAccess("Sensors.Pitch", "deg");
			this.accessorRollDeg					= rootStructure.GetFieldAccessOrNullAccess("Sensors.Roll", "deg");

			this.accessorVelCms						= rootStructure.GetFieldAccessOrNullAccess("ADV.Vel", "cm/s");
			this.accessorVelStdCms					= rootStructure.GetFieldAccessOrNullAccess("ADV.VelStd", "cm/s");
			this.accessorSnrDb						= rootStructure.GetFieldAccessOrNullAccess("ADV.SNR", "dB");
		}
		
		/// <summary>
		/// Generate typed sample from YDFF data
		/// </summary>
		public override AuxSample ParseSample(YdfSample ydfSample)
		{
			// Create a typed sample object
			AuxSample sample = new AuxSample();
			
			// Fill sample object with data from raw YDFF sample
			sample.sampleNumber					= (uint)	ydfSample.ReadField(accessorSampleNumber, 0);

			// Noise level, peak position and peak level are each read as three elements, indices 0
			// to 2.
			for (int cellIndex = 0; cellIndex < 3; cellIndex++)
			{
				sample.noiseLevel[cellIndex]		= (float) ydfSample.ReadField(accessorNoiseLevel, cellIndex); 
				sample.peakPositionCm[cellIndex]	= (float) ydfSample.ReadField(accessorPeakPositionCm, cellIndex);
				sample.peakLevelDb[cellIndex]		= (float) ydfSample.ReadField(accessorPeakLevelDb, cellIndex);
			}
			
			sample.boundaryRangeCm				= (float) ydfSample.ReadField(accessorBoundaryRangeCm, 0);
			// These two reads pass NaN as the default, so a value that cannot be read shows up as
			// NaN in the typed sample.
			sample.velocityAmbiguityCms			= (float) ydfSample.ReadFieldOrDefault(float.NaN, accessorVelocityAmbiguityCms);
			sample.maxPingPrecisionCms			= (float) ydfSample.ReadFieldOrDefault(float.NaN, accessorMaxPingPrecisionCms);

			// This burst is taken from the current sample at the index found in the constructor.
			// Its SampleCount sets the length of every profile array, so profile lengths can
			// differ from one sample to the next.
			YdfBurstData auxBurst = ydfSample.Bursts[auxProfileBurstIndex];
			int rangeCellCount = auxBurst.SampleCount;
			for (int cellIndex = 0; cellIndex < 3; cellIndex++)
			{
				// Each of the three SNR profiles gets its own array of rangeCellCount floats. A
				// burst with zero sub-samples gives empty arrays, and the fill loop below then
				// does nothing.
				sample.snrProfilesDb[cellIndex] = new float [rangeCellCount];
			}
			sample.rangeProfileCm = new float [rangeCellCount];
			
			// A local reference to the same jagged array, used only to keep the inner write short.
			float[][] snrProfilesDb = sample.snrProfilesDb;
			for (int sampleIndex = 0; sampleIndex < rangeCellCount; sampleIndex++)
			{
				// Each burst sub-sample is one range cell, holding three SNR elements (one per
				// profile) and a single range value at index 0.
				YdfSample subSample = auxBurst[sampleIndex];
				for (int cellIndex = 0; cellIndex < 3; cellIndex++)
				{
					// For sampleIndex 4, SNR elements 0, 1 and 2 of sub-sample 4 land in
					// snrProfilesDb[0][4], [1][4] and [2][4].
					snrProfilesDb[cellIndex][sampleIndex]	= (float) subSample.ReadField(accessorSnrProfilesDb, cellIndex);
				}

				sample.rangeProfileCm[sampleIndex]	= (float) subSample.ReadField(accessorRangeProfilesCm, 0);
			}

			// The sensor and velocity fields below use the same names and units as the main ADV
			// sample parser, read from the root sample.
			sample.voltageV					= (float)	ydfSample.ReadField(accessorVoltageV, 0);
			sample.tempC					= (float)	ydfSample.ReadField(accessorTempC, 0);
			sample.soundSpeedMps			= (float)	ydfSample.ReadField(accessorSoundSpeedMps, 0);
			sample.pressureDbar				= (float)	ydfSample.ReadField(accessorPressureDbar, 0);
			sample.pressureRawCounts		= (float)	ydfSample.ReadField(accessorPressureRawCounts, 0);
			sample.accelerometer[0]			= (float)	ydfSample.ReadField(accessorAccelerometer, 0);
			sample.accelerometer[1]			= (float)	ydfSample.ReadField(accessorAccelerometer, 1);
			sample.accelerometer[2]			= (float)	ydfSample.ReadField(accessorAccelerometer, 2);
			sample.pitchInDeg				= (float)	ydfSample.ReadField(accessorPitchInDeg, 0);
			sample.rollDeg					= (float)	ydfSample.ReadField(accessorRollDeg, 0);

			for (int cellIndex = 0; cellIndex < 3; cellIndex++)
			{
				sample.velCms[cellIndex]	= (float) ydfSample.ReadField(accessorVelCms, cellIndex);
				sample.velStdCms[cellIndex]	= (float) ydfSample.ReadField(accessorVelStdCms, cellIndex);
				sample.snrDb[cellIndex]		= (float) ydfSample.ReadField(accessorSnrDb, cellIndex);
			}

 			return sample;
		}
	}
}
