/*
 * Base for parsers that keep a sample structure and turn each YdfSample into one typed sample.
 */
using CALDAREX.Ydf;

namespace CALDAREX.Systems.Base
{
	abstract class BaseSampleParser<SampleType>
	{
		protected YdfSampleStructure rootStructure;

		public BaseSampleParser(YdfSampleStructure rootStructure)
		{
			this.rootStructure = rootStructure;
		}

		public abstract SampleType ParseSample(YdfSample ydfSample);
	}
}
