/*
 * Turns samples of the Samples table into AdvSample objects. The constructor resolves one field
 * accessor per value, by path and unit, a single time for the whole table. ParseSample then reuses
 * those accessors for every sample that BaseTable hands it. It casts each read to the field's
 * type, and it fills the three-element arrays index by index.
 */
using System;
using CALDAREX.Systems.Base;
using CALDAREX.Ydf;

namespace CALDAREX.Systems.Adv
{
	class AdvSampleParser : BaseSampleParser<AdvSample>
	{
		YdfDataAccess accessorSampleNumber;
		YdfDataAccess accessorTime;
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

		public AdvSampleParser(YdfSampleStructure rootStructure)
			: base(rootStructure)
		{
			accessorSampleNumber = rootStructure.GetFieldAccess("SampleNumber");
			// Time is requested in "ms" because ParseSample passes the value to
			// TimeSpan.FromMilliseconds; a different unit would scale every timestamp wrongly.
			accessorTime = rootStructure.GetFieldAccess("Time", "ms");
			accessorVoltageV = rootStructure.GetFieldAccess("Sensors.Voltage", "v");
			accessorTempC = rootStructure.GetFieldAccess("Sensors.Temp", "C");
			accessorSoundSpeedMps = rootStructure.GetFieldAccess("Sensors.SoundSpeed", "m/s");
			accessorPressureDbar = rootStructure.GetFieldAccess("Sensors.Pressure", "dbar");
			accessorPressureRawCounts = rootStructure.GetFieldAccess("Sensors.RawPressure", "count");
			accessorAccelerometer = rootStructure.GetFieldAccess("Sensors.accelerometer");
			accessorPitchInDeg = rootStructure.GetFieldAccess("Sensors.Pitch", "deg");
			accessorRollDeg = rootStructure.GetFieldAccess("Sensors.Roll", "deg");
			// Velocity, its spread and SNR are array fields whose elements 0 to 2 are read in
			// ParseSample's loop.
			accessorVelCms = rootStructure.GetFieldAccess("ADV.Vel", "cm/s", 0);
			accessorVelStdCms = rootStructure.GetFieldAccess("ADV.VelStd", "cm/s", 0);
			accessorSnrDb = rootStructure.GetFieldAccess("ADV.SNR", "dB", 0);
		}

		/// <summary>
		/// Builds a new AdvSample on every call, so each table index access returns an independent
		/// object that callers may change freely.
		/// </summary>
		public override AdvSample ParseSample(YdfSample ydfSample)
		{
			AdvSample s = new AdvSample();
			s.sampleNumber = (uint)ydfSample.ReadField(accessorSampleNumber);
			// Example: a stored Time of 1500 gives a TimeSpan of 1.5 seconds.
			s.timeSinceStart = System.TimeSpan.FromMilliseconds((double)ydfSample.ReadField(accessorTime));
			s.voltageV = (float)ydfSample.ReadField(accessorVoltageV);
			s.tempC = (float)ydfSample.ReadField(accessorTempC);
			s.soundSpeedMps = (float)ydfSample.ReadField(accessorSoundSpeedMps);
			s.pressureDbar = (float)ydfSample.ReadField(accessorPressureDbar);
			s.pressureRawCounts = (float)ydfSample.ReadField(accessorPressureRawCounts);
			// The accelerometer is one array field, read by element index 0, 1 and 2 into the
			// preallocated array.
			s.accelerometer[0] = (float)ydfSample.ReadField(accessorAccelerometer, 0);
			s.accelerometer[1] = (float)ydfSample.ReadField(accessorAccelerometer, 1);
			s.accelerometer[2] = (float)ydfSample.ReadField(accessorAccelerometer, 2);
			s.pitchInDeg = (float)ydfSample.ReadField(accessorPitchInDeg);
			s.rollDeg = (float)ydfSample.ReadField(accessorRollDeg);
			// The bound 3 matches the preallocated length of velCms, velStdCms and snrDb; a larger
			// bound would overrun them.
			for (int b = 0; b < 3; b++) {
				s.velCms[b] = (float)ydfSample.ReadField(accessorVelCms, b);
				s.velStdCms[b] = (float)ydfSample.ReadField(accessorVelStdCms, b);
				s.snrDb[b] = (float)ydfSample.ReadField(accessorSnrDb, b);
			}
			return s;
		}
	}
}
