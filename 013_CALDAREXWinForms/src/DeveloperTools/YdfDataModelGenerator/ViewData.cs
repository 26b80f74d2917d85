/*
 * Ties generated source texts to tree nodes: each BaseItem wraps one TreeNode whose Tag points
 * back to it. Each SampleItem owns a CodeGenerator plus a root node with four child nodes, one
 * each for the sample, parser, data and test class files. RegenerateAndUpdateAll refreshes every
 * node's caption and stored code from the generator, and Save writes files named after those
 * captions.
 */
using System.Windows.Forms;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;

namespace CALDAREX.WinForms.DeveloperTools.YdfDataModelGenerator
{
	internal class BaseItem
	{
		/// <summary>
		/// Owning root, through which the view reaches the Configuration and Save from any node.
		/// </summary>
		internal SampleItem			sampleItem;
		internal TreeNode Node {get;set;}
		public virtual string Text {set{Node.Text=value;} get{return Node.Text;}}
		internal TreeNodeCollection Nodes {get{return Node.Nodes;}}
		internal string code="";

		/// <summary>
		/// imageKey picks a picture from the tree's image list by key. Tag is set so a selected
		/// node can be turned back into its item.
		/// </summary>
		internal BaseItem(SampleItem sampleItem,string imageKey,string text="#UNNAMED") {
			this.sampleItem=sampleItem;
			Node=new TreeNode(text);
			Node.ImageKey=Node.SelectedImageKey=imageKey;
			Node.Tag=this;
		}

	}

	// Root sample item
	internal class SampleItem
	{
		internal CodeGenerator		codeGenerator;
		internal Configuration Configuration {get{return codeGenerator.Configuration;}}
		internal BaseItem			sampleItem;
		internal BaseItem			sampleClassItem;
		internal BaseItem			parserClassItem;
		internal BaseItem			dataClassItem;
		internal BaseItem			testClassItem;

		internal SampleItem(DataSession dataSession,YdfSampleStructure masterStructure,string filePath) {
			this.codeGenerator=new CodeGenerator(dataSession,masterStructure,filePath);
			sampleItem=new BaseItem(this,"Sample");
			sampleClassItem=new BaseItem(this,"Code");
			sampleItem.Nodes.Add(sampleClassItem.Node);
			parserClassItem=new BaseItem(this,"Code");
			sampleItem.Nodes.Add(parserClassItem.Node);
			dataClassItem=new BaseItem(this,"Code");
			sampleItem.Nodes.Add(dataClassItem.Node);
			testClassItem=new BaseItem(this,"Code");
			sampleItem.Nodes.Add(testClassItem.Node);
			RegenerateAndUpdateAll();
		}

		public TreeNode Node=>sampleItem.Node;

		/// <summary>
		/// Copies each class name with .cs appended into its node's caption and the matching code
		/// into the node. The root node shows the configuration name and the sample class code.
		/// </summary>
		public void RegenerateAndUpdateAll() {
			codeGenerator.RegenerateCode();
			var config=codeGenerator.Configuration;
			sampleItem.Text=config.Name;
			sampleItem.code=codeGenerator.SampleClassCode;
			codeGenerator.RegenerateCode();
			sampleClassItem.Text=codeGenerator.SampleClassName+".cs";
			sampleClassItem.code=codeGenerator.SampleClassCode;
			parserClassItem.Text=codeGenerator.ParserClassName+".cs";
			parserClassItem.code=codeGenerator.ParserClassCode;
			dataClassItem.Text=codeGenerator.DataClassName+".cs";
			dataClassItem.code=codeGenerator.DataClassCode;
			testClassItem.Text=codeGenerator.TestClassName+".cs";
			testClassItem.code=codeGenerator.TestClassCode;
		}

		/// <summary>
		/// Only the directory of path is used; file names come from the node captions, e.g.
		/// choosing out\Foo.cs writes out\&lt;parser class name&gt;.cs. The test node writes only
		/// the test class. Any other item writes the sample, parser and data files, replacing
		/// existing files of those names.
		/// </summary>
		internal void Save(BaseItem item,string path) {
			var dir=System.IO.Path.GetDirectoryName(path);
			var sampleClassPath=System.IO.Path.Combine(dir,sampleClassItem.Text);
			var parserClassPath=System.IO.Path.Combine(dir,parserClassItem.Text);
			var dataClassPath=System.IO.Path.Combine(dir,dataClassItem.Text);
			var testClassPath=System.IO.Path.Combine(dir,testClassItem.Text);
			if (item==testClassItem) {
				System.IO.File.WriteAllText(testClassPath,codeGenerator.TestClassCode);
			} else {
				System.IO.File.WriteAllText(sampleClassPath,codeGenerator.SampleClassCode);
				System.IO.File.WriteAllText(parserClassPath,codeGenerator.ParserClassCode);
				System.IO.File.WriteAllText(dataClassPath,codeGenerator.DataClassCode);
			}
		}

	}
}
