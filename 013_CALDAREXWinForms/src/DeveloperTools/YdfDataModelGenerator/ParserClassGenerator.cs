/*
 * Writes the C# source text of a parser class that derives from BaseSampleParser over the
 * generated sample class and turns YDF samples and tables into the generated sample and data
 * types. Generate emits the namespace and class shell, then appends the accessor and burst-index
 * fields, the constructor that resolves them, ParseSample and ParseSampleData, in that order.
 * Unless the flat layout is configured, it also appends one private parse method per burst
 * structure. Every part names its members through AccessorName and BurstIndexer, so declarations,
 * assignments and reads stay in step.
 */
using System;
using System.Text;
using CALDAREX.Ydf;

namespace CALDAREX.WinForms.DeveloperTools.YdfDataModelGenerator
{
	internal class ParserClassGenerator
	{
		/// <summary>
		/// Must be set before any generate call; Configuration and ClassName read through it on
		/// each access, so they reflect the generator's current configuration.
		/// </summary>
		internal CodeGenerator codeGenerator;
		internal Configuration Configuration {get{return codeGenerator.Configuration;}}
		internal string ClassName {get{return codeGenerator.ParserClassName;}}

		/// <summary>
		/// Emits a constructor that passes the structure to the base class. For each field it
		/// stores a data accessor resolved from the field's full path and unit name, and for each
		/// burst structure it stores the burst's position looked up by name. The parse methods then
		/// reuse these stored values for every sample.
		/// </summary>
		internal string GenerateConstructor(YdfSampleStructure structure,LineIndent lineIndent) {
			var sb=new StringBuilder();
			sb.AppendLine(lineIndent+"/// <summary> Initializes a new "+ClassName+" with the provided sample structure. </summary>");
			sb.AppendLine(lineIndent+"/// <param name=\"sampleStructure\">Sample structure.</param>");
			sb.AppendLine($"{lineIndent}public {ClassName}(YdfSampleStructure sampleStructure) : base(sampleStructure)");
			sb.AppendLine($"{lineIndent}"+"{");
			lineIndent++;
			foreach(var f in structure.GetAllFields(true)) {
				sb.AppendLine($"{lineIndent}{AccessorName(f)}=sampleStructure.GetFieldAccessOrNullAccess(\"{f.FullPath}\",\"{f.UnitName}\");");
			}
			foreach(var f in structure.BurstStructures) {
				sb.AppendLine($"{lineIndent}{BurstIndexer(f)}=sampleStructure.BurstStructures.IndexOfName(\"{f.Name}\");");
			}
			lineIndent--;
			sb.AppendLine(lineIndent+"}");
			return sb.ToString();
		}

		/// <summary>
		/// Emits a private method that turns one burst of a YDF sample into an array of the nested
		/// burst type, with one element per burst sample and each field read through its stored
		/// accessor.
		/// </summary>
		internal string GenerateParseBurst(YdfSampleStructure burst,LineIndent lineIndent) {
			var sb=new StringBuilder();
			var parseMethodName=codeGenerator.ParseMethodName(burst);
			var burstClassName=codeGenerator.SampleClassName+"."+codeGenerator.TypeName(burst);
			sb.AppendLine($"{lineIndent}private {burstClassName}[] {parseMethodName}(YdfSample ydfSample)");
			sb.AppendLine(lineIndent+"{");
			lineIndent++;
			var field0=burst.Fields[0];
			// The generated guard returns an empty array when the constructor stored a negative
			// index for this burst name, so Bursts is never indexed with it.
			sb.AppendLine(lineIndent+"if ("+BurstIndexer(burst)+" < 0) return new "+burstClassName+"[0];");
			sb.AppendLine(lineIndent+"var ydfBurst=ydfSample.Bursts["+BurstIndexer(burst)+"];");
			sb.AppendLine(lineIndent+"var samples=new "+burstClassName+"[ydfBurst.SampleCount];");
			sb.AppendLine(lineIndent+"for(int n=0;n<samples.Length;n++) {");
			lineIndent++;
			sb.AppendLine(lineIndent+"var sample=new "+burstClassName+"();");
			sb.AppendLine(lineIndent+"var ydfBurstSample=ydfBurst[n];");
			foreach(var f in burst.Fields) {
				var v="sample."+codeGenerator.FieldVarName(f,false);
				string valueExpr;
				// A field of 3 elements with scalar type double gives
				// ReadFieldArray<double>(accessor); a single-element field gives a cast of
				// ReadField to double.
				if (f.ElementCount>1) {
					valueExpr="ydfBurstSample.ReadFieldArray<"+codeGenerator.FieldVarScalarType(f)+">("+AccessorName(f)+")";
				} else {
					valueExpr="("+codeGenerator.FieldVarScalarType(f)+")ydfBurstSample.ReadField("+AccessorName(f)+")";
				}
				sb.AppendLine($"{lineIndent}{v}={valueExpr};");
			}
			sb.AppendLine(lineIndent+"samples[n]=sample;");
			lineIndent--;
			sb.AppendLine(lineIndent+"}");
			sb.AppendLine(lineIndent+"return samples;");
			lineIndent--;
			sb.AppendLine(lineIndent+"}");
			return sb.ToString();
		}

