/*
 * Reads a click count and a license path from the command line, writes an encrypted item-count
 * license, logs the outcome to the event log and returns 0 or 1.
 */
using System;
using MelsaRia.Licensing;
using MelsaRia.Tools;

namespace MelsaRia.LicenseGenerator
{
    static class Program
    {
        static int Main(string[] args)
        {
            var msg = string.Empty;
            // Starts as failure so every validation error or exception returns 1; only a finished
            // file write sets 0.
            var exitCode = 1; // failure

            try
            {
                var numberOfClicks = 0;
                var licenseFolder = string.Empty;

                if (args.Length == 2)
                {
                    if (!int.TryParse(args[0], out numberOfClicks))
                        msg = "License cannot be created. Number of clicks must be a number. (Read: " + args[0] + ")";
                    licenseFolder = args[1];

                    // When both arguments are bad, this message replaces the parse message, so
                    // only the path error is logged.
                    if (string.IsNullOrWhiteSpace(licenseFolder)) msg = "License cannot be created. License filepath must be provided.";

                    // An empty msg means both checks passed, e.g. args "5" and a folder give
                    // numberOfClicks 5.
                    if (string.IsNullOrEmpty(msg))
                    {
                        var encryption = new ItemCountLicenseEncryption(licenseFolder);
                        encryption.CreateEncryptedLicenseFile(licenseFolder, numberOfClicks);
                        exitCode = 0; // success
                    }
                }
                else
                    msg = "License generator requires 2 parameters: number of clicks per day, and path for new license file. (param 1 was: "
                        + (args.Length > 0 ? args[0] : string.Empty) + " #params: " + args.Length + ")";
            }
            catch (Exception ex)
            {
                msg = "License cannot be created. Error: " + ex.Message;
            }
            finally
            {
                // Runs on every path; on success msg is still empty, so an empty Information entry
                // is written.
                axLogging.WriteToEventLog(msg, exitCode == 1 ? System.Diagnostics.EventLogEntryType.Error : System.Diagnostics.EventLogEntryType.Information);
            }

            return exitCode;
        }
    }
}
