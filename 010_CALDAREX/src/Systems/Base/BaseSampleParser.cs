using CALDAREX.Ydf;

namespace CALDAREX.Systems.Base
{

	/// <summary>
	/// Internal class that translates YDFF samples to typed samples.
	/// Uses named fields to read the sample data, which is robust against changes 
	/// to the sample structure in the file.
	/// </summary>
	public abstract class BaseSampleParser<SampleType>
	{
		/// <summary>
		/// Parsers resolve field accessors from this structure once, in their constructor, and
		/// reuse them for every sample.
		/// </summary>
		protected internal YdfSampleStructure rootStructure;

		public abstract SampleType ParseSample(YdfSample ydfSample);

		protected internal BaseSampleParser(YdfSampleStructure rootStructure)
		{
			this.rootStructure = rootStructure;
		}
	}

}
