/*
 * Holds one sample of instrument readings as a mutable value type: scalar readings such as flow,
 * stage, depth and battery voltage, a set of velocity components, and per-cell arrays that
 * describe a velocity profile. Every property is a plain get/set pair over a private field, and
 * each setter returns early when the incoming value equals the stored one, so no other state or
 * event depends on the order of assignments. Because the type is a struct, assigning it copies
 * every scalar, while the array fields are copied as references, so two copies share the same cell
 * arrays.
 */
using System;

namespace Talrarel.Globals.Structures
{
    /// <summary>
    /// A default instance has every number at zero, Time at DateTime.MinValue and every array null,
    /// so readers of the cell arrays must handle null before a profile is assigned. Changing a
    /// property on a copy, such as a local variable taken from a collection, leaves the original
    /// untouched. The struct defines no constructor, so every field keeps that default until it is
    /// set through its property.
    /// </summary>
    public struct RealTimeData
    {
        #region Private members

        /// <summary>
        /// The sample count is stored as a double like every other reading here, so whole numbers
        /// round-trip exactly only up to 2^53.
        /// </summary>
        private double _sampleNumber;
        private DateTime _time;
        private double _flow;
        private double _stage;
        private double _depth;
        private double _temperature;
        private double _soundSpeed;
        private double _pressure;
        private double _batteryVoltage;
        private double _pitch;
        private double _roll;
        /// <summary>
        /// SystemInWater and SystemStatus are doubles, so any flag or code value they carry is
        /// compared with exact double equality in their setters.
        /// </summary>
        private double _systemInWater;
        private double _systemStatus;
        private double _meanVelocity;
        private double _velocityX;
        private double _velocityY;
        private double _velocityZ;
        private double _velocityE;
        private double _velocityBeam1;
        private double _velocityBeam2;
        private double _velocityBeam3;
        private double _velocityBeam4;

        /// <summary>
        /// NumberOfCells is a double, and nothing in this struct ties it to the length of any cell
        /// array, so callers must keep the count and the arrays consistent themselves.
        /// </summary>
        private double _blankingDistance;
        private double _cellSize;
        private double _numberOfCells;
        private double[] _velocityCellDistance;

        /// <summary>
        /// The struct holds only references to these arrays, so writing an element through any copy
        /// of the struct is visible through every other copy that shares that array.
        /// </summary>
        private double[] _velocityCellNumber;
        private double[] _velocityCellX;
        private double[] _velocityCellY;
        private double[] _velocityCellBeam1;
        private double[] _velocityCellBeam2;

        /// <summary>
        /// Nothing here checks that these arrays match the length of the other cell arrays; each
        /// setter accepts an array of any length, or null.
        /// </summary>
        private double[] _velocityCellStd1;
        private double[] _velocityCellStd2;
        private double[] _velocityCellAmp1;
        private double[] _velocityCellAmp2;

        #endregion //Private members

        #region Public Accessor Members

        public double BlankingDistance
        {
            get { return _blankingDistance; }
            set
            {
                // The early return only skips writing an identical value. With double ==, 0.0 and
                // -0.0 compare equal, so setting -0.0 over a stored 0.0 keeps the positive zero.
                if (_blankingDistance == value)
                    return;

                _blankingDistance = value;
            }
        }

        public double CellSize
        {
            get { return _cellSize; }
            set
            {
                if (_cellSize == value)
                    return;

                _cellSize = value;
            }
        }

        public double NumberOfCells
        {
            get { return _numberOfCells; }
            set
            {
                if (_numberOfCells == value)
                    return;

                _numberOfCells = value;
            }
        }

        /// <summary>
        /// For arrays this test is reference equality: a new array with identical contents still
        /// replaces the stored one, while the same instance is kept as it is, without copying.
        /// Assigning null when the field is already null is skipped the same way.
        /// </summary>
        public double[] VelocityCellDistance
        {
            get { return _velocityCellDistance; }
            set
            {
                if (_velocityCellDistance == value)
                    return;

                _velocityCellDistance = value;
            }
        }

        public double SampleNumber
        {
            get { return _sampleNumber; }
            set
            {
                if (_sampleNumber == value)
                    return;

                _sampleNumber = value;
            }
        }

        /// <summary>
        /// DateTime == compares ticks only and ignores Kind, so assigning a Utc value whose ticks
        /// equal those of a stored Local value hits the early return and keeps the old Kind.
        /// </summary>
        public DateTime Time
        {
            get { return _time; }
            set
            {
                if (_time == value)
                    return;

                _time = value;
            }
        }

        public double Flow
        {
            get { return _flow; }
            set {
                // NaN never equals itself, so assigning double.NaN passes this check and is stored
                // every time, as in every other double setter here.
                if (_flow == value)
                    return;

                _flow = value;
            }
        }

        public double Stage
        {
            get { return _stage; }
            set {
                if (_stage == value)
                    return;

                _stage = value;
            }
        }

        public double Depth
        {
            get { return _depth; }
            set
            {
                if (_depth == value)
                    return;

                _depth = value;
            }
        }

