namespace CALDAREX.WinForms.Browsers
{
	partial class YdffBrowser
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージド リソースを破棄する場合は true、破棄しない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YdffBrowser));
            this.textBoxFullString = new System.Windows.Forms.TextBox();
            this.textBoxRawData = new System.Windows.Forms.TextBox();
            this.labelItemTitle = new System.Windows.Forms.Label();
            this.imageListItems = new System.Windows.Forms.ImageList(this.components);
            this.dataGridItems = new CALDAREX.WinForms.SimpleDataGrid();
            this.SuspendLayout();
            // 
            // textBoxFullString
            // 
            this.textBoxFullString.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxFullString.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxFullString.Location = new System.Drawing.Point(517, 34);
            this.textBoxFullString.Multiline = true;
            this.textBoxFullString.Name = "textBoxFullString";
            this.textBoxFullString.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxFullString.Size = new System.Drawing.Size(439, 335);
            this.textBoxFullString.TabIndex = 1;
            // 
            // textBoxRawData
            // 
            this.textBoxRawData.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.textBoxRawData.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxRawData.Location = new System.Drawing.Point(517, 369);
            this.textBoxRawData.Multiline = true;
            this.textBoxRawData.Name = "textBoxRawData";
            this.textBoxRawData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxRawData.Size = new System.Drawing.Size(439, 169);
            this.textBoxRawData.TabIndex = 2;
            this.textBoxRawData.Text = "00 12 FE CD";
            // 
            // labelItemTitle
            // 
            this.labelItemTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelItemTitle.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelItemTitle.Location = new System.Drawing.Point(517, 0);
            this.labelItemTitle.Name = "labelItemTitle";
            this.labelItemTitle.Size = new System.Drawing.Size(439, 34);
            this.labelItemTitle.TabIndex = 3;
            this.labelItemTitle.Text = "label1\r\nLabel2";
            // 
            // imageListItems
            // 
            this.imageListItems.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListItems.ImageStream")));
            this.imageListItems.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListItems.Images.SetKeyName(0, "Warning.png");
            this.imageListItems.Images.SetKeyName(1, "1683_Lightbulb_16x16.png");
            this.imageListItems.Images.SetKeyName(2, "ERROR");
            this.imageListItems.Images.SetKeyName(3, "1532_Flag_system_red.png");
            this.imageListItems.Images.SetKeyName(4, "1532_Flag_system_yellow.png");
            // 
            // dataGridItems
            // 
            this.dataGridItems.AllowMultipleSelection = false;
            this.dataGridItems.BackColor = System.Drawing.Color.Navy;
            this.dataGridItems.BorderWidth = 1;
            this.dataGridItems.CacheSize = 1000;
            this.dataGridItems.CellPadding = new System.Windows.Forms.Padding(1);
            this.dataGridItems.Dock = System.Windows.Forms.DockStyle.Left;
            this.dataGridItems.FocusedRow = -1;
            this.dataGridItems.Font = new System.Drawing.Font("Consolas", 8.25F);
            this.dataGridItems.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.dataGridItems.GridColor = System.Drawing.Color.Silver;
            this.dataGridItems.GridWidth = 1;
            this.dataGridItems.HeaderStyle = CALDAREX.WinForms.SimpleDataGrid.GridHeaderStyle.Simple;
            this.dataGridItems.Location = new System.Drawing.Point(0, 0);
            this.dataGridItems.Name = "dataGridItems";
            this.dataGridItems.RowCount = 0;
            this.dataGridItems.RowImageSize = new System.Drawing.Size(0, 0);
            this.dataGridItems.ShowGridLines = CALDAREX.WinForms.SimpleDataGrid.GridLinesOption.Both;
            this.dataGridItems.Size = new System.Drawing.Size(517, 538);
            this.dataGridItems.TabIndex = 4;
            this.dataGridItems.TopRow = 0;
            this.dataGridItems.SelectionChanged += new System.EventHandler(this.dataGridItems_SelectionChanged);
            this.dataGridItems.RowDataNeeded += new CALDAREX.WinForms.SimpleDataGrid.RowDataHandler(this.dataGridItems_RowDataNeeded);
            // 
            // YdffBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxFullString);
            this.Controls.Add(this.labelItemTitle);
            this.Controls.Add(this.textBoxRawData);
            this.Controls.Add(this.dataGridItems);
            this.Name = "YdffBrowser";
            this.Size = new System.Drawing.Size(956, 538);
            this.ResumeLayout(false);
            this.PerformLayout();

        }



        #endregion

        private System.Windows.Forms.TextBox textBoxFullString;
		private System.Windows.Forms.TextBox textBoxRawData;
		private System.Windows.Forms.Label labelItemTitle;
		private System.Windows.Forms.ImageList imageListItems;
		private SimpleDataGrid dataGridItems;
	}
}