		/// <summary>
		/// Emits the ParseSample override, which builds one sample object and assigns each field by
		/// its path in the sample class.
		/// </summary>
		internal string GenerateParseSample(YdfSampleStructure structure,LineIndent lineIndent) {
			var sb=new StringBuilder();
			sb.AppendLine(lineIndent+"/// <summary> Parse/Convert YDF sample to "+codeGenerator.SampleClassName+" </summary>");
			sb.AppendLine(lineIndent+"/// <param name=\"ydfSample\">YDF Sample to parse.</param>");
			sb.AppendLine(lineIndent+"/// <returns>   The converted sample. </returns>");
			sb.AppendLine($"{lineIndent}public override {codeGenerator.SampleClassName} ParseSample(YdfSample ydfSample)");
			sb.AppendLine(lineIndent+"{");
			lineIndent++;
			sb.AppendLine(lineIndent+"var sample=new "+codeGenerator.SampleClassName+"();");
			foreach(var f in structure.GetAllFields(true)) {
				var v="sample."+codeGenerator.FieldVarPath(f);
				string valueExpr;
				if (f.IsBurstField) {
					// In the nested layout, burst fields are skipped here and filled later by the
					// per-burst parse methods. In the flat layout they are read straight from the
					// burst at the accessor's BurstIndex, using a 2D read for multi-element
					// fields.
					if (!Configuration.GenerateFlatStructure) continue; // leave for burst structure to parse
					if (f.ElementCount>1) {
						valueExpr="ydfSample.Bursts["+AccessorName(f)+".BurstIndex].ReadField2D("+AccessorName(f)+")";
					} else {
						valueExpr="ydfSample.Bursts["+AccessorName(f)+".BurstIndex].ReadField("+AccessorName(f)+")";
					}
				} else {
					if (f.ElementCount>1) {
						valueExpr="ydfSample.ReadFieldArray<"+codeGenerator.FieldVarScalarType(f)+">("+AccessorName(f)+")";
					} else {
						valueExpr="("+codeGenerator.FieldVarScalarType(f)+")ydfSample.ReadField("+AccessorName(f)+")";
					}
				}
				sb.AppendLine($"{lineIndent}{v}={valueExpr};");
			}
			// This matches the condition in Generate, so each call emitted here has a parse method
			// of the same name emitted there.
			if (structure.BurstStructures!=null && !Configuration.GenerateFlatStructure) {
				foreach(var burst in structure.BurstStructures) {
					var parseMethodName=codeGenerator.ParseMethodName(burst);
					sb.AppendLine($"{lineIndent}sample.{codeGenerator.ToFieldIdentifier(burst.Name,"")}={parseMethodName}(ydfSample);");
				}
			}
			sb.AppendLine(lineIndent+"return sample;");
			lineIndent--;
			sb.AppendLine(lineIndent+"}");
			return sb.ToString();
		}

