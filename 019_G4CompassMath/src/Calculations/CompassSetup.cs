using G4CompassMath.Enums;


namespace G4CompassMath.Calculations
{
    /// <summary>
    /// Holds the mounting settings passed to the heading, pitch and roll routines.
    /// </summary>
    public class CompassSetup
    {
        public CompassSetup(CompassOrientation compassOrientation,
                            SystemOrientation systemOrientation,
                            double[,] alignmentMatrix)
        {
            CompassOrientation = compassOrientation;
            SystemOrientation = systemOrientation;
            // The array reference is stored as given, so later changes to the caller's array show
            // up here.
            AlignmentMatrix = alignmentMatrix;
            
        }

        public CompassSetup()
        {
            Reset();
        }

        /// <summary>
        /// Compass Orientation. Value is one of:
        ///         kCompassOrientation_GameRoomLeft, 
        ///         kCompassOrientation_GameRoomRight, 
        ///         kCompassOrientation_CleanRoomVerticalLeft, 
        ///         kCompassOrientation_CleanRoomVerticalRight, 
        ///         kCompassOrientation_Up, 
        ///         kCompassOrientation_Down, 
        ///         kCompassOrientation_VehicleUp, 
        ///         kCompassOrientation_VehicleDown
        /// </summary>
        public CompassOrientation CompassOrientation { get; set; }

      

        /// <summary>
        /// Choices are, Up=0, Down=1
        /// </summary>
        public SystemOrientation SystemOrientation { get; set; }


        /// <summary>
        /// Alignment Matrix; A 3x3 MOF aligment matrix.
        /// </summary>
        public double[,] AlignmentMatrix { get; set; }


        /// <summary>
        /// Defaults are Up for compass orientation and Down for system orientation. The identity
        /// alignment makes ComputeHPR use the sensor frame unchanged.
        /// </summary>
        public void Reset()
        {
            this.CompassOrientation = CompassOrientation.kCompassOrientation_Up;
            this.SystemOrientation = SystemOrientation.kSystemOrientationDown;

            // A new array is made on each reset, so earlier holders of the old matrix are not
            // affected.
            this.AlignmentMatrix = new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } }; // default is identity
        }
    }
}
