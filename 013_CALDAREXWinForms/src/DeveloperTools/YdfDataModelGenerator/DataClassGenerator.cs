/*
 * Generates the source of the data class: a namespace and a public class named after the master
 * structure, with one array field for each field of the master structure as returned by
 * GetAllFields(true). Names and element types come from the shared CodeGenerator helpers, and
 * LineIndent keeps the nesting of the emitted braces.
 */
using System;
using System.Text;
using CALDAREX.Ydf;
using CALDAREX.Peldetro;

namespace CALDAREX.WinForms.DeveloperTools.YdfDataModelGenerator
{
    class DataClassGenerator
    {
        internal CodeGenerator codeGenerator;
        internal Configuration Configuration { get { return codeGenerator.Configuration; } }
        internal string ClassName { get { return codeGenerator.DataClassName; } }

        /// <summary>
        /// Field names are requested in flat form, so nested fields get their parent's variable
        /// name as prefix.
        /// </summary>
        void GenerateSampleFields(YdfSampleStructure structure, StringBuilder sb, LineIndent lineIndent)
        {
            foreach (var f in structure.GetAllFields(true))
            {
                // A burst field gets one more array level in front of the channel array, such as
                // "double[][]", or "double[][,]" when the field has more than one element.
                string arrayType = f.IsBurstField ? "[]" : "";
                string dataChannelArray = "[]";
                if (f.ElementCount > 1)
                    dataChannelArray = "[,]";

                string varName = codeGenerator.FieldVarName(f,true);
                string varType = codeGenerator.FieldVarScalarType(f);

                sb.AppendLine(String.Format("{0}/// <summary> {1} : {2} </summary>", lineIndent, f.FullPath, f.ToString()));
                // The padded format items place types and names in aligned columns, with the unit
                // name as a trailing comment.
                sb.AppendLine(String.Format("{0}public {1,-20} {2,-24} //  {3} ", lineIndent, varType + arrayType + dataChannelArray, varName + ';', f.UnitName));
            }
        }

        internal String Generate()
        {
            YdfSampleStructure structure = Configuration.masterStructure;
            var contents = new StringBuilder();
            contents.AppendLine("using System;");
            contents.AppendLine("using C4.Ydf;");
            LineIndent lineIndent = new LineIndent(0);

            contents.AppendLine(lineIndent + "namespace " + codeGenerator.Namespace + " ");
            contents.AppendLine(lineIndent + "{");
            // Each ++ after an opening brace is matched by a -- before its closing brace, so the
            // braces end up at the same indentation.
            lineIndent++;

            contents.AppendLine(String.Format("{0}/// <summary> Data array class for YDF: {1} </summary>", lineIndent, structure.ToString()));
            contents.AppendLine(lineIndent + "public class " + ClassName);
            contents.AppendLine(lineIndent + "{");
            lineIndent++;

            GenerateSampleFields(structure, contents, lineIndent);

            lineIndent--;
            contents.AppendLine(lineIndent + "} // end class");
            lineIndent--;
            contents.AppendLine(lineIndent + "} // end namespace");
            return contents.ToString();
        }



    }


}
