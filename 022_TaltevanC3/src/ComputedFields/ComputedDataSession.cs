/*
 * Builds derived velocity fields from a data session. Init reads the coordinate-system setting and
 * takes time and heading/pitch/roll accessors from the master table. It then scans the root
 * structure, each sub-structure and each burst table for fields named "Vel" (any case), and gives
 * each one that has beam-set info a group of output arrays. Recompute appends a window of samples:
 * it loads HPR and times, loads each group's velocity and its Std, passes them through the son
 * processor into the beam, XYZ and, when heading exists, ENU and tilt-compensated frames, and
 * integrates distance made good for BT groups. samplesReady counts the finished samples, and
 * Recompute only continues from that count, so Init must come before RecomputeAll or Recompute.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Components3;
using System.Windows.Forms;

namespace Taltevan.C3.ComputedFields
{
    public class ComputedDataSession
    {
        //ColSys values
        // XYZ=0 BEAM=1 ENU=2 XYZTiltComp=3 ENUTiltComp=4
        private const string coordSysPreffix = "_";
        /// <summary>
        /// SampleTime accessor from the master table; null before Init or when absent, in which
        /// case Recompute passes null times to ComputeDmg.
        /// </summary>
        private Components3.YdfFastAccessor accTime;
        /// <summary>
        /// Whether this heading accessor is non-null decides if ENU and tilt fields are allocated
        /// in AddVelField and if HPR is built in Recompute, so both places stay consistent.
        /// </summary>
        private Components3.YdfFastAccessor accH;
        private Components3.YdfFastAccessor accP;
        private Components3.YdfFastAccessor accR;

      // statistical information about how long different operation takes
      private Collection perfData = new Components3.CollectionClass();

      /// <summary>
      /// Only magneticDeclinationRad is read here, added to heading in Recompute; assigning a new
      /// setup does not recompute anything by itself.
      /// </summary>
      private DataProcessingSetup setup = new DataProcessingSetup();
      private SonProcessor sonProcessor = new Components3.SonProcessorClass();
      private CoordSysValue sourceCoordSys = new CoordSysValue(CoordinateSituation.XYZ);
      /// <summary>
      /// One group per accepted Vel field, holding its accessors, beam-to-XYZ matrix and output
      /// arrays; those arrays are the same Data arrays registered in fields.
      /// </summary>
      private List<VelGroup> velGroups = new List<VelGroup>();
      /// <summary>
      /// Every output array created by AddComputedField, searched by the indexer and summed by
      /// GetMemoryUsage.
      /// </summary>
      private List<ComputedFieldData> fields = new List<ComputedFieldData>();
      /// <summary>
      /// Number of samples already computed, counted from the work area start; Recompute writes new
      /// output at this offset and then advances it.
      /// </summary>
      private uint samplesReady = 0;
      DataSession dataSession;
      /// <summary>
      /// Restarted on each Recompute; tick differences become microseconds as
      /// ticks*1000000/Frequency.
      /// </summary>
      private Stopwatch watch = new Stopwatch();

      /// <summary>
      /// Gets/Sets how data should be interpreted.
      /// When changing any fields in the setup, you need to recompute all values.
      /// You can do it by calling RecomputeAll() after changing setup.
      /// </summary>
      public DataProcessingSetup Setup
      {
         set { this.setup = value; }
         get { return setup; }
      }

      /// <summary>
      /// Returns number of currently used bytes in memory used by all fields
      /// Do not call it very often, since it needs to go over all fields and 
      /// could take long time if there are huge number of fields.
      /// </summary>
      /// <param name="colDetails">if non-null will have details of memory consumed by each individual field</param>
      /// <returns>memory consumed by the data in bytes.</returns>
      public uint GetMemoryUsage(Collection colDetails)
      {
         // Sums each field's MemoryUsage; with colDetails it adds one item per field keyed
         // "data:"+FullName and then "Total", e.g. fields of 400 and 600 bytes give Total 1000.
         uint total = 0;
         uint mem;
         foreach(ComputedFieldData info in fields)
         {
            mem = info.Data.MemoryUsage;
            if (colDetails != null)
               colDetails.AddItem("data:" + info.FullName,mem);
            total += mem;
         }     
         if (colDetails!=null)
            colDetails.AddItem("Total",total);
         return total;
      }

      public uint SamplesReady
      {
         get { return samplesReady; }
      }
      public List<ComputedFieldData> Fields { get { return fields;  } }
      
      /// <summary>
      /// Linear search on FullName ignoring case, so "vel_xyz" finds "Vel_xyz"; the first match
      /// wins and null means no match.
      /// </summary>
      public ComputedFieldData this[string name]
      {
         get
         {
            foreach (ComputedFieldData info in fields)
               if (String.Compare(info.FullName, name, true) == 0)
                  return info;
            return null;
         }
      }

      /// <summary>
      /// Discards all complited values and resets pointers to the source data.
      /// </summary>
      public void Reset()
      {
         // Clearing accH here means a later Init without heading will not reuse old orientation
         // data; setup and perfData are left as they are.
         accTime = accH = accP = accR = null;
         velGroups.Clear();
         fields.Clear();
         dataSession = null;
         samplesReady = 0;
      }

      /// <summary>
      /// Analyses data in the session and adds appropriate velocity/heading/pitch/roll fields.
      /// All previously known information is discarded.
      /// If dataSession==null - nothing will be done.
      /// </summary>
      public void Init(DataSession dataSession)
      {
         // Reset runs first so a null session leaves an empty object, and RecomputeAll then does
         // nothing.
         Reset();
         this.dataSession = dataSession;
         if (dataSession == null)
            return;
         
         // Fields are found before perfData is replaced; with settings, timings go under the
         // "DataProcessing" node of the session's performance data, otherwise into a standalone
         // collection.
         InitVelFields();
         if (dataSession.Settings!=null)
            perfData = (Collection)dataSession.Settings.PerformanceData.CreateNode("DataProcessing");
         else
            perfData = new CollectionClass(); //temp collection
      }

      private FastArray AddComputedField(string preffix, string name, string unit, byte peldetroType, ushort fieldCount,
         bool isBurst)
      {
         // FullName carries the prefix, but the field description gets only the bare name; the
         // returned Data array is what the caller's group writes into, so writes land in the
         // registered field.
         ComputedFieldData info = new ComputedFieldData();
            
         info.FullName = preffix+name;
         info.FieldInfo = new Components3.YdfFieldClass();
         info.FieldInfo.InitNew(name, unit, peldetroType, fieldCount);            
         info.IsBurstField = isBurst;
         fields.Add(info);
         return info.Data;
      }

      private void AddVelField(string preffix, string name, Components3.YdfFastAccessor acc, Components3.YdfFastAccessor accStd,
                        Components3.YdfField fi, YdfBurstTable burstTable)
      {
         // Skips the field entirely when no beam-set info matches the full name, so no output
         // arrays are created for it.
         string fullName=preffix+name;

         PeldetroFixedValue beamSetInfo = SensorInfoHelp.GetBeamSetInfoFromName(dataSession.SensorInfo, fullName);
         if (beamSetInfo==null)
            return;

         // Kind of group: any burst table gives ProfileVelGroup; otherwise a full name starting
         // with "BT" in any case, e.g. "BT.Vel", gives BtGroup; only the remaining fields keep
         // this plain VelGroup.
         VelGroup grp = new VelGroup(); //really used
         
         if (burstTable!=null)
            grp = new ProfileVelGroup();
         else
            if (fullName.StartsWith("BT", StringComparison.OrdinalIgnoreCase))
               grp = new BtGroup();

         grp.name=fullName;

          // Each output array is named prefix+name+suffix, e.g. prefix "BT." and "Vel" give
          // "BT.Vel_beam" and "BT.VelStd_beam"; the burst flag is set only for profile groups and
          // the size comes from the source field's FieldCount.
          grp.dataBeam = AddComputedField(preffix, name+"_beam", "m/s", YdfCommon.Single, fi.FieldCount, burstTable!=null);
          grp.dataBeamStd = AddComputedField(preffix, name+"Std_beam", "m/s", YdfCommon.Single, fi.FieldCount, burstTable != null);

          grp.dataXyz = AddComputedField(preffix, name+"_xyz", "m/s", YdfCommon.Single, fi.FieldCount, burstTable!=null);
          grp.dataXyzStd = AddComputedField(preffix, name+"Std_xyz", "m/s", YdfCommon.Single, fi.FieldCount, burstTable != null);
         
          // ENU and tilt arrays exist only with a heading accessor; without it these group members
          // are not set here, yet they are still passed to TransformVel.
          if (accH!=null)
          {
             grp.dataEnu = AddComputedField(preffix, name+"_enu", "m/s", YdfCommon.Single, fi.FieldCount, burstTable != null);
             grp.dataEnuStd = AddComputedField(preffix, name+"Std_enu", "m/s", YdfCommon.Single, fi.FieldCount, burstTable != null);
             grp.dataXyzTilt = AddComputedField(preffix, name + "_xyz+tilt", "m/s", YdfCommon.Single, fi.FieldCount, burstTable != null);
             grp.dataXyzTiltStd = AddComputedField(preffix, name + "Std_xyz+tilt", "m/s", YdfCommon.Single, fi.FieldCount, burstTable != null);
          }

          if (grp is BtGroup)
          {
              BtGroup btGrp = (BtGroup)grp;
              // DMG names use the prefix alone, not the field name, e.g. "BT.DMG_xyz"; XYZ DMG is
              // always made, ENU and tilt DMG only with heading.
              btGrp.dataDmgXyz = AddComputedField(preffix, "DMG_xyz", "m", YdfCommon.Single, fi.FieldCount, burstTable != null);
              if (accH!=null)
              {
                 btGrp.dataDmgEnu = AddComputedField(preffix, "DMG_enu", "m", YdfCommon.Single, fi.FieldCount, burstTable != null);
                 btGrp.dataDmgXyzTilt = AddComputedField(preffix, "DMG_xyz+tilt", "m", YdfCommon.Single, fi.FieldCount, burstTable != null);
              }
          }

         grp.accVel = acc;
         grp.accVelStd = accStd;

         // Sensor orientation is read from config as UInt8 and combined with the beam-set info
         // into the matrix used by every TransformVel call for this group.
         byte sensorOrientation = (byte)dataSession.GetCfgValue("setup.userSetup.sensorOrientation").get_ValueEx("",YdfCommon.UInt8);
         grp.beam2xyzMatrix = sonProcessor.SetupBeam2XyzMatrix(beamSetInfo, sensorOrientation);

         velGroups.Add(grp);

         if (grp is ProfileVelGroup)
         {
            ProfileVelGroup pg = (ProfileVelGroup)grp;
            // Cell count starts as the largest burst size over all bursts and is raised to the
            // setup's CellCount when that is larger, e.g. max burst 40 and CellCount 50 give 50.
            uint count = burstTable.GetMaxBurstSize(0, burstTable.BurstCount);
            
            // Allocate space for short leading profiles too (optional)
            PeldetroFixedValue setupStructure = SensorInfoHelp.GetSetupStructureFromBurst(dataSession.SensorInfo, burstTable.Structure.Name);
            if (setupStructure!=null)
            {
                // If the structure has a CellCount field
                object countCellFieldValue = setupStructure.Get("CellCount", "", YdfCommon.UInt16);
                if (countCellFieldValue != null)
                  {
                     ushort userCellCount = (ushort)countCellFieldValue;
                     if (userCellCount > count)
                        count = userCellCount;
                  }
            }
            
            // The last argument tells the group whether heading-dependent arrays were allocated.
            pg.InitProfile(burstTable, 0, count, accH != null);
         }
         else
            grp.Init(0, accH!=null);
      }

      private void FindVelFields(YdfBurstTable burstTable)
      {
        // Burst-table fields use the structure name plus "." as prefix and read through the burst
        // table's own accessors.
        YdfSampleStructure structure = burstTable.Structure;
        uint count = structure.FieldCount;
        for (uint i=0; i<count; i++)
        {
          YdfField field = structure[i];
          if (String.Compare(field.FieldName, "Vel", true) == 0)
          {
             YdfFastAccessor acc = burstTable.GetAccessor(field.FieldName, -1, "m/s", YdfCommon.Single);
             YdfFastAccessor accStd = burstTable.GetAccessor(field.FieldName + "Std", -1, "m/s", YdfCommon.Single);
             // Only the velocity accessor is required; a missing Std accessor still adds the
             // group.
             if (acc!=null)
                AddVelField(structure.Name+".", field.FieldName, acc, accStd, field, burstTable);
          }
        }      
      }

      private void FindVelFields(string preffix, YdfSampleStructure sampleStructure)
      {
         uint count = sampleStructure.FieldCount; 
         for (uint i = 0; i<count; i++)
         {
            YdfField field = sampleStructure[i];
            if (String.Compare(field.FieldName, "Vel", true) == 0)
            {
               // Root and sub-structure fields are read through the master table with the prefix
               // prepended, e.g. "Sub.Vel".
               YdfFastAccessor acc = (YdfFastAccessor)dataSession.MasterTable.GetAccessor(preffix + field.FieldName, -1, "m/s", YdfCommon.Single);
               YdfFastAccessor accStd = (YdfFastAccessor)dataSession.MasterTable.GetAccessor(preffix + field.FieldName + "Std", -1, "m/s", YdfCommon.Single);

               if (acc != null)
                  AddVelField(preffix, field.FieldName, acc, accStd, field, null);
            }
         }
      }

      private void InitVelFields()
      {
         //set coordinate system

         PeldetroFixedValue coordVal = dataSession.GetCfgValue("setup.UserSetup.CoordinateSystem");
         // Without a CoordinateSystem config value the source data is treated as XYZ.
         sourceCoordSys.val = (coordVal==null)?(byte)CoordinateSituation.XYZ:(byte)coordVal.get_ValueEx("",YdfCommon.UInt8);

         YdfTable table = dataSession.MasterTable;

         // Accessors must be set before any FindVelFields call, because AddVelField checks accH
         // while building groups.
         this.accTime = (YdfFastAccessor)table.GetAccessor("SampleTime", 0, "", YdfCommon.Long);
         accH = (YdfFastAccessor)table.GetAccessor("Compass.Heading", 0, "rad", YdfCommon.Single);
         accP = (YdfFastAccessor)table.GetAccessor("Compass.Pitch", 0, "rad", YdfCommon.Single);
         accR = (YdfFastAccessor)table.GetAccessor("Compass.Roll", 0, "rad", YdfCommon.Single);

         // Root structure with an empty prefix first, then each sub-structure as "name.", then
         // each burst table.
         FindVelFields("", table.Structure);
         uint i, count = table.SubStructureCount;
         for (i = 0; i < count; i++)
         {
            YdfSampleStructure ss = table.get_SubStructures(i);
            FindVelFields(table.get_SubStructureName(i) + ".", ss);
         }

         count = table.BurstTableCount;
         for (i = 0; i < count; i++)
         {
            YdfBurstTable burstTable = table.get_BurstTables(i);
            FindVelFields(burstTable);
         }
      }

      /// <summary>
      /// Recomputes all of the data from the master table
      /// This could take long time, so considert which data is needed
      /// and use appropriate Compute() call.
      /// </summary>
      public void RecomputeAll()
      {
         // Clears the counter and each group's data, then computes the whole session in one call
         // with detailed stats.
         samplesReady = 0;
         foreach (VelGroup grp in velGroups)
            grp.ResetData();
         if (dataSession != null)
            Recompute(0, dataSession.SampleCount, true);      
      }

      /// <summary>
      /// Computes data for specified samples from the master table.
      /// This function assume that all already computed samples are ok. For simplicity sake it is assumed that number of samples
      /// in the source files won't change. Sonar data should always append new samples to the end. Once sample
      /// value is committed, Taltevan routines assume it will not change.
      /// If not you call it correctly, data might be incorrect.
      /// </summary>
      /// <param name="startSample">start sample (usually equal to SamplesReady)</param>
      /// <param name="count">Number of samples to compute. If zero - nothing will be done.</param>
      /// <param name="detailedStats">If True, detailed performance data will be stored</param>
      public void Recompute(uint startSample, uint count, bool detailedStats)
      {
         // A zero count returns before dataSession is touched; any other count needs a session set
         // by Init.
         if (count == 0)
            return;

         // Reads are offset by the work area start, e.g. start index 100 and startSample 20 read
         // source row 120, while output is written at samplesReady.
         uint srcStart = startSample + dataSession.WorkArea.startSampleIndex;
         // A mismatch shows a message box and returns with nothing computed and samplesReady
         // unchanged.
         if (this.samplesReady != startSample)
         {
             MessageBox.Show("ComputedData.Recompute() samplesReady!=startSample");
             return;
         }

         FastArray HPR = null;
         YdfTable srcTable = dataSession.MasterTable;
         // perfData is cleared on every call, so it only ever holds the timings of the latest
         // call.
         perfData.Reset();
         watch.Reset(); watch.Start();

         //heading needed for scaling (of burst and average velocity)
         if (accH != null)
         {
            FastArray H = null, P = null, R = null;
            H = new FastArrayClass();
            P = new FastArrayClass();
            R = new FastArrayClass();

            H.Init(count, 0, 0, YdfCommon.Single);
            P.Init(count, 0, 0, YdfCommon.Single);
            R.Init(count, 0, 0, YdfCommon.Single);
            srcTable.GetArray(accH, srcStart, count, H);
            srcTable.GetArray(accP, srcStart, count, P);
            srcTable.GetArray(accR, srcStart, count, R);
            // Heading is scaled by 1 and offset by the magnetic declination before merging, so
            // every ENU and tilt result uses corrected heading.
            H.MulAddF(1, setup.magneticDeclinationRad);
            HPR = new FastArrayClass();
            // HPR stays null without heading; it is passed to TransformVel regardless and gates
            // the tilt and ENU DMG below.
            HPR.MergeFrom(H, P, R);
         }
         // Ticks are sampled after each stage to get per-stage times, e.g. 20000 ticks at 10000000
         // Hz give 2000 us.
         long hprTimeTicks = watch.ElapsedTicks;


         FastArray times = null;
         if (accTime != null)
         {
            times = new FastArrayClass();
            times.Init(count, 0, 0, YdfCommon.Long);
            srcTable.GetArray(accTime, srcStart, count, times);
         }
         long timeTimeTicks = watch.ElapsedTicks;

         if (detailedStats)
         {
            perfData.AddItem("sampleCount", (int)count);
            perfData.AddItem("HPR.load(us)", (int)(hprTimeTicks * 1000000 / Stopwatch.Frequency));
            perfData.AddItem("Time.load(us)", (int)((timeTimeTicks - hprTimeTicks) * 1000000 / Stopwatch.Frequency));
         }

         foreach (VelGroup grp in velGroups)
         {
             // A fresh buffer per group, filled first with velocity and then overwritten with its
             // Std of the same shape.
             FastArray tmpData = new FastArrayClass();
            
            if (grp is ProfileVelGroup)
            {
               //Get Velocity Data
               if (detailedStats)
                  hprTimeTicks = watch.ElapsedTicks;
               ProfileVelGroup pg = (ProfileVelGroup)grp;
               // Profile buffer is count samples by the same second and third dimensions as the
               // group's beam array.
               tmpData.Init(count, pg.dataBeam.get_Dims(1), pg.dataBeam.get_Dims(2), YdfCommon.Single);
               pg.burstTable.GetArray(grp.accVel, srcStart, count, tmpData);
               // Add(count) is called before TransformVel writes the count samples starting at
               // samplesReady.
               grp.Add(count);
               if (detailedStats)
               {
                  timeTimeTicks = watch.ElapsedTicks;
                  perfData.AddItem(grp.name + ".load:profile(us)", (int)((timeTimeTicks - hprTimeTicks) * 1000000 / Stopwatch.Frequency));
                  hprTimeTicks = watch.ElapsedTicks;
               }

               // Input is in sourceCoordSys; the four outputs receive the beam, XYZ, ENU and
               // tilt-compensated XYZ results for this window.
               sonProcessor.TransformVel(sourceCoordSys.val,
                                 grp.beam2xyzMatrix, HPR, tmpData,
                                 grp.dataBeam, grp.dataXyz, grp.dataEnu, grp.dataXyzTilt,
                                 0, samplesReady, count);
               if (detailedStats)
               {
                  timeTimeTicks = watch.ElapsedTicks;
                  perfData.AddItem(grp.name + ".transform:profile(us)", (int)((timeTimeTicks - hprTimeTicks) * 1000000 / Stopwatch.Frequency));
                  hprTimeTicks = watch.ElapsedTicks;
               }

                //Get Velocity STD Data
               pg.burstTable.GetArray(grp.accVelStd, srcStart, count, tmpData);
               if (detailedStats)
               {
                  timeTimeTicks = watch.ElapsedTicks;
                  perfData.AddItem(grp.name + "Std.load:profile(us)", (int)((timeTimeTicks - hprTimeTicks) * 1000000 / Stopwatch.Frequency));
                  hprTimeTicks = watch.ElapsedTicks;
               }

               sonProcessor.TransformVel(sourceCoordSys.val,
                                 grp.beam2xyzMatrix, HPR, tmpData,
                                 grp.dataBeamStd, grp.dataXyzStd, grp.dataEnuStd, grp.dataXyzTiltStd,
                                 0, samplesReady, count);
               if (detailedStats)
               {
                  timeTimeTicks = watch.ElapsedTicks;
                  perfData.AddItem(grp.name + "Std.transform:profile(us)", (int)((timeTimeTicks - hprTimeTicks) * 1000000 / Stopwatch.Frequency));
                  hprTimeTicks = watch.ElapsedTicks;
               }
            }
            else //averaged velocity
            {
               if (detailedStats)
                  hprTimeTicks = watch.ElapsedTicks;
               //Velocity
               tmpData.Init(count, grp.accVel.ElementCount, 0, YdfCommon.Single);
               grp.Add(count);
               srcTable.GetArray(grp.accVel, srcStart, count, tmpData);               
               if (detailedStats)
               {
                  timeTimeTicks = watch.ElapsedTicks;
                  perfData.AddItem(grp.name + ".load:vel(us)", (int)((timeTimeTicks - hprTimeTicks) * 1000000 / Stopwatch.Frequency));
                  hprTimeTicks = watch.ElapsedTicks;
               }
               // BT velocity is negated before transforming, so its frames and the DMG built from
               // dataXyz use the reversed sign.
               if (grp is BtGroup)
                  tmpData.MulAddF(-1f, 0);
               sonProcessor.TransformVel(sourceCoordSys.val,
                                 grp.beam2xyzMatrix, HPR, tmpData,
                                 grp.dataBeam, grp.dataXyz, grp.dataEnu, grp.dataXyzTilt,
                                 0, samplesReady, count);
               if (detailedStats)
               {
                  timeTimeTicks = watch.ElapsedTicks;
                  perfData.AddItem(grp.name + ".transform:vel(us)", (int)((timeTimeTicks - hprTimeTicks) * 1000000 / Stopwatch.Frequency));
                  hprTimeTicks = watch.ElapsedTicks;
               }

               //Velocity Std
               srcTable.GetArray(grp.accVelStd, srcStart, count, tmpData);
               if (detailedStats)
               {
                  timeTimeTicks = watch.ElapsedTicks;
                  perfData.AddItem(grp.name + "Std.load(us)", (int)((timeTimeTicks - hprTimeTicks) * 1000000 / Stopwatch.Frequency));
                  hprTimeTicks = watch.ElapsedTicks;
               }
                // The standard deviation buffer keeps its sign, since a spread is not reversed
                // along with the velocity.
               sonProcessor.TransformVel(sourceCoordSys.val,
                                 grp.beam2xyzMatrix, HPR, tmpData,
                                 grp.dataBeamStd, grp.dataXyzStd, grp.dataEnuStd, grp.dataXyzTiltStd,
                                 0, samplesReady, count);
               if (detailedStats)
               {
                  timeTimeTicks = watch.ElapsedTicks;
                  perfData.AddItem(grp.name + "Std.transform(us)", (int)((timeTimeTicks - hprTimeTicks) * 1000000 / Stopwatch.Frequency));
                  hprTimeTicks = watch.ElapsedTicks;
               }

                if (grp is BtGroup)
                {
                   //Compute Dmg
                    BtGroup btGrp = (BtGroup)grp;

                    // DMG integrates dataXyz over times, carrying dmgStateXyz between calls so
                    // each window continues from the previous total.
                    sonProcessor.ComputeDmg(times, (FastArray)btGrp.dataXyz,
                       btGrp.dataDmgXyz, btGrp.dmgStateXyz, 0, samplesReady, samplesReady, count);

                    // Tilt and ENU DMG need HPR, matching AddVelField, which only allocates those
                    // arrays when heading exists.
                    if (HPR != null)
                    {
                        sonProcessor.ComputeDmg(times, btGrp.dataXyzTilt,
                         btGrp.dataDmgXyzTilt, btGrp.dmgStateXyzTilt, 0, samplesReady, samplesReady, count);
                        sonProcessor.ComputeDmg(times, btGrp.dataEnu,
                           btGrp.dataDmgEnu, btGrp.dmgStateEnu, 0, samplesReady, samplesReady, count);
                    }
                    if (detailedStats)
                    {
                        timeTimeTicks = watch.ElapsedTicks;
                        perfData.AddItem(grp.name + ".compute:dmg(us)", (int)((timeTimeTicks - hprTimeTicks) * 1000000 / Stopwatch.Frequency));
                    }
                }
            }

            
         }
         // Advanced once after all groups, so the next call must start at this value.
         samplesReady += count;
         // Total time is stored even when detailedStats is false.
         perfData["Total:(us)"]=(int)(watch.ElapsedTicks*(1000000)/Stopwatch.Frequency);
      }

   }

}
