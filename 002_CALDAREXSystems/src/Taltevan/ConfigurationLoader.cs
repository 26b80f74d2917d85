/*
 * Moves sensor configuration between a device connection (YcpMaster) and INI files by way of
 * Peldetro Collection objects. When no sensor info is passed in, saving and loading query it from
 * the device through a new YssMaster. Loading splits the file's nodes into two kinds. Nodes known
 * to the sensor configuration are applied as structs. Other nodes are read as device variables and
 * kept only when they differ from the device's current value. Writes follow a set order:
 * systemaccess if needed, then IdentificationInfo and Info, then resetCfg, then everything else.
 */
using CALDAREX.Collections;
using CALDAREX.Ycp;
using CALDAREX.Yss;
using CALDAREX.Peldetro;
using System;
using System.Collections.Generic;
using static CALDAREX.Peldetro.PeldetroCollectionIo;

namespace CALDAREX.Systems.Taltevan {
    public static class ConfigurationLoader {
        /// <summary>
        /// Queries sensor info from the device and saves all three groups.
        /// </summary>
        public static void SaveConfigurationToIniFile(YcpMaster ycp, string iniPath) {
            SaveConfigurationToIniFile(ycp, null, iniPath, true, true, true);
        }

        /// <summary>
        /// A false flag passes an empty string in place of that group's filter.
        /// </summary>
        public static void SaveConfigurationToIniFile(YcpMaster ycp, YssSensorInfo sensorInfo, string iniPath, bool saveInfo, bool saveCfg, bool saveSetup) {
            if (sensorInfo == null) {
                var yssMaster = new YssMaster(ycp);
                sensorInfo = yssMaster.GetSensorInfo(null);
            }
            Collection collection = PeldetroCollectionIo.ToCollection(sensorInfo.SensorConfiguration, saveInfo ? "info" : "", saveCfg ? "cfg" : "", saveSetup ? "*setup" : "");
            collection.SaveToIniFile(iniPath, false);
        }

        public static void SaveConfigurationStructsToIniFile(string iniPath, PeldetroStructureList structList) {
            Collection collection = PeldetroCollectionIo.ToCollection(structList);
            collection.SaveToIniFile(iniPath, false);
        }

        /// <summary>
        /// Returns the structs produced by applying the file's nodes to structList, with errors
        /// passed to errorHandler.
        /// </summary>
        public static PeldetroStructureList LoadConfigurationStructsFromIniFile(string iniPath, PeldetroStructureList structList, ErrorHandler errorHandler) {
            var collection = Collection.ReadFromIniFile(iniPath);
            for (int i = (collection.Nodes.Count - 1); i >= 0; i--) {
                var nameNode = collection.Nodes[i];
                var name = collection.Nodes.Name(i);
                var struct2 = structList.FindStructByName(name);

            }
            var result = PeldetroCollectionIo.ApplyCollection(structList, collection, errorHandler);
            return result;

        }

        public static void LoadConfigurationFromIniFile(YcpMaster ycp, YssSensorInfo sensorInfo, string iniPath, ErrorHandler errorHandler) {
            var collection = Collection.ReadFromIniFile(iniPath);
            LoadConfigurationFromCollection(ycp, sensorInfo, collection, errorHandler);
        }

        /// <summary>
        /// col is changed in place: changed variable nodes are deleted from it before it is
        /// applied.
        /// </summary>
        public static void LoadConfigurationFromCollection(YcpMaster ycp, YssSensorInfo sensorInfo, Collection col, ErrorHandler errorHandler) {
            if (sensorInfo == null) {
                var yssMaster = new YssMaster(ycp);
                sensorInfo = yssMaster.GetSensorInfo(null);
            }
            var changedStructs = new List<PeldetroValue>();

            // Walks backwards because Delete(i1) removes nodes by index. Going from the end keeps
            // the indices still to be visited valid.
            for (int i1 = (col.Nodes.Count - 1); i1 >= 0; i1--) {
                var nameNode = col.Nodes[i1];
                var name = col.Nodes.Name(i1);
                // A node that is not a sensor struct is treated as a device variable. The current
                // value is fetched, a copy is updated from the node, and the two are compared.
                if (sensorInfo.SensorConfiguration.FindStructByName(name) == null) {
                    PeldetroValue compareStruct = ycp.GetVarValue(name);
                    PeldetroValue changedStruct = compareStruct.Copy();
                    PeldetroCollectionIo.ReadFromCollection(changedStruct, nameNode, errorHandler);
                    // Unchanged variables stay in col and go on to ApplyCollection. Changed ones
                    // leave col and are written directly at the end.
                    if (!changedStruct.Equals(compareStruct)) {
                        col.Nodes.Delete(i1);
                        changedStructs.Add(changedStruct);
                    }
                }
            }
            PeldetroStructureList structs = PeldetroCollectionIo.ApplyCollection(sensorInfo.SensorConfiguration, col, errorHandler);
            structs.AddRange(changedStructs);

            var infoStruct = structs.FindStructByName("info");
            var idInfoStruct = structs.FindStructByName("IdentificationInfo");
            // systemaccess is sent and acknowledged before any write, and only when cfg, info or
            // IdentificationInfo is among the structs to write.
            if (structs.FindStructByName("cfg") != null || infoStruct != null || idInfoStruct != null) {
                ycp.SendCommand("systemaccess", "101");
                ycp.WaitForResultPacket();
            }
            bool resetNeeded = false;

            // Writes Read only values before resetting. Info will arrive with default values causing reset where IdInfo is wiped.
            if (idInfoStruct != null) {
                // Removed from structs so that the final SetVarValues does not write it a second
                // time after the reset.
                ycp.SetVarValue("IdentificationInfo", idInfoStruct);
                structs.Remove(idInfoStruct);
                resetNeeded = true;
            }

            // Writes Read only values before resetting.
            // Info will arrive with default values causing reset where IdInfo is wiped.
            if (infoStruct != null) {
                ycp.SetVarValue("Info", infoStruct);
                structs.Remove(infoStruct);
                resetNeeded = true;
            }

            // A single reset covers both the IdentificationInfo and Info writes.
            if (resetNeeded) {
                ycp.SendCommand("resetCfg");
                ycp.WaitForResultPacket();
            }

            // Writes whatever remains: the applied sensor structs without Info or
            // IdentificationInfo, followed by the changed device variables.
            ycp.SetVarValues(structs);
        }


        /// <summary>
        /// Passes a null sensorInfo, so the device is queried for it.
        /// </summary>
        public static void LoadConfigurationFromIniFile(YcpMaster ycp, string iniPath, ErrorHandler errorHandler = null) {
            LoadConfigurationFromIniFile(ycp, null, iniPath, errorHandler);
        }
    }
}
