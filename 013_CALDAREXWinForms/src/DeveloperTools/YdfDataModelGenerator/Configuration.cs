using System;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;

namespace CALDAREX.WinForms.DeveloperTools.YdfDataModelGenerator
{
    /// <summary>
    /// Generator settings for one master structure; the constructor fills in defaults that the UI
    /// can then change before generating.
    /// </summary>
    class Configuration
    {
        internal YdfSampleStructure masterStructure;
        internal DataSession dataSession;
        internal string filePath;

        // whether to generate strucuture with all sub structures and bursts flattened into one sample structure
        public bool GenerateFlatStructure { get; set; }
        // whether to include units in field names  e.g. Batt_Voltage_mV
        public bool IncludeUnitsInFieldNames { get; set; }
        // class name derived from the master structure name
        public string Name { get; set; }
        // namespace to generate sample and parser classes
        public string Namespace { get; set; }

        public Configuration(DataSession dataSession, YdfSampleStructure masterStructure, string filePath)
        {
            this.dataSession = dataSession;
            this.masterStructure = masterStructure;
            Name = masterStructure.Name;
            // Dashes cannot appear in a C# identifier, so they are turned into underscores before
            // the instrument type is used as a namespace segment, e.g. "ab-12" becomes "Ab_12" if
            // Capitalize upper-cases the first letter.
            string instrumentType = dataSession.InstrumentInfo.InstrumentType.Replace('-', '_').ToLowerInvariant();
            Namespace = "CALDAREX.Systems." + CodeGenerator.Capitalize(instrumentType);
            GenerateFlatStructure = false;
            IncludeUnitsInFieldNames = true;
            this.filePath = filePath;            
        }
    }
}
