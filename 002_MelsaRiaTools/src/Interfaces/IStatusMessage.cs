using System;

namespace MelsaRia.Interfaces
{
    /// <summary>
    /// Shows information and error messages to the user, for example in a label.
    /// </summary>
    public interface IStatusMessage
    {
        void ShowInfoMessage(string _Message);
        void ShowErrorMessage(string _Message);
        void ShowErrorMessage(Exception ex);
        void ShowErrorMessage(Exception ex, string _Message);
    }
}
