namespace Dalsanix
{
    partial class WeatherCheat
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.picConditions = new System.Windows.Forms.PictureBox();
            this.labCondition = new System.Windows.Forms.Label();
            this.labCity = new System.Windows.Forms.Label();
            this.labTemp = new System.Windows.Forms.Label();
            this.labConditions = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picConditions)).BeginInit();
            this.SuspendLayout();
            // 
            // picConditions
            // 
            this.picConditions.Location = new System.Drawing.Point(3, 3);
            this.picConditions.Name = "picConditions";
            this.picConditions.Size = new System.Drawing.Size(40, 40);
            this.picConditions.TabIndex = 0;
            this.picConditions.TabStop = false;
            // 
            // labCondition
            // 
            this.labCondition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labCondition.BackColor = System.Drawing.Color.Transparent;
            this.labCondition.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labCondition.Location = new System.Drawing.Point(73, 16);
            this.labCondition.Name = "labCondition";
            this.labCondition.Size = new System.Drawing.Size(177, 30);
            this.labCondition.TabIndex = 1;
            this.labCondition.Text = "Current Google weather conditions for";
            this.labCondition.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labCity
            // 
            this.labCity.AutoSize = true;
            this.labCity.Location = new System.Drawing.Point(49, 3);
            this.labCity.Name = "labCity";
            this.labCity.Size = new System.Drawing.Size(78, 13);
            this.labCity.TabIndex = 2;
            this.labCity.Text = "Milwaukee, WI";
            // 
            // labTemp
            // 
            this.labTemp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labTemp.BackColor = System.Drawing.Color.Transparent;
            this.labTemp.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labTemp.Location = new System.Drawing.Point(80, 45);
            this.labTemp.Name = "labTemp";
            this.labTemp.Size = new System.Drawing.Size(170, 29);
            this.labTemp.TabIndex = 3;
            this.labTemp.Text = "temp";
            this.labTemp.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labConditions
            // 
            this.labConditions.BackColor = System.Drawing.Color.Transparent;
            this.labConditions.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labConditions.Location = new System.Drawing.Point(3, 46);
            this.labConditions.Name = "labConditions";
            this.labConditions.Size = new System.Drawing.Size(170, 29);
            this.labConditions.TabIndex = 4;
            this.labConditions.Text = "temp";
            // 
            // WeatherCheat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.labConditions);
            this.Controls.Add(this.labTemp);
            this.Controls.Add(this.picConditions);
            this.Controls.Add(this.labCity);
            this.Controls.Add(this.labCondition);
            this.Name = "WeatherCheat";
            this.Size = new System.Drawing.Size(253, 83);
            ((System.ComponentModel.ISupportInitialize)(this.picConditions)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        internal System.Windows.Forms.Label labCity;
        internal System.Windows.Forms.PictureBox picConditions;
        internal System.Windows.Forms.Label labCondition;
        internal System.Windows.Forms.Label labTemp;
        internal System.Windows.Forms.Label labConditions;
    }
}
