namespace Optimizer
{
    partial class OptimizerForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptimizerForm));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.lstResult1D = new System.Windows.Forms.ListBox();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.printBulk = new System.Drawing.Printing.PrintDocument();
            this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();
            this.btn_preview = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.btn_printbulk = new System.Windows.Forms.Button();
            this.lv_item = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(257, 69);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(998, 581);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // lstResult1D
            // 
            this.lstResult1D.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lstResult1D.FormattingEnabled = true;
            this.lstResult1D.ItemHeight = 17;
            this.lstResult1D.Location = new System.Drawing.Point(1261, 54);
            this.lstResult1D.Name = "lstResult1D";
            this.lstResult1D.Size = new System.Drawing.Size(356, 599);
            this.lstResult1D.TabIndex = 1;
            // 
            // printDialog1
            // 
            this.printDialog1.UseEXDialog = true;
            // 
            // printBulk
            // 
            this.printBulk.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printBulk_PrintPage);
            // 
            // printPreviewDialog1
            // 
            this.printPreviewDialog1.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.printPreviewDialog1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.printPreviewDialog1.ClientSize = new System.Drawing.Size(400, 300);
            this.printPreviewDialog1.Enabled = true;
            this.printPreviewDialog1.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog1.Icon")));
            this.printPreviewDialog1.Name = "printPreviewDialog1";
            this.printPreviewDialog1.Visible = false;
            // 
            // btn_preview
            // 
            this.btn_preview.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_preview.Location = new System.Drawing.Point(969, 12);
            this.btn_preview.Name = "btn_preview";
            this.btn_preview.Size = new System.Drawing.Size(75, 23);
            this.btn_preview.TabIndex = 2;
            this.btn_preview.Text = "打印预览";
            this.btn_preview.UseVisualStyleBackColor = true;
            this.btn_preview.Visible = false;
            this.btn_preview.Click += new System.EventHandler(this.btn_preview_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(253, 41);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(346, 22);
            this.label1.TabIndex = 3;
            this.label1.Text = "共 {0} 种不同的切割方法，共需要 {1} 块板材。";
            // 
            // button1
            // 
            this.button1.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.button1.Location = new System.Drawing.Point(1247, 10);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(95, 35);
            this.button1.TabIndex = 4;
            this.button1.Text = "打  印";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // btn_printbulk
            // 
            this.btn_printbulk.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btn_printbulk.Location = new System.Drawing.Point(1413, 11);
            this.btn_printbulk.Name = "btn_printbulk";
            this.btn_printbulk.Size = new System.Drawing.Size(115, 33);
            this.btn_printbulk.TabIndex = 6;
            this.btn_printbulk.Text = "批量打印";
            this.btn_printbulk.UseVisualStyleBackColor = true;
            this.btn_printbulk.Click += new System.EventHandler(this.btn_printbulk_Click);
            // 
            // lv_item
            // 
            this.lv_item.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lv_item.FullRowSelect = true;
            this.lv_item.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lv_item.HideSelection = false;
            this.lv_item.Location = new System.Drawing.Point(12, 41);
            this.lv_item.MultiSelect = false;
            this.lv_item.Name = "lv_item";
            this.lv_item.Size = new System.Drawing.Size(235, 610);
            this.lv_item.TabIndex = 7;
            this.lv_item.UseCompatibleStateImageBehavior = false;
            this.lv_item.View = System.Windows.Forms.View.Details;
            this.lv_item.SelectedIndexChanged += new System.EventHandler(this.lv_item_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 210;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripMenuItem3});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(84, 48);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(83, 22);
            this.toolStripMenuItem2.Text = "1";
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(83, 22);
            this.toolStripMenuItem3.Text = "2";
            // 
            // OptimizerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1622, 663);
            this.Controls.Add(this.lv_item);
            this.Controls.Add(this.btn_printbulk);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btn_preview);
            this.Controls.Add(this.lstResult1D);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "LinearOptimizerForm";
            this.Text = "新格尔材料一维切割优化";
            this.Load += new System.EventHandler(this.LinearOptimizerForm_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.ListBox lstResult1D;
        private System.Windows.Forms.PrintDialog printDialog1;
        private System.Drawing.Printing.PrintDocument printBulk;
        private System.Windows.Forms.PrintPreviewDialog printPreviewDialog1;
        private System.Windows.Forms.Button btn_preview;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btn_printbulk;
        private System.Windows.Forms.ListView lv_item;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
    }
}
