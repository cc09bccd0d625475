using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace CalriRo
{
    partial class UserControlBase
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private ImageList Status;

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
            this.components = new System.ComponentModel.Container();

            Status = new ImageList(this.components); 
            SuspendLayout(); 

            Status.ColorDepth = ColorDepth.Depth8Bit; 
            Status.ImageSize = new Size(16, 16);
            Status.TransparentColor = Color.Transparent;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;  
            this.AutoSize = true;
            this.Name = "UserControlBase";
            this.Size = new System.Drawing.Size(220, 428);
            this.Load += PluginView_Load;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
