/*
 * Turns samples of the Aux table into AuxSample objects. The constructor resolves every accessor
 * once and locates the AuxProfile burst by name. ParseSample reuses these for each sample. It
 * reads the scalar and three-element fields first. Then it walks the burst entries to build one
 * range profile and three SNR profiles. Two fields are read through ReadFieldOrDefault with NaN as
 * the fallback value.
 */
using System;
using CALDAREX.Systems.Base;
using CALDAREX.Ydf;


namespace CALDAREX.Systems.Adv
{
	class AuxSampleParser : BaseSampleParser<AuxSample>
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
		/// Position of the AuxProfile burst within BurstStructures; ParseSample uses the same index
		/// on each sample's Bursts, so both lists must share one order.
		/// </summary>
		int auxProfileBurstIndex;

		public AuxSampleParser(YdfSampleStructure rootStructure)
			: base(rootStructure)
		{
			// Main aux fields
			accessorSampleNumber = rootStructure.GetFieldAccessOrNullAccess("SampleNumber");
			// Unlike AdvSampleParser, every accessor here comes from GetFieldAccessOrNullAccess,
			// and the ADV fields below omit the trailing 0 argument that AdvSampleParser passes.
			accessorNoiseLevel = rootStructure.GetFieldAccessOrNullAccess("NoiseLevel");
			accessorPeakPositionCm = rootStructure.GetFieldAccessOrNullAccess("PeakPosition", "cm");
			accessorPeakLevelDb = rootStructure.GetFieldAccessOrNullAccess("PeakLevel", "dB");
			accessorBoundaryRangeCm = rootStructure.GetFieldAccessOrNullAccess("BoundaryRange", "cm");
			accessorVelocityAmbiguityCms = rootStructure.GetFieldAccessOrNullAccess("VelocityAmbiguity", "cm/s");
			accessorMaxPingPrecisionCms = rootStructure.GetFieldAccessOrNullAccess("MaxPingPrecision", "cm/s");

			// Aux profile bursts fields
			auxProfileBurstIndex = rootStructure.BurstStructures.IndexOfName("AuxProfile");
			// Profile accessors come from the burst's own structure, not the root, because
			// ParseSample reads them from burst entries rather than from the sample.
			accessorSnrProfilesDb = rootStructure.BurstStructures[auxProfileBurstIndex].GetFieldAccessOrNullAccess("Snr", "dB");
			accessorRangeProfilesCm = rootStructure.BurstStructures[auxProfileBurstIndex].GetFieldAccessOrNullAccess("Range", "cm");

			// Sensor fields
			accessorVoltageV = rootStructure.GetFieldAccessOrNullAccess("Sensors.Voltage", "v");
			accessorTempC = rootStructure.GetFieldAccessOrNullAccess("Sensors.Temp", "C");
			accessorSoundSpeedMps = rootStructure.GetFieldAccessOrNullAccess("Sensors.SoundSpeed", "m/s");
			accessorPressureDbar = rootStructure.GetFieldAccessOrNullAccess("Sensors.Pressure", "dbar");
			accessorPressureRawCounts = rootStructure.GetFieldAccessOrNullAccess("Sensors.RawPressure", "count");
			accessorAccelerometer = rootStructure.GetFieldAccessOrNullAccess("Sensors.accelerometer");
			accessorPitchInDeg = rootStructure.GetFieldAccessOrNullAccess("Sensors.Pitch", "deg");
			accessorRollDeg = rootStructure.GetFieldAccessOrNullAccess("Sensors.Roll", "deg");
			accessorVelCms = rootStructure.GetFieldAccessOrNullAccess("ADV.Vel", "cm/s");
			accessorVelStdCms = rootStructure.GetFieldAccessOrNullAccess("ADV.VelStd", "cm/s");
			accessorSnrDb = rootStructure.GetFieldAccessOrNullAccess("ADV.SNR", "dB");
		}