        public double Temperature
        {
            get { return _temperature; }
            set {
                if (_temperature == value)
                    return;

                _temperature = value;
            }
        }

        public double SoundSpeed
        {
            get { return _soundSpeed; }
            set
            {
                if (_soundSpeed == value)
                    return;

                _soundSpeed = value;
            }
        }

        public double Pressure
        {
            get { return _pressure; }
            set
            {
                if (_pressure == value)
                    return;

                _pressure = value;
            }
        }

        public double BatteryVoltage
        {
            get { return _batteryVoltage; }
            set
            {
                if (_batteryVoltage == value)
                    return;

                _batteryVoltage = value;
            }
        }

        public double Pitch
        {
            get { return _pitch; }
            set
            {
                if (_pitch == value)
                    return;

                _pitch = value;
            }
        }

        public double Roll
        {
            get { return _roll; }
            set
            {
                if (_roll == value)
                    return;

                _roll = value;
            }
        }

        public double SystemInWater
        {
            get { return _systemInWater; }
            set
            {
                if (_systemInWater == value)
                    return;

                _systemInWater = value;
            }
        }

        public double SystemStatus
        {
            get { return _systemStatus; }
            set
            {
                if (_systemStatus == value)
                    return;

                _systemStatus = value;
            }
        }

        /// <summary>
        /// The value is stored exactly as given. The struct does not derive it from VelocityX,
        /// VelocityY, VelocityZ or the beam values, so it can disagree with them.
        /// </summary>
        public double MeanVelocity
        {
            get { return _meanVelocity; }
            set
            {
                if (_meanVelocity == value)
                    return;

                _meanVelocity = value;
            }
        }

        public double VelocityX
        {
            get { return _velocityX; }
            set
            {
                if (_velocityX == value)
                    return;

                _velocityX = value;
            }
        }

        public double VelocityY
        {
            get { return _velocityY; }
            set
            {
                if (_velocityY == value)
                    return;

                _velocityY = value;
            }
        }

        public double VelocityZ
        {
            get { return _velocityZ; }
            set
            {
                if (_velocityZ == value)
                    return;

                _velocityZ = value;
            }
        }

        public double VelocityE
        {
            get { return _velocityE; }
            set
            {
                if (_velocityE == value)
                    return;

                _velocityE = value;
            }
        }

        public double VelocityBeam1
        {
            get { return _velocityBeam1; }
            set
            {
                if (_velocityBeam1 == value)
                    return;

                _velocityBeam1 = value;
            }
        }

        public double VelocityBeam2
        {
            get { return _velocityBeam2; }
            set
            {
                if (_velocityBeam2 == value)
                    return;

                _velocityBeam2 = value;
            }
        }

        public double VelocityBeam3
        {
            get { return _velocityBeam3; }
            set
            {
                if (_velocityBeam3 == value)
                    return;

                _velocityBeam3 = value;
            }
        }

        public double VelocityBeam4
        {
            get { return _velocityBeam4; }
            set
            {
                if (_velocityBeam4 == value)
                    return;

                _velocityBeam4 = value;
            }
        }

        public double[] VelocityCellNumber
        {
            get { return _velocityCellNumber; }
            set
            {
                if (_velocityCellNumber == value)
                    return;

                _velocityCellNumber = value;
            }
        }

        public double[] VelocityCellX
        {
            get { return _velocityCellX; }
            set
            {
                if (_velocityCellX == value)
                    return;

                _velocityCellX = value;
            }
        }

        public double[] VelocityCellY
        {
            get { return _velocityCellY; }
            set
            {
                if (_velocityCellY == value)
                    return;

                _velocityCellY = value;
            }
        }

        public double[] VelocityCellBeam1
        {
            get { return _velocityCellBeam1; }
            set
            {
                if (_velocityCellBeam1 == value)
                    return;

                _velocityCellBeam1 = value;
            }
        }

        public double[] VelocityCellBeam2
        {
            get { return _velocityCellBeam2; }
            set
            {
                if (_velocityCellBeam2 == value)
                    return;

                _velocityCellBeam2 = value;
            }
        }

        public double[] VelocityCellStd1
        {
            get { return _velocityCellStd1; }
            set
            {
                if (_velocityCellStd1 == value)
                    return;

                _velocityCellStd1 = value;
            }
        }

        public double[] VelocityCellStd2
        {
            get { return _velocityCellStd2; }
            set
            {
                if (_velocityCellStd2 == value)
                    return;

                _velocityCellStd2 = value;
            }
        }

        public double[] VelocityCellAmp1
        {
            get { return _velocityCellAmp1; }
            set
            {
                if (_velocityCellAmp1 == value)
                    return;

                _velocityCellAmp1 = value;
            }
        }

        public double[] VelocityCellAmp2
        {
            get { return _velocityCellAmp2; }
            set
            {
                if (_velocityCellAmp2 == value)
                    return;

                _velocityCellAmp2 = value;
            }
        }

        #endregion //Public Accessor Members
    }
}
