// Use this to define how you want the map to be calculated.
// This is fed to CoverageAnalyzer.Compute.

namespace G4CompassMath.Calculations
{
    
    public class CoverageSetup
    {
		public CoverageSetup() {
			// A height of zero makes Compute run the progressive series of passes.
			CellHeight = 0;
			CellWidth = 10;
			TiltRangeMin = -90;
			TiltRangeMax = 90;
			MaxUndefinedVerticalStripInDegrees = 60;
			MaxUndefinedHorizontalStripInDegrees = 60;
		}
        public double CellHeight { get; set; }
        public double CellWidth { get; set; }
        public double TiltRangeMin { get; set; }
        public double TiltRangeMax { get; set; }
       
        public double MaxUndefinedVerticalStripInDegrees { get; set; }
        public double MaxUndefinedHorizontalStripInDegrees { get; set; }
    }

}
