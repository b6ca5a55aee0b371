using System;
using System.Drawing;
using System.Windows.Forms;
using MelsaRia.Interfaces;

namespace MelsaRia.Tools
{
    /// <summary>
    /// manages status messages written to a label control
    /// </summary>
    public class LabelStatusMessage : IStatusMessage
    {
        /// <summary>
        /// reference to the label which we will print the messages to
        /// </summary>
        private Control ObjMessage { get; set; }

        public LabelStatusMessage(Control objMessage)
        {
            // Default colours; callers can change them through the public properties.
            this.ErrorColor = Color.Maroon;
            this.InfoColor = Color.DarkGoldenrod;

            this.ObjMessage = objMessage;
        }

        public Color ErrorColor { get; set; }
        public Color InfoColor { get; set; }

        public void ShowInfoMessage(string _Message)
        {
            // Must run on the thread that owns the control, as with any Windows Forms control.
            this.ObjMessage.ForeColor = this.InfoColor;

            this.ObjMessage.Text = _Message;
        }

        public void ShowErrorMessage(string _Message)
        {
            this.ObjMessage.ForeColor = this.ErrorColor;

            this.ObjMessage.Text = _Message;           
        }

        public void ShowErrorMessage(Exception ex)
        {
            this.ShowErrorMessage(ex.Message);
        }

        public void ShowErrorMessage(Exception ex, string _Message)
        {
            // The caller's text comes before the exception message.
            this.ShowErrorMessage(string.Format("{0} {1}", _Message, ex.Message));
        }

        
    }//end of class
}