		/// <summary>
		/// Emits ParseSampleData, which reads a range of samples from a YDF table field by field
		/// into one data object. It passes startSample and sampleCount to every read; their
		/// defaults in the signature are 0 and -1.
		/// </summary>
		internal string GenerateParseSampleData(YdfSampleStructure structure,LineIndent lineIndent) {
			var sb=new StringBuilder();
			sb.AppendLine(lineIndent+"/// <summary> Parse YDF table to "+codeGenerator.DataClassName+" </summary>");
			sb.AppendLine(lineIndent+"/// <param name=\"ydfTable\">YDF table to parse.</param>");
			sb.AppendLine(lineIndent+"/// <param name=\"startSample\">Start sample.</param>");
			sb.AppendLine(lineIndent+"/// <param name=\"sampleCount\">Number of samples to parse.</param>");
			sb.AppendLine(lineIndent+"/// <returns>   The parsed sample data. </returns>");
			sb.AppendLine($"{lineIndent}public {codeGenerator.DataClassName} ParseSampleData(YdfTable ydfTable,int startSample=0,int sampleCount=-1)");
			sb.AppendLine(lineIndent+"{");
			lineIndent++;
			sb.AppendLine(lineIndent+"var data=new "+codeGenerator.DataClassName+"();");
			foreach(var f in structure.GetAllFields(true)) {
				var v="data."+codeGenerator.FieldVarName(f,true);
				string valueExpr;
				// Unlike ParseSample, this does not depend on GenerateFlatStructure: burst fields
				// always use the burst table reads, and multi-element fields use the 2D variants.
				if (f.IsBurstField) {
					if (f.ElementCount>1) {
						valueExpr="ydfTable.ReadBurstField2D<"+codeGenerator.FieldVarScalarType(f)+">("+AccessorName(f)+",startSample,sampleCount)";
					} else {
						valueExpr="ydfTable.ReadBurstField<"+codeGenerator.FieldVarScalarType(f)+">("+AccessorName(f)+",0,startSample,sampleCount)";
					}
				} else {
					if (f.ElementCount>1) {
						valueExpr="ydfTable.ReadField2D<"+codeGenerator.FieldVarScalarType(f)+">("+AccessorName(f)+",startSample,sampleCount)";
					} else {
						valueExpr="ydfTable.ReadField<"+codeGenerator.FieldVarScalarType(f)+">("+AccessorName(f)+",0,startSample,sampleCount)";
					}
				}
				sb.AppendLine($"{lineIndent}{v}={valueExpr};");
			}
			sb.AppendLine(lineIndent+"return data;");
			lineIndent--;
			sb.AppendLine(lineIndent+"}");
			return sb.ToString();
		}
		/// <summary>
		/// Both helpers build a member name from the burst name or field path plus a fixed suffix.
		/// Declaring, assigning and reading code all call them, so a change here renames every use
		/// together.
		/// </summary>
		internal string BurstIndexer(YdfSampleStructure burstStructure) => codeGenerator.ToTypeIdentifier(burstStructure.Name+"_burstIndex");
		internal string AccessorName(YdfFieldInfo f) => codeGenerator.ToFieldIdentifier(codeGenerator.FieldVarPath(f)+"_accessor","");

		/// <summary>
		/// Emits the storage that the generated constructor fills: one private YdfDataAccess per
		/// field and one private int per burst structure.
		/// </summary>
		internal string GenerateAccessFields(YdfSampleStructure structure,LineIndent lineIndent) {
			var sb=new StringBuilder();
			foreach(var f in structure.GetAllFields(true)) {
				sb.AppendLine($"{lineIndent}private YdfDataAccess {AccessorName(f)};");
			}
			foreach(var f in structure.BurstStructures) {
				sb.AppendLine($"{lineIndent}private int {BurstIndexer(f)};");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds the whole file starting at indentation level 0; the shared sections and then the
		/// burst methods are appended inside the class body.
		/// </summary>
		internal string Generate() {
			var sb=new StringBuilder();
			sb.AppendLine("using System;");
			sb.AppendLine("using CALDAREX.Ydf;");
			var lineIndent=new LineIndent(0);
			sb.AppendLine($"{lineIndent}namespace {codeGenerator.Namespace} ");
			sb.AppendLine($"{lineIndent}"+"{");
			lineIndent++;
			sb.AppendLine($"{lineIndent}/// <summary> (Generated) Parser for {Configuration.masterStructure} </summary>");
			sb.AppendLine($"{lineIndent}public class {ClassName} : CALDAREX.Systems.Base.BaseSampleParser<"+codeGenerator.SampleClassName+">");
			sb.AppendLine(lineIndent+"{");
			lineIndent++;

			sb.Append(GenerateAccessFields(Configuration.masterStructure,lineIndent));
			sb.Append(GenerateConstructor(Configuration.masterStructure,lineIndent));
			sb.Append(GenerateParseSample(Configuration.masterStructure,lineIndent));
			sb.Append(GenerateParseSampleData(Configuration.masterStructure,lineIndent));
			// Burst methods are emitted only for the nested layout, where ParseSample calls them.
			if (Configuration.masterStructure.BurstStructures!=null && !Configuration.GenerateFlatStructure) {
				foreach(var burst in Configuration.masterStructure.BurstStructures) {
					sb.Append(GenerateParseBurst(burst,lineIndent));
				} // end foreach
			}

			lineIndent--;
			sb.AppendLine(lineIndent+"} // end class");
			lineIndent--;
			sb.AppendLine(lineIndent+"} // end namespace");
			return sb.ToString();
		}

	}
}
