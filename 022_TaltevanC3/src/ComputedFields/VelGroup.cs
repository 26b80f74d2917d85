using System;
using Components3;


namespace Taltevan.C3.ComputedFields
{
	/// <summary>
	/// Velocity arrays for one group in beam, xyz and enu coordinates, each with a matching
	/// standard-deviation array.
	/// </summary>
	class VelGroup
	{
		/// <summary>
		/// Element type code passed to every FastArray.Init in this file.
		/// </summary>
		protected const byte faFloc4 = 11;

		public string name = "###";
		public FastArray dataBeam = new FastArray();
		public FastArray dataXyz = new FastArray();
		public FastArray dataEnu = new FastArray();
		public FastArray dataXyzTilt = new FastArray();

		public FastArray dataBeamStd = new FastArray();
		public FastArray dataXyzStd = new FastArray();
		public FastArray dataEnuStd = new FastArray();
		public FastArray dataXyzTiltStd = new FastArray();

		public YdfFastAccessor accVel;
		public YdfFastAccessor accVelStd;

		public FastArray beam2xyzMatrix;

		public virtual void Init(UInt32 count, bool compassAvail)
		{
			// Each sample holds four values.
			dataBeam.Init(count, 4, 0, faFloc4, null);
			dataXyz.Init(count, 4, 0, faFloc4, null);
			dataBeamStd.Init (count, 4, 0, faFloc4, null);
			dataXyzStd.Init(count, 4, 0, faFloc4, null);

			// The enu and tilt arrays exist only when a compass is available; otherwise they are
			// null. Add and ResetData test dataEnu alone for all four.
			if (compassAvail)
			{
				dataEnu.Init(count, 4, 0, faFloc4, null);
				dataXyzTilt.Init(count, 4, 0, faFloc4, null);
				dataEnuStd.Init(count, 4, 0, faFloc4, null);
				dataXyzTiltStd.Init(count, 4, 0, faFloc4, null);
			}
			else
			{
				dataEnu = null;
				dataXyzTilt = null;
				dataEnuStd = null;
				dataXyzTiltStd = null;
			}
		}

		public virtual void Add(UInt32 count)
		{
			dataBeam.Add(count);
			dataXyz.Add(count);
			dataBeamStd.Add(count);
			dataXyzStd.Add(count);

			if (dataEnu != null)
			{
				dataEnu.Add(count);
				dataXyzTilt.Add(count);
				dataEnuStd.Add(count);
				dataXyzTiltStd.Add(count);
			}
		}

		public virtual void ResetData()
		{
			dataBeam.Reset();
			dataXyz.Reset();
			dataBeamStd.Reset();
			dataXyzStd.Reset();

			if (dataEnu != null)
			{
				dataEnu.Reset();
				dataXyzTilt.Reset();
				dataEnuStd.Reset();
				dataXyzTiltStd.Reset();
			}
		}
	}

	/// <summary>
	/// Adds a cell dimension: each array is count samples by maxCellCount cells by four values.
	/// </summary>
	class ProfileVelGroup: VelGroup
	{
		public YdfBurstTable burstTable;

		/// <summary>
		/// Replaces base Init instead of calling it. The same compass rule for null arrays applies.
		/// </summary>
		public virtual void InitProfile(YdfBurstTable burstTable, UInt32 count, UInt32 maxCellCount, bool compassAvail)
		{
			this.burstTable = burstTable;
			dataBeam.Init(count, maxCellCount, 4, faFloc4, null);
			dataXyz.Init(count, maxCellCount, 4, faFloc4, null);
			dataBeamStd.Init(count, maxCellCount, 4, faFloc4, null);
			dataXyzStd.Init(count, maxCellCount, 4, faFloc4, null);

			if (compassAvail)
			{
				dataEnu.Init(count, maxCellCount, 4, faFloc4, null);
				dataXyzTilt.Init(count, maxCellCount, 4, faFloc4, null);
				dataEnuStd.Init(count, maxCellCount, 4, faFloc4, null);
				dataXyzTiltStd.Init(count, maxCellCount, 4, faFloc4, null);
			}
			else
			{
				dataEnu = null;
				dataXyzTilt = null;
				dataEnuStd = null;
				dataXyzTiltStd = null;
			}
		}
	}

	class BtGroup : VelGroup
	{
		public FastArray dataDmgXyz;
		public FastArray dataDmgEnu;
		public FastArray dataDmgXyzTilt;

		public FastArray dmgStateXyz;
		public FastArray dmgStateEnu;
		public FastArray dmgStateXyzTilt;

		/// <summary>
		/// A value of -1 means no good sample yet. Init sets it back to -1.
		/// </summary>
		public int lastGoodSample = -1;

		public override void Init(UInt32 count, bool compassAvail)
		{
			base.Init(count, compassAvail);

			dataDmgXyz = new Components3.FastArray();
			dataDmgXyz.Init(count, 4, 0, faFloc4, null);
			// The state arrays are created empty here and are never sized by Init.
			dmgStateXyz = new Components3.FastArray();

			if (compassAvail)
			{
				dataDmgEnu = new Components3.FastArray();
				dataDmgEnu.Init(count, 4, 0, faFloc4, null);
				dataDmgXyzTilt = new Components3.FastArray();
				dataDmgXyzTilt.Init(count, 4, 0, faFloc4, null);
				dmgStateEnu = new Components3.FastArray();
				dmgStateXyzTilt = new Components3.FastArray();
			}
			else
			{
				dataDmgEnu = null;
				dataDmgXyzTilt = null;
				dmgStateEnu = null;
				dmgStateXyzTilt = null;
			}

			lastGoodSample = -1;
		}

		public override void Add(UInt32 count)
		{
			base.Add(count); 
			
			dataDmgXyz.Add(count);

			if (dataEnu != null)
			{
				dataDmgEnu.Add(count);
				dataDmgXyzTilt.Add(count);
			}
		}

		public override void ResetData()
		{
			base.ResetData();

			dataDmgXyz.Reset();
			dmgStateXyz.Reset();

			if (dataEnu != null)
			{
				dataDmgEnu.Reset();
				dataDmgXyzTilt.Reset();
				dmgStateEnu.Reset();
				dmgStateXyzTilt.Reset();
			}
		}
	}
}
