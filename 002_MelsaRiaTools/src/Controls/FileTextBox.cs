/*
 * A user control that pairs a multiline text box with a "..." button; the button opens a folder
 * browser or an open-file dialog and writes the chosen path into the box. FoldersOnly decides
 * which dialog opens, and the control's Text reads and writes the box directly. The Resize handler
 * keeps the button flush against the box's right edge. FolderTextBox is the same control with
 * FoldersOnly set to true.
 */
using System;
using System.Windows.Forms;

namespace MelsaRia.Tools.Controls
{
    /// <summary>
    /// Summary description for FileTextBox.
    /// </summary>
    public class FileTextBox : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Raised, with this control as sender, only after a file is confirmed in the open-file
        /// dialog; picking a folder changes the text without raising it.
        /// </summary>
        public event System.EventHandler? SomethingHappened;
        private System.Windows.Forms.TextBox textBoxFile;
        private System.Windows.Forms.Button buttonFile;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Constructor

        public FileTextBox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // FolderTextBox's constructor runs after this line and sets the flag back to true.
            FoldersOnly = false;
        }

        #endregion

        #region Public methods

        public bool SaveIni()
        {
            return true;
        }

        /// <summary>
        /// Forwards to the inner box, so setting Text also sets where the next dialog starts.
        /// </summary>
        public override string Text
        {
            get
            {
                return textBoxFile.Text;
            }

            set
            {
                textBoxFile.Text = value;
            }
        }

        public bool FoldersOnly { get; set; }
        public string? IniKey { get; set; }

        public string? Caption { get; set; }
        public string? Filter { get; set; }

        /// <summary>
        /// Cancelling either dialog leaves the text unchanged; the using declarations dispose each
        /// dialog when its branch ends.
        /// </summary>
        private void buttonFile_Click(object? sender, EventArgs? e)
        {
            if (FoldersOnly)
            {
                using FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

                folderBrowserDialog.Description = Caption;
                folderBrowserDialog.SelectedPath = textBoxFile.Text;

                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    textBoxFile.Text = folderBrowserDialog.SelectedPath;
                }
            }
            else
            {
                using OpenFileDialog openFiledialog = new OpenFileDialog();

                // The current text is passed unchanged as the starting directory.
                openFiledialog.InitialDirectory = textBoxFile.Text;
                openFiledialog.Title = Caption;

                // A null or empty Filter falls back to a single pattern that matches every file.
                if (string.IsNullOrEmpty(Filter))
                {
                    openFiledialog.Filter = "All Files|*.*";
                }
                else
                {
                    openFiledialog.Filter = Filter;
                }

                if (openFiledialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    textBoxFile.Text = openFiledialog.FileName;

                    if (SomethingHappened != null)
                    {
                        SomethingHappened(this, new System.EventArgs());
                    }
                }
            }
        }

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            textBoxFile = new System.Windows.Forms.TextBox();
            buttonFile = new System.Windows.Forms.Button();
            SuspendLayout();

            //
            // textBoxFile
            //
            textBoxFile.Location = new System.Drawing.Point(0, 0);
            textBoxFile.Multiline = true;
            textBoxFile.Name = "textBoxFile";
            textBoxFile.Size = new System.Drawing.Size(344, 20);
            textBoxFile.TabIndex = 0;

            //
            // buttonFile
            //
            buttonFile.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonFile.Location = new System.Drawing.Point(350, -1);
            buttonFile.Name = "buttonFile";
            buttonFile.Size = new System.Drawing.Size(24, 20);
            buttonFile.TabIndex = 1;
            buttonFile.Text = "...";
            buttonFile.UseVisualStyleBackColor = true;
            buttonFile.Click += new EventHandler(buttonFile_Click);

            //
            // FileTextBox
            //
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            Controls.Add(buttonFile);
            Controls.Add(textBoxFile);
            Name = "FileTextBox";
            Size = new System.Drawing.Size(376, 22);
            Load += new EventHandler(FileTextBox_Load);
            Resize += new EventHandler(FileTextBox_Resize);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private void FileTextBox_Load(object? sender, EventArgs? e)
        {

        }

        /// <summary>
        /// With the designer's 376×22 size and the 24-wide button, the box gets width 352 and the
        /// button starts at x 352, replacing the designer's 350,-1 placement.
        /// </summary>
        private void FileTextBox_Resize(object? sender, EventArgs? e)
        {
            textBoxFile.Left = 0;
            textBoxFile.Top = 0;
            textBoxFile.Height = this.Height;
            textBoxFile.Width = this.Width - buttonFile.Width;
            buttonFile.Left = textBoxFile.Width;
            buttonFile.Top = 0;
            buttonFile.Height = this.Height;
        }
    }

    /// <summary>
    /// Summary description for FolderTextBox.
    /// </summary>
    public class FolderTextBox : FileTextBox
    {
        public FolderTextBox()
        {
            // Runs after the base constructor's FoldersOnly = false, so these instances open the
            // folder browser.
            FoldersOnly = true;
        }
    }
}
