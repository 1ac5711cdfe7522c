namespace WebService
{
  partial class ScotDemo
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScotDemo));
      this.label1 = new System.Windows.Forms.Label();
      this.Port = new System.Windows.Forms.NumericUpDown();
      this.Url = new System.Windows.Forms.TextBox();
      this.Start = new System.Windows.Forms.Button();
      this.Close = new System.Windows.Forms.Button();
      this.label2 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.Port)).BeginInit();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(50, 24);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(26, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Port";
      // 
      // Port
      // 
      this.Port.Location = new System.Drawing.Point(82, 22);
      this.Port.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.Port.Name = "Port";
      this.Port.Size = new System.Drawing.Size(120, 20);
      this.Port.TabIndex = 2;
      this.Port.ValueChanged += new System.EventHandler(this.Port_ValueChanged);
      // 
      // Url
      // 
      this.Url.Location = new System.Drawing.Point(82, 48);
      this.Url.Name = "Url";
      this.Url.ReadOnly = true;
      this.Url.Size = new System.Drawing.Size(240, 20);
      this.Url.TabIndex = 3;
      // 
      // Start
      // 
      this.Start.Location = new System.Drawing.Point(93, 103);
      this.Start.Name = "Start";
      this.Start.Size = new System.Drawing.Size(75, 23);
      this.Start.TabIndex = 4;
      this.Start.Text = "Start";
      this.Start.UseVisualStyleBackColor = true;
      this.Start.Click += new System.EventHandler(this.Start_Click);
      // 
      // Close
      // 
      this.Close.Location = new System.Drawing.Point(213, 103);
      this.Close.Name = "Close";
      this.Close.Size = new System.Drawing.Size(75, 23);
      this.Close.TabIndex = 5;
      this.Close.Text = "Close";
      this.Close.UseVisualStyleBackColor = true;
      this.Close.Click += new System.EventHandler(this.Close_Click);
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(50, 51);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(20, 13);
      this.label2.TabIndex = 6;
      this.label2.Text = "Url";
      // 
      // ScotDemo
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(395, 145);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.Close);
      this.Controls.Add(this.Start);
      this.Controls.Add(this.Url);
      this.Controls.Add(this.Port);
      this.Controls.Add(this.label1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "ScotDemo";
      this.Text = ".NET application demo on HTML5 with Scot";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ScotDemo_FormClosed);
      ((System.ComponentModel.ISupportInitialize)(this.Port)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.NumericUpDown Port;
    private System.Windows.Forms.TextBox Url;
    private System.Windows.Forms.Button Start;
    private new System.Windows.Forms.Button Close;
    private System.Windows.Forms.Label label2;
  }
}
