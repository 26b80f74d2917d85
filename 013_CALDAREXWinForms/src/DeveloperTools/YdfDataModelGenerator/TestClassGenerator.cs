/*
 * Writes the source of an MSTest class that checks the generated parser against a sample data
 * file. Generate emits the test class and appends, in order, two test methods, two ValidateSample
 * overloads and, for each burst of the master, a pair of burst validators. Each of these is built
 * by its own helper into a separate StringBuilder. The tests load the file named by
 * Configuration.filePath, parse its first table with the generated parser, and compare every
 * parsed value with what YdfSample.ReadField returns. All class and member names come from
 * codeGenerator, which must be assigned before Generate runs.
 */
using System;
using System.Text;
using System.IO;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;

namespace CALDAREX.WinForms.DeveloperTools.YdfDataModelGenerator
{
    class TestClassGenerator
    {
        internal CodeGenerator codeGenerator;

        /// <summary>
        /// Reads through codeGenerator, like ClassName, so that field must be set before either is
        /// used.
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
                return codeGenerator.TestClassName;
            }
        }

        // generate
        internal string Generate()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("using System;");
            sb.AppendLine("using CALDAREX.Ydf;");
            sb.AppendLine("using CALDAREX;");
            sb.AppendLine("using Microsoft.VisualStudio.TestTools.UnitTesting;");
            sb.AppendLine("using CALDAREX.SessionModel;");
            // The generated tests refer to the sample, data and parser classes by simple name, so
            // the model namespace is imported.
            sb.AppendLine("using " + codeGenerator.Namespace + ";");
            // create namespace
            LineIndent li = new LineIndent(0);
            // TEST MODE LIB
            string testNameSpace = codeGenerator.Namespace.Replace("CALDAREX", "C4_Lib_Pure.Test");
            // The test namespace is the model namespace with "CALDAREX" swapped for the test
            // library prefix, so the tests and the model classes never share a namespace.
            sb.AppendLine(li + "namespace " + testNameSpace);
            sb.AppendLine(li + "{");
            li++;
            // class definition
            sb.AppendLine(li + "[DeploymentItem(\"TestData\\\\\")]");
            sb.AppendLine(li + "[TestClass]");
            sb.AppendLine(li + "public class " + ClassName);
            sb.AppendLine(li + "{");
            li++;

            // Only the file name is kept, so the generated tests open the file by name and not
            // through the full path given to the generator.
            sb.AppendLine(li + "public const string testFile = \"" + Path.GetFileName(Configuration.filePath) + "\";");

            // Member order inside a C# class is free, so the test methods come first and the
            // validators they call follow.
            string parseSampleTest = GenerateParseSampleTest(Configuration.masterStructure, li);
            sb.Append(parseSampleTest);

            string parseSampleDataTest = GenerateParseDataTest(Configuration.masterStructure, li);
            sb.Append(parseSampleDataTest);

            string validateSample = GenerateValidateSample(Configuration.masterStructure, li);
            sb.Append(validateSample);

            string validateSampleData = GenerateValidateSampleData(Configuration.masterStructure, li);
            sb.Append(validateSampleData);

            // validate burst methods
            if (Configuration.masterStructure.BurstStructures != null)
            {
                // Each burst needs both validators: the sample overload of ValidateSample calls
                // the burst method with the sample class, and the data overload calls it with the
                // data class, under the same name.
                foreach (YdfSampleStructure burstStructure in Configuration.masterStructure.BurstStructures)
                {
                    string validateBurst = GenerateValidateBurst(burstStructure, li);
                    sb.Append(validateBurst);

                    string validateBurstData = GenerateValidateBurstData(burstStructure, li);
                    sb.Append(validateBurstData);
                }
            }

            li--;
            sb.AppendLine(li + "} // end class");
            li--;
            sb.AppendLine(li + "} // end namespace");

            return sb.ToString();
        }

        // generate ValidateBurst method
        // e.g. ValidateBurst_Cmt(SGDataSample sample, YdfBurstData ydfTable)
        string GenerateValidateBurst(YdfSampleStructure burstStructure, LineIndent lineIndent)
        {
            StringBuilder sb = new StringBuilder();
            // GenerateValidateBurstData uses this same name with the data class as the first
            // parameter, so the two generated methods form an overload pair.
            string methodName = codeGenerator.ValidateBurstMethodName(burstStructure);
            sb.AppendLine(string.Format("{0}private void {1}({2} sample, YdfBurstData ydfTable)", 
                lineIndent, methodName, codeGenerator.SampleClassName));
            sb.AppendLine(lineIndent + "{");
            lineIndent++;

            // array of samples per burst
            string arrayIndexName = codeGenerator.VarName(burstStructure);
            // In flat mode there is no burst array member, so the per-sample count is taken from
            // the first burst field's own array; this assumes the burst has at least one field.
            if (Configuration.GenerateFlatStructure)
            {
                var field1 = burstStructure.Fields[0]; // e.g. FOCAL_MODE
                arrayIndexName = codeGenerator.FieldVarPath(field1); // e.g. Cmt_Point_FOCAL_MODE
            }

            // GetLength(0) is the burst-sample dimension in both layouts: the length of the burst
            // struct array, or the first rank of a flattened [] or [,] field.
            sb.AppendLine(lineIndent + "Assert.AreEqual(ydfTable.SampleCount,sample." + arrayIndexName + ".GetLength(0));");

            sb.AppendLine(lineIndent + "for(int n=0;n<ydfTable.SampleCount;n++)");
            sb.AppendLine(lineIndent + "{");
            lineIndent++;

            sb.AppendLine(lineIndent + "var ydfSample=ydfTable[n];");
            string samplePrefix = "sample.";
            string nameIndex = "n,";
            string singleIndex = "[n]";
            // Nested mode binds the n-th burst struct to a local with the member's name, so the
            // field accesses below are emitted with no sample prefix and no burst index.
            if (!Configuration.GenerateFlatStructure)
            {
                sb.AppendLine(lineIndent + "var " + codeGenerator.VarName(burstStructure) + "=sample." +
                    codeGenerator.VarName(burstStructure) + "[n];");
                samplePrefix = "";
                singleIndex = "";
                nameIndex = "";
            }

            // compare fields
            foreach (YdfFieldInfo field in burstStructure.Fields)
            {
                // Flat example: an ElementCount 3 field is read as sample.<path>[n,elemIndex] and
                // a scalar as sample.<path>[n]; in nested mode the same fields become
                // <path>[elemIndex] and <path>.
                if (field.ElementCount > 1)
                {
                    sb.AppendLine(lineIndent + string.Format("for (int elemIndex=0;elemIndex<{0}; elemIndex++) {{", field.ElementCount));
                    lineIndent++;
                    // Burst samples are read by the field's short Name, while the master
                    // validators use FullPath. The cast gives expected the field's scalar type, so
                    // it matches actual in Assert.AreEqual.
                    sb.AppendLine(lineIndent + "var expected=(" + codeGenerator.FieldVarScalarType(field) + ")ydfSample.ReadField(\"" + field.Name + "\",\"" + field.UnitName + "\",elemIndex);");
                    sb.AppendLine(lineIndent + "var actual=" + samplePrefix + codeGenerator.FieldVarPath(field) + "[" + nameIndex + "elemIndex];");
                    sb.AppendLine(lineIndent + "Assert.AreEqual(expected,actual);");
                    lineIndent--;
                    sb.AppendLine(lineIndent + "}");
                }
                else
                {
                    // Each scalar check gets its own brace block, so every one can redeclare
                    // expected and actual without a name clash in the generated method.
                    sb.AppendLine(lineIndent + "{");
                    lineIndent++;
                    sb.AppendLine(lineIndent + "var expected=(" + codeGenerator.FieldVarScalarType(field) + ")ydfSample.ReadField(\"" + field.Name + "\",\"" + field.UnitName + "\",0);");
                    sb.AppendLine(lineIndent + "var actual=" + samplePrefix + codeGenerator.FieldVarPath(field) + singleIndex + ";");
                    sb.AppendLine(lineIndent + "Assert.AreEqual(expected,actual);");
                    lineIndent--;
                    sb.AppendLine(lineIndent + "}");
                }
            }

            lineIndent--;
            sb.AppendLine(lineIndent + "}");
            lineIndent--;
            sb.AppendLine(lineIndent + "}");

            return sb.ToString();
        }

        string GenerateValidateBurstData(YdfSampleStructure burstStructure, LineIndent lineIndent)
        {
            StringBuilder sb = new StringBuilder();
            string methodName = codeGenerator.ValidateBurstMethodName(burstStructure);
            sb.AppendLine(string.Format("{0}private void {1}({2} sampleData, YdfBurstData ydfTable)",
                lineIndent, methodName, codeGenerator.DataClassName));
            sb.AppendLine(lineIndent + "{");
            lineIndent++;

            // BurstIndex is the outer index into the data class's burst arrays, picking the block
            // that belongs to this burst table.
            sb.AppendLine(lineIndent + "int sampleIndex=ydfTable.BurstIndex;");

            // array of samples per burst
            string arrayFieldName = codeGenerator.FieldVarName(burstStructure.Fields[0], true);
            // As in the sample variant, the count is checked on the first burst field, so the
            // burst must have at least one field.
            sb.AppendLine(lineIndent + "Assert.AreEqual(ydfTable.SampleCount,sampleData." + arrayFieldName + "[sampleIndex].GetLength(0));");

            sb.AppendLine(lineIndent + "for(int n=0;n<ydfTable.SampleCount;n++)");
            sb.AppendLine(lineIndent + "{");
            lineIndent++;

            sb.AppendLine(lineIndent + "var ydfSample=ydfTable[n];");

            // compare fields
            foreach (YdfFieldInfo field in burstStructure.Fields)
            {
                if (field.ElementCount > 1)
                {
                    sb.AppendLine(lineIndent + string.Format("for (int elemIndex=0;elemIndex<{0}; elemIndex++) {{", field.ElementCount));
                    lineIndent++;
                    sb.AppendLine(lineIndent + "var expected=(" + codeGenerator.FieldVarScalarType(field) + ")ydfSample.ReadField(\"" + field.Name + "\",\"" + field.UnitName + "\",elemIndex);");
                    // Data-class burst fields are jagged: the outer index is the burst block and
                    // the inner array is [sample, element], for example
                    // sampleData.<name>[sampleIndex][n,elemIndex].
                    sb.AppendLine(lineIndent + "var actual=sampleData." + codeGenerator.FieldVarName(field, true) + "[sampleIndex][n,elemIndex];");
                    sb.AppendLine(lineIndent + "Assert.AreEqual(expected,actual);");
                    lineIndent--;
                    sb.AppendLine(lineIndent + "}");
                }
                else
                {
                    sb.AppendLine(lineIndent + "{");
                    lineIndent++;
                    sb.AppendLine(lineIndent + "var expected=(" + codeGenerator.FieldVarScalarType(field) + ")ydfSample.ReadField(\"" + field.Name + "\",\"" + field.UnitName + "\",0);");
                    sb.AppendLine(lineIndent + "var actual=sampleData." + codeGenerator.FieldVarName(field, true) + "[sampleIndex][n];");
                    sb.AppendLine(lineIndent + "Assert.AreEqual(expected,actual);");
                    lineIndent--;
                    sb.AppendLine(lineIndent + "}");
                }
            }

            lineIndent--;
            sb.AppendLine(lineIndent + "}");
            lineIndent--;
            sb.AppendLine(lineIndent + "}");

            return sb.ToString();
        }

        // generate ValidateSample method which verifies parsing of sample
        string GenerateValidateSample(YdfSampleStructure structure, LineIndent lineIndent)
        {
            StringBuilder sb = new StringBuilder();
            // Checks every non-burst field returned by GetAllFields(true), reading the expected
            // value by FullPath; bursts are handed to their own validators at the end.
            sb.AppendLine(string.Format("{0}public void ValidateSample({1} sample, YdfSample ydfSample)", lineIndent, codeGenerator.SampleClassName));
            sb.AppendLine(lineIndent + "{");
            lineIndent++;

            foreach (YdfFieldInfo field in structure.GetAllFields(true))
            {
                // Burst fields are skipped here because they have one value per burst sample, not
                // one per sample; the generated burst calls below cover them.
                if (!field.IsBurstField)
                {
                    if (field.ElementCount>1)
                    {
                        sb.AppendLine(lineIndent + string.Format("for (int elemIndex=0;elemIndex<{0}; elemIndex++) {{", field.ElementCount));
                        lineIndent++;
                        sb.AppendLine(lineIndent + "var expected=(" + codeGenerator.FieldVarScalarType(field) + ")ydfSample.ReadField(\"" + field.FullPath + "\",\"" + field.UnitName + "\",elemIndex);");
                        sb.AppendLine(lineIndent + "Assert.AreEqual(expected,sample." + codeGenerator.FieldVarPath(field) + "[elemIndex]);");
                        lineIndent--;
                        sb.AppendLine(lineIndent + "}");
                    }
                    else
                    {
                        sb.AppendLine(lineIndent + "{");
                        lineIndent++;
                        sb.AppendLine(lineIndent + "var expected=(" + codeGenerator.FieldVarScalarType(field) + ")ydfSample.ReadField(\"" + field.FullPath + "\",\"" + field.UnitName + "\",0);");
                        sb.AppendLine(lineIndent + "Assert.AreEqual(expected,sample." + codeGenerator.FieldVarPath(field) + ");");
                        lineIndent--;
                        sb.AppendLine(lineIndent + "}");
                    }
                }
            } // end foreach field

            // validate bursts
            if (structure.BurstStructures != null)
            {
                foreach (YdfSampleStructure burstStructure in structure.BurstStructures)
                {
                    string methodName = codeGenerator.ValidateBurstMethodName(burstStructure);
                    // The burst table is looked up by the burst's name on the YDF sample and
                    // passed to that burst's validator together with the parsed sample.
                    sb.AppendLine(lineIndent + methodName + "(sample,ydfSample.Bursts.GetByName(\"" + burstStructure.Name + "\"));");
                }
            }

            lineIndent--;
            sb.AppendLine(lineIndent + "}");
            return sb.ToString();
        }

        // generate ValidateSample method which verifies parsing of sample data
        string GenerateValidateSampleData(YdfSampleStructure structure, LineIndent lineIndent)
        {
            StringBuilder sb = new StringBuilder();
            // This has the same method name as the sample validator but takes the data class, so
            // the call in Test_ParseSampleData resolves to this overload.
            sb.AppendLine(string.Format("{0}public void ValidateSample({1} sampleData, YdfSample ydfSample)", lineIndent, codeGenerator.DataClassName));
            sb.AppendLine(lineIndent + "{");
            lineIndent++;

            // Data-class fields hold every sample of the table, so values are found at the YDF
            // sample's own index: [sampleIndex] for scalars and [sampleIndex,elemIndex] for
            // arrays.
            sb.AppendLine(lineIndent + "int sampleIndex=ydfSample.SampleIndex;");

            foreach (YdfFieldInfo field in structure.GetAllFields(true))
            {
                if (!field.IsBurstField)
                {
                    if (field.ElementCount > 1)
                    {
                        sb.AppendLine(lineIndent + string.Format("for (int elemIndex=0;elemIndex<{0}; elemIndex++) {{", field.ElementCount));
                        lineIndent++;
                        sb.AppendLine(lineIndent + "var expected=(" + codeGenerator.FieldVarScalarType(field) + ")ydfSample.ReadField(\"" + field.FullPath + "\",\"" + field.UnitName + "\",elemIndex);");
                        sb.AppendLine(lineIndent + "Assert.AreEqual(expected,sampleData." + codeGenerator.FieldVarName(field, true) + "[sampleIndex,elemIndex]);");
                        lineIndent--;
                        sb.AppendLine(lineIndent + "}");
                    }
                    else
                    {
                        sb.AppendLine(lineIndent + "{");
                        lineIndent++;
                        sb.AppendLine(lineIndent + "var expected=(" + codeGenerator.FieldVarScalarType(field) + ")ydfSample.ReadField(\"" + field.FullPath + "\",\"" + field.UnitName + "\",0);");
                        sb.AppendLine(lineIndent + "Assert.AreEqual(expected,sampleData." + codeGenerator.FieldVarName(field, true) + "[sampleIndex]);");
                        lineIndent--;
                        sb.AppendLine(lineIndent + "}");
                    }
                }
            } // end foreach field

            // validate bursts
            if (structure.BurstStructures != null)
            {
                foreach (YdfSampleStructure burstStructure in structure.BurstStructures)
                {
                    string methodName = codeGenerator.ValidateBurstMethodName(burstStructure);
                    sb.AppendLine(lineIndent + methodName + "(sampleData,ydfSample.Bursts.GetByName(\"" + burstStructure.Name + "\"));");
                }
            }

            lineIndent--;
            sb.AppendLine(lineIndent + "}");
            return sb.ToString();
        }

        // generate parsing test
        string GenerateParseSampleTest(YdfSampleStructure structure, LineIndent lineIndent)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(lineIndent + "[TestMethod]");
            sb.AppendLine(lineIndent + "public void Test_ParseSample()");
            sb.AppendLine(lineIndent + "{");
            lineIndent++;
            // Only the first table of the file is tested, and the parser is built from that
            // table's structure.
            sb.AppendLine(lineIndent + "var dataSession=DataSession.LoadYdffFile(testFile);");
            sb.AppendLine(lineIndent + "var ydfTable=dataSession.Tables[0];");
            sb.AppendLine(lineIndent + "var parser=new " + codeGenerator.ParserClassName + "(ydfTable.Structure);");

            sb.AppendLine(lineIndent + "foreach (var ydfSample in ydfTable.Samples)");
            sb.AppendLine(lineIndent + "{");
            lineIndent++;
            // Each sample is parsed and validated on its own, which exercises ParseSample once per
            // YDF sample.
            sb.AppendLine(lineIndent + "var sample=parser.ParseSample(ydfSample);");
            sb.AppendLine(lineIndent + "ValidateSample(sample,ydfSample);");
            lineIndent--;
            sb.AppendLine(lineIndent + "}");
            lineIndent--;
            sb.AppendLine(lineIndent + "}");

            return sb.ToString();
        }

        // generate parsing test for SampleData
        string GenerateParseDataTest(YdfSampleStructure structure, LineIndent lineIndent)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(lineIndent + "[TestMethod]");
            sb.AppendLine(lineIndent + "public void Test_ParseSampleData()");
            sb.AppendLine(lineIndent + "{");
            lineIndent++;
            sb.AppendLine(lineIndent + "var dataSession=DataSession.LoadYdffFile(testFile);");
            sb.AppendLine(lineIndent + "var ydfTable=dataSession.Tables[0];");
            sb.AppendLine(lineIndent + "var parser=new " + codeGenerator.ParserClassName + "(ydfTable.Structure);");

            // The whole table is parsed once up front, and then every YDF sample is compared with
            // its entries in that single result.
            sb.AppendLine(lineIndent + "var sampleData=parser.ParseSampleData(ydfTable);");
            sb.AppendLine(lineIndent + "foreach (var ydfSample in ydfTable.Samples)");
            sb.AppendLine(lineIndent + "{");
            lineIndent++;
            sb.AppendLine(lineIndent + "ValidateSample(sampleData,ydfSample);");
            lineIndent--;
            sb.AppendLine(lineIndent + "}");
            lineIndent--;
            sb.AppendLine(lineIndent + "}");

            return sb.ToString();
        }
    }
}
