/*
 * Converts each raw sample of the ADV sample table into an AdvSample. The constructor looks up
 * every field once by dotted name and, for most fields, a unit string. ParseSample then reads each
 * accessor by element index and casts the result to the typed member, so no name lookup happens
 * per sample. The time field is read in milliseconds and turned into a TimeSpan.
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
	public class AdvSampleParser : BaseSampleParser<AdvSample>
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
	
		/// <summary>
		/// Every accessor is resolved here and reused for each sample. GetFieldAccess is used
		/// throughout, unlike the null-access variant in the auxiliary parser.
		/// </summary>
		public AdvSampleParser(YdfSampleStructure rootStructure) : base(rootStructure)
		{
			// Data field accessors for all sample fields
			this.accessorSampleNumber		= rootStructure.GetFieldAccess("SampleNumber");
			// The time field is requested in "ms" to match the FromMilliseconds conversion in
			// ParseSample.
			this.accessorTime				= rootStructure.GetFieldAccess("Time", "ms");
			
			this.accessorVoltageV			= rootStructure.GetFieldAccess("Sensors.Voltage", "v");
			this.accessorTempC				= rootStructure.GetFieldAccess("Sensors.Temp", "C");
			this.accessorSoundSpeedMps		= rootStructure.GetFieldAccess("Sensors.SoundSpeed", "m/s");
			this.accessorPressureDbar		= rootStructure.GetFieldAccess("Sensors.Pressure", "dbar");
			this.accessorPressureRawCounts	= rootStructure.GetFieldAccess("Sensors.RawPressure", "count");
			// No unit is requested for the accelerometer. Its three elements are read by index 0
			// to 2.
			this.accessorAccelerometer		= rootStructure.GetFieldAccess("Sensors.accelerometer"); 
			this.accessorPitchInDeg			= rootStructure.GetFieldAccess("Sensors.Pitch", "deg");
			this.accessorRollDeg			= rootStructure.GetFieldAccess("Sensors.Roll", "deg");

			this.accessorVelCms				= rootStructure.GetFieldAccess("ADV.Vel", "cm/s");
			this.accessorVelStdCms			= rootStructure.GetFieldAccess("ADV.VelStd", "cm/s");
			this.accessorSnrDb				= rootStructure.GetFieldAccess("ADV.SNR", "dB");
		}
		
		/// <summary>
		/// Generate typed sample from YDFF data
		/// </summary>
		public override AdvSample ParseSample(YdfSample ydfSample)
		{
			// Create a typed sample object
			AdvSample sample = new AdvSample();
			
			// Fill sample object with data from raw YDFF sample
			sample.sampleNumber				= (uint)	ydfSample.ReadField(accessorSampleNumber, 0);
			// The millisecond reading is widened to double before conversion. For example, a
			// reading of 1500 becomes a TimeSpan of 1.5 seconds.
			sample.timeSinceStart			= System.TimeSpan.FromMilliseconds(
													(double) ydfSample.ReadField(accessorTime, 0)
											);

			sample.voltageV					= (float) ydfSample.ReadField(accessorVoltageV, 0);
			sample.tempC					= (float) ydfSample.ReadField(accessorTempC, 0);
			sample.soundSpeedMps			= (float) ydfSample.ReadField(accessorSoundSpeedMps, 0);
			sample.pressureDbar				= (float) ydfSample.ReadField(accessorPressureDbar, 0);
			sample.pressureRawCounts		= (float) ydfSample.ReadField(accessorPressureRawCounts, 0);
			sample.accelerometer[0]			= (float) ydfSample.ReadField(accessorAccelerometer, 0);
			sample.accelerometer[1]			= (float) ydfSample.ReadField(accessorAccelerometer, 1);
			sample.accelerometer[2]			= (float) ydfSample.ReadField(accessorAccelerometer, 2);
			sample.pitchInDeg				= (float) ydfSample.ReadField(accessorPitchInDeg, 0);
			sample.rollDeg					= (float) ydfSample.ReadField(accessorRollDeg, 0);

			// Vel, VelStd and SNR are each read as three elements, indices 0 to 2, into the
			// three-element arrays that AdvSample preallocates.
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
