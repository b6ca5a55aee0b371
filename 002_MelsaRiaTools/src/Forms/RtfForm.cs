/*
 * A form showing a read-only, borderless rich text box that callers fill line by line through
 * AppendLine; the box follows the window's size and wraps according to the form's WordWrap
 * property.
 */
using System;

namespace MelsaRia.Tools.Forms
{
    /// <summary>
    /// Summary description for RtfForm.
    /// </summary>
    public class RtfForm : System.Windows.Forms.Form
    {
        public System.Windows.Forms.RichTextBox rtbLicense;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Constructor

        public RtfForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Leaves 4 pixels on the left, top and right and 14 below: the designer's 521×393 client
        /// area gives a 513×375 box.
        /// </summary>
        private void RtfForm_Resize(object? sender, System.EventArgs? e)
        {
            int nBorderMargin = 4;

            rtbLicense.Left = nBorderMargin;
            rtbLicense.Top = nBorderMargin;

            rtbLicense.Width = ClientRectangle.Width - (2 * nBorderMargin);
            rtbLicense.Height = ClientRectangle.Height - (2 * nBorderMargin) - 10;

            // Border and read-only are also set when the form is made, before any Resize event.
            rtbLicense.BorderStyle = System.Windows.Forms.BorderStyle.None;
            rtbLicense.ReadOnly = true;
        }

        public void AppendLine(string text)
        {
            rtbLicense.AppendText(text);
            rtbLicense.AppendText("\n");

            // Moves the caret back to the start after each append so the view stays at the top
            // instead of following the new line.
            rtbLicense.SelectionStart = 0;
            rtbLicense.ScrollToCaret();
        }

        /// <summary>
        /// Copies the form's WordWrap onto the box on every layout pass, so a change to the
        /// property shows only after the box next lays out.
        /// </summary>
        private void rtbLicense_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {
            rtbLicense.WordWrap = WordWrap;
        }


        #region Public methods

        public bool WordWrap { get; set; } = true;

        #endregion

        #region Clean up

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            rtbLicense = new System.Windows.Forms.RichTextBox();
            SuspendLayout();

            //
            // rtbLicense
            //
            rtbLicense.Location = new System.Drawing.Point(12, 12);
            rtbLicense.Name = "rtbLicense";
            rtbLicense.Size = new System.Drawing.Size(497, 369);
            rtbLicense.TabIndex = 0;
            rtbLicense.Text = "";
            rtbLicense.BorderStyle = System.Windows.Forms.BorderStyle.None;
            rtbLicense.ReadOnly = true;
            rtbLicense.Layout += new System.Windows.Forms.LayoutEventHandler(rtbLicense_Layout);

            //
            // RtfForm
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(521, 393);
            Controls.Add(rtbLicense);
            Name = "RtfForm";
            ShowIcon = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "MelsaRia";
            Resize += new EventHandler(RtfForm_Resize);
            ResumeLayout(false);
        }

        #endregion
    }
}