		/// <summary>
		/// Returns a new AuxSample per call; the profile arrays are sized per sample, so different
		/// records may carry profiles of different length.
		/// </summary>
		public override AuxSample ParseSample(YdfSample ydfSample)
		{
			AuxSample s = new AuxSample();

			s.sampleNumber = (uint)ydfSample.ReadField(accessorSampleNumber);

			// read the noise levels, and the max SNR and SNR distance parameters
			for (int b = 0; b < 3; b++) {
				// Index b reads element b of each three-element field; the loop bound matches the
				// arrays preallocated with length 3.
				s.noiseLevel[b] = (float)ydfSample.ReadField(accessorNoiseLevel, b);
				s.peakPositionCm[b] = (float)ydfSample.ReadField(accessorPeakPositionCm, b); // in old aux files returns NA if not present
				s.peakLevelDb[b] = (float)ydfSample.ReadField(accessorPeakLevelDb, b); // in old aux files returns NA if not present
			}
			s.boundaryRangeCm = (float)ydfSample.ReadField(accessorBoundaryRangeCm);
			// With the NaN fallback, callers must test these values with float.IsNaN, because NaN
			// never compares equal to itself.
			s.velocityAmbiguityCms = (float)ydfSample.ReadFieldOrDefault(accessorVelocityAmbiguityCms, float.NaN); // in old aux files returns NA if not present
			s.maxPingPrecisionCms = (float)ydfSample.ReadFieldOrDefault(accessorMaxPingPrecisionCms, float.NaN); // in old aux files returns NA if not present

			// read the profiles
			var burst = ydfSample.Bursts[auxProfileBurstIndex];
			// Entry count of this sample's AuxProfile burst; zero gives empty profile arrays and
			// skips the fill loop below.
			var profileCount = burst.SampleCount;
			// Each index gets its own array, so the three SNR profiles never share storage.
			for (int b = 0; b < 3; b++) {
				float[] beamSnrs = new float[profileCount];
				s.snrProfilesDb[b] = beamSnrs;
			}
			s.rangeProfileCm = new float[profileCount];

			// Local alias of the same jagged array, so writes through it land in s.snrProfilesDb.
			float[][] beamSnrProfilesDb = s.snrProfilesDb;

			// Example: a burst of 4 entries fills indices 0 to 3 of rangeProfileCm and of all
			// three SNR arrays, with entry i giving one SNR per index b and a single range.
			for (int sampleIndex = 0; sampleIndex < profileCount; sampleIndex++) {
				// Indexing the burst yields one profile entry, whose fields are read with the
				// burst-level accessors.
				var profile = burst[sampleIndex];
				for (int b = 0; b < 3; b++) {
					beamSnrProfilesDb[b][sampleIndex] = (float)profile.ReadField(accessorSnrProfilesDb, b); // in old aux files returns NA if not present
				}
				// Range is one value per entry, shared by the three SNR profiles at that position.
				s.rangeProfileCm[sampleIndex] = (float)profile.ReadField(accessorRangeProfilesCm);
			}

			// read the sensor fields
			s.voltageV = (float)ydfSample.ReadField(accessorVoltageV);
			// Sensor reads repeat AdvSampleParser's paths and units, so both sample types report
			// these values in the same units.
			s.tempC = (float)ydfSample.ReadField(accessorTempC);
			s.soundSpeedMps = (float)ydfSample.ReadField(accessorSoundSpeedMps);
			s.pressureDbar = (float)ydfSample.ReadField(accessorPressureDbar);
			s.pressureRawCounts = (float)ydfSample.ReadField(accessorPressureRawCounts);
			s.accelerometer[0] = (float)ydfSample.ReadField(accessorAccelerometer, 0);
			s.accelerometer[1] = (float)ydfSample.ReadField(accessorAccelerometer, 1);
			s.accelerometer[2] = (float)ydfSample.ReadField(accessorAccelerometer, 2);
			s.pitchInDeg = (float)ydfSample.ReadField(accessorPitchInDeg);
			s.rollDeg = (float)ydfSample.ReadField(accessorRollDeg);
			// These are the same three-element reads as in the sample table, taken from the aux
			// record's own ADV fields.
			for (int b = 0; b < 3; b++) {
				s.velCms[b] = (float)ydfSample.ReadField(accessorVelCms, b);
				s.velStdCms[b] = (float)ydfSample.ReadField(accessorVelStdCms, b);
				s.snrDb[b] = (float)ydfSample.ReadField(accessorSnrDb, b);
			}

			return s;
		}
	}
}
