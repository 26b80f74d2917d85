/*
 * Turns a data session and its master sample structure into four C# source texts (parser, sample,
 * test and data class) and holds the naming rules those generators share. The constructor builds
 * the Configuration, gives each generator a back-reference to this object and builds the
 * structure-to-type-name map. RegenerateCode then runs the four generators in turn and stores
 * their output. The generators read names back through TypeName, VarName and the field helpers, as
 * DataClassGenerator does, so every emitted identifier gets the same cleanup and casing.
 * LineIndent is a small indentation value used while appending generated lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;
using CALDAREX.Peldetro;

namespace CALDAREX.WinForms.DeveloperTools.YdfDataModelGenerator
{
    /// <summary>
    /// Holds the configuration, the generated code strings and the name map; one instance serves
    /// all four generators.
    /// </summary>
    class CodeGenerator
    {
        /// <summary>
        /// Each generator is created in the constructor with codeGenerator pointing back here, so
        /// it can reach Configuration and the naming helpers.
        /// </summary>
        ParserClassGenerator parserClassGenerator;
        SampleClassGenerator sampleClassGenerator;
        TestClassGenerator testClassGenerator;
        DataClassGenerator dataClassGenerator;

        public Configuration Configuration { get; private set; }
        public string ParserClassCode { get; private set; }
        public string SampleClassCode { get; private set; }
        public string TestClassCode { get; private set; }
        public string DataClassCode { get; private set; }

        /// <summary>
        /// The master structure's type name comes from Configuration.Name, not from the structure's
        /// own name; for example a Name of "run log" gives "Run_log", and the other class names add
        /// a suffix to it, such as "Run_logParser".
        /// </summary>
        public string SampleClassName
        {
            get
            {
                return TypeName( Configuration.masterStructure );
            }
        }
        public string ParserClassName
        {
            get
            {
                return SampleClassName + "Parser";
            }
        }

        public string TestClassName
        {
            get
            {
                return SampleClassName + "_Test";
            }
        }
        public string DataClassName
        {
            get
            {
                return SampleClassName + "Data";
            }
        }
        public string Namespace
        {
            get
            {
                return Configuration.Namespace;
            }
        }
        /// <summary>
        /// Links a structure to the shared type name given to its numbered group; an empty typeName
        /// means no shared name has been assigned yet.
        /// </summary>
        struct StructNamePair
        {
            internal YdfSampleStructure structure;
            internal string typeName;
        };
        /// <summary>
        /// After BuildStructNameMap, holds only structures whose numbered group was merged under
        /// one base name.
        /// </summary>
        List<StructNamePair> structNameMap = new List<StructNamePair>();

        public CodeGenerator(DataSession dataSession,YdfSampleStructure masterStructure, string filePath)
        {
            Configuration = new Configuration(dataSession, masterStructure, filePath);

            parserClassGenerator = new ParserClassGenerator() { codeGenerator = this };
            sampleClassGenerator = new SampleClassGenerator() { codeGenerator = this };
            testClassGenerator = new TestClassGenerator() { codeGenerator = this };
            dataClassGenerator = new DataClassGenerator() { codeGenerator = this };

            // The code strings stay empty until RegenerateCode is called.
            ParserClassCode = SampleClassCode = TestClassCode = DataClassCode = "";
            // The map has to be ready before any TypeName call, and the generators only run later,
            // in RegenerateCode.
            BuildStructNameMap();
        }

        /// <summary>
        /// Reads the number after "base#"; for example "Sensor#12" with base "Sensor" gives 12,
        /// while "SensorX#1" or "Sensor#a" gives -1.
        /// </summary>
        int GetStructIndex( string ydfName, string baseName)
        {
            if( ! ydfName.StartsWith( baseName ) )
                return -1;

            if ( ydfName[baseName.Length] !='#')
                return -1;

           int intVal;
            if (int.TryParse(ydfName.Substring(baseName.Length + 1), out intVal))
                return intVal;

            return -1;
        }
        /// <summary>
        /// Gives every unassigned structure named "baseName#n" the shared type name baseName, but
        /// only if the whole group agrees; any conflict returns before a single entry is changed.
        /// </summary>
        void RemapStructName(YdfSampleStructure firstStructure, string baseName)
        {
            List<int> changedStruct = new List<int>();
            for (int i = 0; i < structNameMap.Count; i++)
            {
                StructNamePair sp = structNameMap[i];
                if (sp.typeName.Length <= 0)
                {

                    // A separate structure already named exactly baseName blocks the merge, so the
                    // numbered ones keep their own names.
                    if (sp.structure.Name == baseName && sp.structure != firstStructure)	// We found an already existing structure with the same base name
                        return;
                    if (GetStructIndex( sp.structure.Name, baseName ) >= 0)
                    {
                        // One numbered structure whose layout differs from the first one cancels
                        // the whole group.
                        if (!sp.structure.EqualsStructureLayout(firstStructure))
                            return;
                        changedStruct.Add(i);
                    }
                }
            }
            // Changes are applied only after the full scan, so a group is merged completely or not
            // at all.
            foreach (int i in changedStruct)
            {
                StructNamePair sp = structNameMap[i];
                sp.typeName = baseName;
                // StructNamePair is a struct, so the changed copy has to be written back into the
                // list.
                structNameMap[i] = sp;
            }
            
        }

        /// <summary>
        /// Lists every table structure with its sub- and burst structures, merges numbered groups
        /// of identical layout under their base name, then drops every entry that got no shared
        /// name.
        /// </summary>
        void BuildStructNameMap()
        {

            structNameMap.Clear();

            foreach (YdfTable table in Configuration.dataSession.Tables)
            {
                structNameMap.Add(new StructNamePair() { structure = table.Structure, typeName = ""});

                foreach (var subStruct in table.Structure.SubStructures)
                    structNameMap.Add(new StructNamePair() { structure = subStruct, typeName = "" });
                foreach (var burstStruct in table.Structure.BurstStructures)
                    structNameMap.Add(new StructNamePair() { structure = burstStruct, typeName = "" });
            }
            // Entries already assigned by an earlier group are skipped, so each group is settled
            // by its first unassigned member.
            for (int i = 0; i < structNameMap.Count; i++)
            {
                StructNamePair sp = structNameMap[i];
                if (sp.typeName.Length <= 0)
                {
                    // Only a name with exactly one '#' and an integer after it starts a group;
                    // "A#1#2" splits into three parts and is ignored.
                    string[] tmp = sp.structure.Name.Split(new char[] { '#' });
                    int val;
                    if (tmp.Length == 2 && int.TryParse(tmp[1], out val))
                        RemapStructName(sp.structure, tmp[0] );
                }
            }
            // remove unused
            for (int i = structNameMap.Count-1; i >=0 ; i--)
            {
                // Walks backwards so RemoveAt does not shift entries that are still to be checked.
                if (structNameMap[i].typeName.Length <= 0 )
                    structNameMap.RemoveAt ( i );
            }

        }
        /// <summary>
        /// Uses the mapped shared name when the structure has one, otherwise the structure's own
        /// name; with several matching entries the last one wins.
        /// </summary>
        internal string TypeName(YdfSampleStructure structure)
        {
            string structName = structure.Name;
            foreach (StructNamePair sp in structNameMap)
            {
                if (sp.structure == structure)
                    structName = sp.typeName;
            }

            // The master structure always takes Configuration.Name, whatever the map holds.
            if (structure == Configuration.masterStructure)
                structName = Configuration.Name;

            return ToTypeIdentifier(structName);
        }

        internal string ParseMethodName(YdfSampleStructure structure) { return MethodName("Parse", structure); }
        internal string ValidateBurstMethodName(YdfSampleStructure structure) { return MethodName("ValidateBurst_", structure); }

        /// <summary>
        /// Ignores the name map, so members of a merged group still get their own method names:
        /// "Sensor#1" gives "ParseSensor_1" while its type name is "Sensor".
        /// </summary>
        string MethodName(string preffix, YdfSampleStructure structure)
        {
            string structName = structure.Name;

            if (structure == Configuration.masterStructure)
                structName = Configuration.Name;

            return preffix + ToTypeIdentifier(structName);
        }

        /// <summary>
        /// A name whose second character is upper case is lowered entirely ("GPSData" becomes
        /// "gpsdata"); otherwise only the first letter is lowered ("Speed" becomes "speed").
        /// </summary>
        internal string VarName(YdfSampleStructure structure)
        {
            string id = ToIdentifier( structure.Name, "");
            if (id.Length > 1 && Char.IsUpper(id[1]))
                return id.ToLower();

            return Char.ToLower(id[0]) + (id.Length > 1 ? id.Substring(1) : String.Empty);
        }
        /// <summary>
        /// Each call rebuilds all four code strings from the current configuration and map.
        /// </summary>
        public void RegenerateCode()
        {
            ParserClassCode = parserClassGenerator.Generate();
            SampleClassCode = sampleClassGenerator.Generate();
            TestClassCode = testClassGenerator.Generate();
            DataClassCode = dataClassGenerator.Generate();
        }

        #region Utilities
        /// <summary>
        /// Upper-cases only the first character; an empty string is returned as it is.
        /// </summary>
        public static string Capitalize(string name)
        {
            if (name.Length == 0)
                return name;
            return Char.ToUpper(name[0]) + (name.Length > 1 ? name.Substring(1) : String.Empty);
        }

        /// <summary>
        /// Leaves names like "xPos" unchanged because the second letter is upper case; otherwise
        /// capitalizes, so "gps" becomes "Gps".
        /// </summary>
        internal string ToTypeIdentifier( string name)
        {
            name = ToIdentifier(name, "");
            if (name.Length > 1 && Char.IsUpper(name[1]))
                return name;
            return Capitalize(name);
        }

        /// <summary>
        /// Returns the C# type name for a field; scaled integer fields are widened so the scaled
        /// value fits.
        /// </summary>
        internal string FieldVarScalarType(YdfFieldInfo f)
        {
            PeldetroDataType dt = f.DataType;
            // A field counts as scaled when its multiplier is not exactly 1.0 or it has any unit
            // name.
            if (f.UnitsMultiplier != 1.0 || f.UnitName != "")
            {
                // Integers of up to 4 bytes become Long and wider ones become Int64.
                if (PeldetroDataType_Help.IsInteger(dt))
                    dt = PeldetroDataType_Help.DataSize(dt) <= 4 ? PeldetroDataType.Long : PeldetroDataType.Int64; // always convert
            }

            return PeldetroDataType_Help.CSharpName(dt);
        }

        /// <summary>
        /// For nested fields in non-flat mode this gives a member path through the parent's
        /// variable, such as "position.x"; flat mode and master fields use the bare field name.
        /// </summary>
        internal string FieldVarPath(YdfFieldInfo f)
        {
            if (Configuration.GenerateFlatStructure || f.ParentStructure.IsMaster)
                return FieldVarName(f);
            return VarName(f.ParentStructure ) + '.' + FieldVarName(f, false);	// Use surrounding structure dotting
        }

        /// <summary>
        /// Builds the field identifier, optionally with the unit appended; in flat mode a field of
        /// a non-master structure gets the parent's variable name as prefix, such as "position_x".
        /// </summary>
        internal string FieldVarName(YdfFieldInfo f, bool flat = false)
        {
            string fieldName = f.UnitName;
            if (!Configuration.IncludeUnitsInFieldNames)
                fieldName = "";
            string name = f.Name;
            // The flat setting in Configuration overrides the argument, so generated code never
            // mixes flat and dotted names.
            if (Configuration.GenerateFlatStructure)
                flat = true;                    // Change structure to flat so FieldVarName always combines structure name with each field name
            if (flat && !f.ParentStructure.IsMaster)
                name =  VarName(f.ParentStructure) + '_' + name;
           return ToFieldIdentifier(name, fieldName);
        }

        /// <summary>
        /// Applies the same second-letter rule as VarName, but only lowers the first letter:
        /// "Speed_mps" becomes "speed_mps".
        /// </summary>
        internal string ToFieldIdentifier(string name, string unit)
        {
            name =  ToIdentifier(name, unit);
            if (name.Length > 1 && Char.IsUpper(name[1]))
                return name;
            return Char.ToLower(name[0]) + (name.Length > 1 ? name.Substring(1) : String.Empty);
        }

        /// <summary>
        /// Appends the unit after an underscore with "%" written as "pct" and "/" as "p", then
        /// turns '.' and every other character that is not a letter, digit or '_' into '_'; for
        /// example "speed" with unit "m/s" gives "speed_mps".
        /// </summary>
        static string ToIdentifier(string name, string unit)
        {
            unit = unit.Replace("%", "pct");
            unit = unit.Replace("/", "p");
            if (unit != "")
                name = name + "_" + unit;
            name = name.Replace(".", "_");
            for (int n = 0; n < name.Length; ++n)
            {
                char c = name[n];
                // Replace swaps every occurrence of c with a single character, so the length stays
                // the same and the index n stays valid.
                if (!Char.IsLetterOrDigit(c) && c != '_')
                    name = name.Replace(c, '_');
            }
            return name;
        }
        # endregion
    }

    /// <summary>
    /// Holds an indentation level together with its ready-made text of four spaces per level, so it
    /// can be concatenated straight into generated lines.
    /// </summary>
    struct LineIndent
    {
        int level;
        string text;

        public override string ToString() { return text; }

        internal int Level
        {
            get
            {
                return level;
            }
            // Rebuilds the text on every change; level 2 gives eight spaces, and zero or a
            // negative level gives an empty string.
            set
            {
                level = value;
                var buf = new StringBuilder();
                for (int n = 0; n < level; ++n)
                    buf.Append("    ");
                text = buf.ToString();
            }
        }
        /// <summary>
        /// Both fields are assigned before the Level setter runs, because a struct constructor
        /// cannot call a property before every field is set.
        /// </summary>
        internal LineIndent(int level = 0)
        {
            this.level = level;
            text = "";
            Level = level;
        }
        # region Operators
        /// <summary>
        /// The implicit conversion lets code write lineIndent + "{" and get the indentation text.
        /// </summary>
        public static implicit operator String(LineIndent l) { return l.text; }
        public static explicit operator int(LineIndent l) { return l.level; }
        public static explicit operator LineIndent(int l) { return new LineIndent(l); }
        public static LineIndent operator +(LineIndent c1, int x) { return new LineIndent(c1.level + x); }
        /// <summary>
        /// The operand is a copy, so ++ and -- return a new value with its text rebuilt, and the
        /// variable is reassigned to it.
        /// </summary>
        public static LineIndent operator ++(LineIndent c1) { c1.Level++; return c1; }
        public static LineIndent operator --(LineIndent c1) { c1.Level--; return c1; }
        # endregion
    }
}
