using System;

namespace MelsaRia.Internal.Licensing
{
    // Custom exception class handling errors thrown from TotalLM class BeltaliaLM.
    // Applications should use this class or one derived from it or
    // ApplicationException to ensure proper throwing, catching,  and
    // interpretation of TotalLM .Net errors.

    internal class BeltaliaLMException : ApplicationException
    {
        /// <summary>
        /// The exception message is whatever BeltaliaLM.GetErrorText returns for the given error code.
        /// </summary>
        internal BeltaliaLMException(int err) : base(BeltaliaLM.GetErrorText(err)) { }
        internal BeltaliaLMException() : base(BeltaliaLM.GetErrorText()) { }
    }
}       //end of namespace definition
