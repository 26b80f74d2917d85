/*
 * Builds the source text of a C# class that holds one parsed sample of the master structure,
 * returned as a single string. Generate writes the usings, the namespace and the class. It then
 * calls GenerateSampleFields for the master, and once more for each distinct sub-structure and
 * burst type, nesting those as structs inside the class. Names, types and the namespace come from
 * the shared codeGenerator and its Configuration, so codeGenerator must be set before Generate
 * runs. The LineIndent value is raised before each block and lowered after it, which keeps the
 * emitted braces and indentation balanced.
 */
using System;
using System.Text;
using System.Collections.Generic;
using CALDAREX.SessionModel;
using CALDAREX.Ydf;

namespace CALDAREX.WinForms.DeveloperTools.YdfDataModelGenerator
{
    class SampleClassGenerator
    {
        internal CodeGenerator codeGenerator;

        /// <summary>
        /// Reads through codeGenerator, so this property and ClassName throw NullReferenceException
        /// until that field is assigned.
        /// </summary>
        internal Configuration Configuration
        {
            get
            {
                return codeGenerator.Configuration;
            }
        }

        internal string ClassName
        {
            get
            {
                return codeGenerator.SampleClassName ;
            }
        }

        // generate fields for (master) structure
        void GenerateSampleFields(YdfSampleStructure structure, StringBuilder sb, LineIndent lineIndent)
        {
            YdfFieldInfo[] fields = structure.Fields;
            // In flat mode the master takes its field list from GetAllFields(true) in place of its
            // own fields, and the early return further down leaves out the sub-structure and burst
            // members.
            bool generateFlattened = Configuration.GenerateFlatStructure;
            if (generateFlattened && structure.IsMaster)
            {
                fields = structure.GetAllFields(true);
            }

            foreach (YdfFieldInfo field in fields)
            {
                string arrayDecoration = "";
                // A field with more than one element becomes a one-dimensional array; for example,
                // ElementCount 3 gives the scalar type followed by [].
                if (field.ElementCount > 1)
                {
                    arrayDecoration = "[]";
                }

                // burst field isn't supported by YdfParser.ParseSample() so use multi dimensional array
                if (structure.IsMaster && field.IsBurstField)
                {
                    // On the master a burst field holds one value per burst sample, so it gets a
                    // sample dimension: ElementCount 1 gives [], while ElementCount 4 gives [,]
                    // with the sample first and the element second.
                    arrayDecoration = "[]";
                    if (field.ElementCount > 1)
                    {
                        arrayDecoration = "[,]";
                    }
                }

                string name = codeGenerator.FieldVarName(field, false);
                string fieldType = codeGenerator.FieldVarScalarType(field);

                sb.AppendLine(string.Format("{0}/// <summary> {1} </summary>", lineIndent, field.ToString()));
                // The type column is padded to 16 characters and the name with its semicolon to
                // 24, so the unit comments line up; a longer name just pushes its comment to the
                // right.
                sb.AppendLine(string.Format("{0}public {1,-16} {2,-24} //  {3} ", lineIndent, fieldType + arrayDecoration, name + ";", field.UnitName ));
            }

            // Sub-structures and bursts get only their own fields, so the structs generated for
            // them never declare nested members.
            if (!structure.IsMaster) return;

            if (generateFlattened)  // = all fields are in master so no sub structures
            {
                return;
            }

            // sub structures
            if (structure.SubStructures != null)
            {
                foreach (YdfSampleStructure subStructure in structure.SubStructures)
                {
                    // Each sub-structure becomes a member whose type is the struct that Generate
                    // declares later inside the same class.
                    string fieldName = codeGenerator.VarName(subStructure) + ";";
                    string dataType = codeGenerator.TypeName(subStructure);
                    sb.AppendLine(string.Format("{0}/// <summary> Sub-structure '{1}' </summary>", lineIndent,subStructure.Name));
                    sb.AppendLine(string.Format("{0}public {1,-16} {2,-24} // ", lineIndent, dataType, fieldName));
                }
            }

            // bursts
            if (structure.BurstStructures != null)
            {
                foreach (YdfSampleStructure burstStructure in structure.BurstStructures)
                {
                    // A burst member is an array of its burst struct, one element per burst
                    // sample; the generated burst validator indexes it with n.
                    string arrayDecoration = "[]";
                    sb.AppendLine(string.Format("{0}/// <summary> Burst {1} </summary>", lineIndent, burstStructure.Name));
                    sb.AppendLine(string.Format("{0}public {1,-16} {2};", lineIndent, codeGenerator.TypeName(burstStructure) + arrayDecoration, codeGenerator.VarName(burstStructure)));
                }
            }
        }

        // generate C# class for sample
        internal string Generate()
        {
            YdfSampleStructure structure = Configuration.masterStructure;
            var sb = new StringBuilder();
            sb.AppendLine("using System;");
            sb.AppendLine("using CALDAREX.Ydf;");

            // create namespace
            LineIndent li = new LineIndent(0);
            sb.AppendLine(li + "namespace " + codeGenerator.Namespace + " ");
            sb.AppendLine(li + "{");
            li++;

            // class definition
            sb.AppendLine(li + "/// <summary> (Generated) " + structure.ToString() + " </summary>");
            sb.AppendLine(li + "public class " + ClassName);
            sb.AppendLine(li + "{");
            li++;

            // fields
            GenerateSampleFields(structure, sb, li);

            // sub structure definitions
            List<string> structsWritten = new List<string>();

            // structsWritten spans both loops, so a type name shared by two sub-structures, or by
            // a sub-structure and a burst, is declared only once, since a second declaration of
            // the same name would not compile.
            if (!Configuration.GenerateFlatStructure && structure.SubStructures != null)
            {
                sb.AppendLine(li + "// sub structure definitions");
                foreach (YdfSampleStructure subStructure in structure.SubStructures)
                {
                    string dataType = codeGenerator.TypeName(subStructure);

                    // avoid duplicates
                    if (!structsWritten.Contains(dataType))
                    {
                        structsWritten.Add(dataType);
                        sb.AppendLine(string.Format("{0}/// <summary> Sub-structure {1} </summary>", li, subStructure.ToString()));
                        sb.AppendLine(li + "public struct " + dataType);
                        sb.AppendLine(li + "{");
                        // The struct body goes one level deeper, and the indent is restored
                        // straight after so the next declaration is back at class level.
                        li++;                        
                        GenerateSampleFields(subStructure, sb, li);
                        li--;
                        sb.AppendLine(li + "}");
                    }
                }
            }

            if (!Configuration.GenerateFlatStructure && structure.BurstStructures != null)
            {
                sb.AppendLine(li + "// burst definitions");
                foreach (YdfSampleStructure burstStructure in structure.BurstStructures)
                {
                    string dataType = codeGenerator.TypeName(burstStructure);

                    if (!structsWritten.Contains(dataType))
                    {
                        structsWritten.Add(dataType);
                        sb.AppendLine(string.Format("{0}/// <summary> Burst structure {1} </summary>", li, burstStructure.ToString()));
                        sb.AppendLine(li + "public struct " + dataType);
                        sb.AppendLine(li + "{");
                        li++;
                        GenerateSampleFields(burstStructure, sb, li);
                        li--;
                        sb.AppendLine(li + "}");
                    }
                }
            }

            // end class
            li--;
            // Two decrements undo the class and namespace increments made above.
            sb.AppendLine(li + "} // end class");
            // end namespace
            li--;
            sb.AppendLine(li + "} // end namespace");

            return sb.ToString();
        }
    }
}
