using System.Collections.Generic;
using System.Linq;
using System;

using CALDAREX.Collections;
using CALDAREX.Ycp;
using CALDAREX.Yss;
using CALDAREX.Peldetro;

namespace CALDAREX.Systems.Taltevan
{
	/// <summary>
	/// Saves and loads sensor configurations to and from ini files
	/// </summary>
	public static class ConfigurationLoader
	{
		public static void SaveConfigurationToIniFile(YcpMaster ycp, string iniPath)
		{
			SaveConfigurationToIniFile(ycp, null, iniPath, true, true, true);
		}

		public static void SaveConfigurationToIniFile(YcpMaster ycp, YssSensorInfo sensorInfo, string iniPath, bool saveInfo, bool saveCfg, bool saveSetup)
		{
			if (sensorInfo == null)
			{
				// Not sure it is allways a good idea to properly wake up for a anther sensor state
				YssMaster ss = new YssMaster(ycp);
				sensorInfo = ss.GetSensorInfo(null);
			}

			// An empty string excludes that group from the collection.
			Collection col = PeldetroCollectionIo.ToCollection(sensorInfo.SensorConfiguration, saveInfo ? "info" : "", saveCfg ? "cfg" : "", saveSetup ? "*setup" : "");
			col.SaveToIniFile(iniPath);
		}

		public static void SaveConfigurationStructsToIniFile(string iniPath, PeldetroStructureList structList)
		{
			Collection col = PeldetroCollectionIo.ToCollection(structList);
			col.SaveToIniFile(iniPath);
		}

		public static PeldetroStructureList LoadConfigurationStructsFromIniFile(string iniPath, PeldetroStructureList structList, ErrorHandler errorHandler)
		{
			Collection col = Collection.ReadFromIniFile(iniPath);

			for (var i = col.Nodes.Count-1; i>=0; i--)
			{
				Collection structCollection = col.Nodes[i];
				var structName = col.Nodes.Name(i);
				var structType = structList.FindStructByName(structName);
			}
			return PeldetroCollectionIo.ApplyCollection(structList, col, errorHandler);
		}

		public static void LoadConfigurationFromIniFile(YcpMaster ycp, YssSensorInfo sensorInfo, string iniPath, ErrorHandler errorHandler)
		{
			Collection col = Collection.ReadFromIniFile(iniPath);
			LoadConfigurationFromCollection(ycp, sensorInfo, col, errorHandler);
		}

		public static void LoadConfigurationFromCollection(YcpMaster ycp, YssSensorInfo sensorInfo, Collection col, ErrorHandler errorHandler)
		{
			if (sensorInfo == null)
			{
				// Not sure it is allways a good idea to properly wake up for a another sensor state
				YssMaster ss = new YssMaster(ycp);
				sensorInfo = ss.GetSensorInfo(null);
			}

			// Iterate through all structures in collection
			var conflictedValues = new List<PeldetroValue>();
			// Iterates backwards so that deleting node i does not shift nodes that have not been
			// visited yet.
			for (var i = col.Nodes.Count - 1; i >= 0; i--)
			{
				Collection structCollection = col.Nodes[i];
				var structName = col.Nodes.Name(i);

				if (sensorInfo.SensorConfiguration.FindStructByName(structName) == null)
				{
					// This struct (a 'setup' property) does not exists currently. Check if it must be created
					var refStruct = ycp.GetVarValue(structName, 3000);
					var chkStruct = refStruct.Copy();
					PeldetroCollectionIo.ReadFromCollection(chkStruct, structCollection, errorHandler);
					// Only structs whose file values differ from the instrument's current values
					// are set separately; matching ones stay in the collection.
					if (chkStruct.Equals(refStruct) == false)
					{
						// The values differ from the new structure. We must create a new
						col.Nodes.Delete(i);

						conflictedValues.Add(chkStruct);
					}
				}
			}

			// If there were any conflicts, make any sences
			var sensorStructs = PeldetroCollectionIo.ApplyCollection(sensorInfo.SensorConfiguration, col, errorHandler);
			sensorStructs.AddRange(conflictedValues);

			var ident = sensorStructs.FindStructByName("info");
			var identNew = sensorStructs.FindStructByName("IdentificationInfo");
			if (sensorStructs.FindStructByName("cfg") != null || ident != null || identNew != null)
			{
				// Identification or cfg structs need system access before they are written.
				ycp.SendCommand("systemaccess", "101");
				ycp.WaitForResultPacket(PeldetroDataType.NoData);
			}

			var extra = false;
			if (identNew != null)
			{
				ycp.SetVarValue("IdentificationInfo", identNew);
				sensorStructs.Remove(identNew);
				extra = true;
			}

			if (ident != null)
			{
				ycp.SetVarValue("Info", ident);
				sensorStructs.Remove(ident);
				extra = true;
			}

			if (extra)
			{
				// After identification is written, the configuration is reset before the remaining
				// structs are set.
				ycp.SendCommand("resetCfg");
				ycp.WaitForResultPacket(PeldetroDataType.NoData);
			}

			ycp.SetVarValues(sensorStructs);
		}

		public static void LoadConfigurationFromIniFile(YcpMaster ycp, string iniPath, ErrorHandler errorHandler = null)
		{
			LoadConfigurationFromIniFile(ycp, null, iniPath, errorHandler);
		}
	}
}
