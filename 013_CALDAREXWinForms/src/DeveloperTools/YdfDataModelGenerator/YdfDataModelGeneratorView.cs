/*
 * Hosts the generator UI: a tree with one SampleItem per table of the loaded data session, a
 * property grid bound to the selected sample's Configuration, and a text box showing the selected
 * node's code. Editing a property regenerates that sample's code. Save writes files through the
 * owning SampleItem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;

namespace CALDAREX.WinForms.DeveloperTools.YdfDataModelGenerator
{
	/// <summary>
	/// View for generating data model classes from the structure of YDF streams.
	/// </summary>
	public class YdfDataModelGeneratorView : System.Windows.Forms.UserControl
	{
		System.ComponentModel.IContainer components;
		TreeView treeViewItems;
		ImageList imageListItems;
		PropertyGrid propertyGrid;
		TextBox textBoxCode;
		private ToolStrip toolStrip1;
		private ToolStripButton buttonSave;
		/// <summary>
		/// Holds one entry per tree root, in the order LoadDataSession added them.
		/// </summary>
		private List<SampleItem> rootSamples=new List<SampleItem>();

		/// <summary>
		/// Initialize a new YdfDataModelGeneratorView.
		/// </summary>
		public YdfDataModelGeneratorView() {
			// This call is required by the designer.
			InitializeComponent();
		}

		/// <summary>
		/// Select active data session.
		/// </summary>
		/// <param name="dataSession">Active data session.</param>
		public void LoadDataSession(DataSession dataSession) {
			// Loading replaces the previous session's items instead of adding to them.
			treeViewItems.Nodes.Clear();
			rootSamples.Clear();
			foreach(var table in dataSession.Tables) {
				var item=new SampleItem(dataSession,table.Structure,dataSession.FilePath);
				rootSamples.Add(item);
				treeViewItems.Nodes.Add(item.Node);
				item.Node.Expand();
			}
		}

		/// <summary>
		/// Nodes carry their BaseItem in Tag; when none is selected, the grid gets the null item
		/// and the code box is emptied.
		/// </summary>
		void treeViewItems_AfterSelect(object sender,TreeViewEventArgs e) {
			var item=CurrentItem;
			if (item!=null) {
				textBoxCode.Lines=item.code.Split('\n');
				propertyGrid.SelectedObject=item.sampleItem.Configuration;
			} else {
				propertyGrid.SelectedObject=item;
				textBoxCode.Text="";
			}
		}

		BaseItem CurrentItem {get{
			var node=treeViewItems.SelectedNode;
			object tag=null;
			if (node!=null) {
				tag=node.Tag;
			}
			return tag as BaseItem;
		}}

		/// <summary>
		/// The grid edits the Configuration object that the generator reads, so regenerating and
		/// reloading the selected item's code shows the change right away.
		/// </summary>
		void propertyGrid_PropertyValueChanged(object s,PropertyValueChangedEventArgs e) {
			var item=CurrentItem;
			if (item!=null) {
				item.sampleItem.RegenerateAndUpdateAll();
				textBoxCode.Lines=item.code.Split('\n');
			}
		}

		void buttonSave_Click(object sender,System.EventArgs e) {
			var item=CurrentItem;
			if (item==null) {
				MessageBox.Show("Select sample to save.");
				return;
			}
			var text=item.Text;
			var sampleItem=item.sampleItem;
			// The root node's caption is the configuration name, so its suggested file name falls
			// back to the sample class file; Save still uses only the chosen directory.
			if (!text.EndsWith(".cs")) text=sampleItem.sampleClassItem.Text;
			var dlg=new SaveFileDialog();
			dlg.Filter="CSharp files (*.cs)|*.cs";
			dlg.AddExtension=true;
			dlg.DefaultExt=".cs";
			dlg.RestoreDirectory=true;
			dlg.FileName=text;
			if (dlg.ShowDialog()!=DialogResult.OK) return;
			var filePath=dlg.FileName;
			sampleItem.Save(item,filePath);
		}

		/// <summary> Clean up any used resources. </summary>
		/// <param name="disposing"> True to release both managed and unmanaged resources; false to release only unmanaged resources. </param>
		protected override void Dispose( bool disposing ) {
			if( disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		// Initialize Winforms Designer generated code/controls.
		
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YdfDataModelGeneratorView));
			this.treeViewItems = new System.Windows.Forms.TreeView();
			this.imageListItems = new System.Windows.Forms.ImageList(this.components);
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.textBoxCode = new System.Windows.Forms.TextBox();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.buttonSave = new System.Windows.Forms.ToolStripButton();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// treeViewItems
			// 
			this.treeViewItems.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeViewItems.HideSelection = false;
			this.treeViewItems.ImageIndex = 0;
			this.treeViewItems.ImageList = this.imageListItems;
			this.treeViewItems.Location = new System.Drawing.Point(0, 25);
			this.treeViewItems.Name = "treeViewItems";
			this.treeViewItems.SelectedImageIndex = 0;
			this.treeViewItems.Size = new System.Drawing.Size(240, 510);
			this.treeViewItems.TabIndex = 0;
			this.treeViewItems.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewItems_AfterSelect);
			// 
			// imageListItems
			// 
			this.imageListItems.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListItems.ImageStream")));
			this.imageListItems.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListItems.Images.SetKeyName(0, "Sample");
			this.imageListItems.Images.SetKeyName(1, "Burst");
			this.imageListItems.Images.SetKeyName(2, "Code");
			this.imageListItems.Images.SetKeyName(3, "Folder");
			// 
			// propertyGrid
			// 
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Top;
			this.propertyGrid.Location = new System.Drawing.Point(240, 25);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
			this.propertyGrid.Size = new System.Drawing.Size(497, 274);
			this.propertyGrid.TabIndex = 1;
			this.propertyGrid.ToolbarVisible = false;
			this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
			// 
			// textBoxCode
			// 
			this.textBoxCode.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxCode.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBoxCode.Location = new System.Drawing.Point(240, 299);
			this.textBoxCode.Multiline = true;
			this.textBoxCode.Name = "textBoxCode";
			this.textBoxCode.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxCode.Size = new System.Drawing.Size(497, 236);
			this.textBoxCode.TabIndex = 2;
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.buttonSave});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(737, 25);
			this.toolStrip1.TabIndex = 3;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// buttonSave
			// 
			this.buttonSave.Image = ((System.Drawing.Image)(resources.GetObject("buttonSave.Image")));
			this.buttonSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(60, 22);
			this.buttonSave.Text = "Save...";
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// YdfDataModelGeneratorView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.textBoxCode);
			this.Controls.Add(this.propertyGrid);
			this.Controls.Add(this.treeViewItems);
			this.Controls.Add(this.toolStrip1);
			this.Name = "YdfDataModelGeneratorView";
			this.Size = new System.Drawing.Size(737, 535);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

	}

}
