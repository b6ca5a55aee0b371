using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MelsaRia.Tools
{
    public static class axFile
    {
        /// <summary>
        /// Moves a file by first renaming and moving using a .tmp extension, 
        /// then renames the file in the target folder and removed the .tmp extension
        /// This allows the file to be processed once the .tmp extension has been removed
        /// by the file monitoring service.
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strTargetDir"></param>
        /// <param name="bOverwrite"></param>
        /// <returns></returns>
        public static string MoveFileUsingTemp(string strFileName, string strTargetDir, bool bOverwrite = false)
        {
            string file = Path.GetFileName(strFileName);
            string tmpFile = file + ".tmp";
            string tmpSource = strFileName + ".tmp";
            string tmpTarget = Path.Combine(strTargetDir, tmpFile);
            string finalFileName = Path.Combine(strTargetDir, file);
            // Overwrite removes any leftover source .tmp and the final target first, unless the
            // target is the source itself; otherwise File.Move throws if the final name already
            // exists.
            if (bOverwrite)
            {
                File.Delete(tmpSource);
                if (finalFileName.ToUpper() != strFileName.ToUpper())
                    File.Delete(finalFileName);
            }
            // The source is renamed to .tmp first so a watcher on the source folder stops seeing
            // it under its real name.
            File.Move(strFileName, tmpSource);
            // Case-insensitive path compare: when source and target folders are the same the .tmp
            // is already in place and no copy is needed.
            if (tmpSource.ToUpper() != tmpTarget.ToUpper())
            {
                // Copy rather than move so a cross-volume transfer works; the file only appears
                // under its final name after the copy completes.
                File.Copy(tmpSource, tmpTarget, true);
            }
            // When source and target folders match, this renames the .tmp back and the Delete
            // below finds nothing, which File.Delete allows.
            File.Move(tmpTarget, finalFileName);
            File.Delete(tmpSource);
            return finalFileName;
        }

        public static string CopyFile(string strFileName, string strTargetDir)
        {
            string strNewFileName = "";
            try
            {
                //File.Copy overwrite is set to yes and creates the file if it does not exist.
                strNewFileName = Path.Combine(strTargetDir, Path.GetFileName(strFileName));
                // Overwrites any existing file of the same name in the target directory.
                File.Copy(strFileName, strNewFileName, true);
            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
                throw;
            }
            return strNewFileName;
        }

        /// <summary>
        /// Attempts to copy the file but re-tries (as often as specified) if the file is locked (or otherwise not availalbe).
        /// 
        /// Must have at least as many retries and retry intervals as the VFTracker process or else VFTracker might not give up
        /// trying to monitor this file before the copy is complete!
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strTargetDir"></param>
        /// <param name="numberOfRetries"></param>
        /// <param name="waitBetweenRetriesMs"></param>
        /// <returns></returns>
        public static string CopyFileWithRetry(string strFileName, string strTargetDir, int numberOfRetries, int waitBetweenRetriesMs = 1000)
        {
            string strNewFileName = null;
            try
            {
                // The loop runs numberOfRetries + 1 times, so 0 means one attempt. There is no
                // sleep between attempts here; the only wait is inside PauseUntilFileComplete.
                for (int i = 0; i <= numberOfRetries; i++)
                {
                    try
                    {
                        strNewFileName = axFile.CopyFile(strFileName, strTargetDir);
                        if (waitBetweenRetriesMs > 0)
                        {
                            // PauseUntilFileComplete throws if the copy stays locked, which counts
                            // as a failed attempt and triggers a new copy. A wait of 0 skips the
                            // check.
                            axFile.PauseUntilFileComplete(strNewFileName, waitBetweenRetriesMs);
                        }
                        break;
                    }
                    catch
                    {
                        // Only the last failure escapes; earlier ones are swallowed without
                        // logging.
                        if (i >= numberOfRetries)
                        {
                            throw;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
                throw;
            }
            return strNewFileName;
        }

        /// <summary>
        /// Copies a file and waits until after it is available to exit
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strNewFileName"></param>
        /// <param name="ms"></param>
        /// <returns></returns>
        public static string CopyFileAndRename(string strFileName, string strNewFileName, int ms = 1000)
        {
            try
            {
                //File.Copy overwrite is set to yes and creates the file if it does not exist.
                File.Copy(strFileName, strNewFileName, true);
                // Uses the default 180 tries, so this can block about ms × 180 before throwing.
                axFile.PauseUntilFileComplete(strNewFileName, ms);
            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
                throw;
            }
            return strNewFileName;
        }

        /// <summary>
        /// Copies a file with a simple retry mechanism.
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strNewFileName"></param>
        /// <param name="numberOfRetries"></param>
        /// <param name="waitBetweenRetriesMs"></param>
        /// <returns></returns>
        public static string CopyWithRetry(string strFileName, string strNewFileName, int numberOfRetries, int waitBetweenRetriesMs = 100)
        {
            try
            {
                // Runs numberOfRetries + 1 attempts. It sleeps even after the final failure,
                // before rethrowing.
                for (int i = 0; i <= numberOfRetries; i++)
                {
                    try
                    {
                        //File.Copy overwrite is set to yes and creates the file if it does not exist.
                        File.Copy(strFileName, strNewFileName, true);
                        break;
                    }
                    catch
                    {
                        System.Threading.Thread.Sleep(waitBetweenRetriesMs);
                        if (i >= numberOfRetries)
                        {
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
                throw;
            }
            return strNewFileName;
        }

        public static string CopyFileAndRenameWithRetry(string strFileName, string strNewFileName, int numberOfRetries, int waitBetweenRetriesMs = 1000)
        {
            try
            {
                // Runs numberOfRetries + 1 attempts, with no sleep between them apart from the
                // wait inside PauseUntilFileComplete.
                for (int i = 0; i <= numberOfRetries; i++)
                {
                    try
                    {
                        //File.Copy overwrite is set to yes and creates the file if it does not exist.
                        File.Copy(strFileName, strNewFileName, true);
                        if (waitBetweenRetriesMs > 0)
                        {
                            axFile.PauseUntilFileComplete(strNewFileName, waitBetweenRetriesMs);
                        }
                        break;
                    }
                    catch
                    {
                        if (i >= numberOfRetries)
                        {
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
                throw;
            }
            return strNewFileName;
        }

        /// <summary>
        /// Moves a file into the target directory using copy and delete.
        /// </summary>
        /// <param name="strFileName">
        /// File to move (and overwrite to) the new location
        /// </param>
        /// <param name="strTargetDir">
        /// The directory to which the file will be moved.  
        /// strFileName will be combined with this directory to complete the new path.
        /// </param>
        /// <returns>
        /// strPathedNewFileName
        /// </returns>
        public static string MoveFile(string strFileName, string strTargetDir, int nSleepMs = 1000, int tries = 72000, int nConfirmSleepMs = 0, int nConfirmTries = 0)
        {
            string strPathedNewFileName = "";
            string step = "Before Copy";
            try
            {
                strPathedNewFileName = System.IO.Path.Combine(strTargetDir, System.IO.Path.GetFileName(strFileName));
                // Moving a file onto itself would copy over it and then delete it, so a same-path
                // request (ignoring case) returns at once.
                if (strFileName.ToLower() == strPathedNewFileName.ToLower())
                    return strPathedNewFileName;

                if (!File.Exists(strFileName))
                {
                    throw new Exception(string.Format("Unable to move {0} to {1}. {0} does not exist.", strFileName, strPathedNewFileName));
                }
                //Wait until the file is complete then proceed...
                axFile.PauseUntilFileComplete(strFileName, nSleepMs, tries, true, nConfirmSleepMs, nConfirmTries);
                step = "Copy";
                File.Copy(strFileName, strPathedNewFileName, true);
                //Wait until the file is complete then proceed...
                step = "After Copy and Before Delete";
                // The source is deleted only after the copy can be opened exclusively; any earlier
                // failure leaves the source in place.
                axFile.PauseUntilFileComplete(strPathedNewFileName, nSleepMs, tries, true, nConfirmSleepMs, nConfirmTries);
                step = "Delete";
                File.Delete(strFileName);
            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
                // The step name tells whether the source may already be copied (Delete step) or
                // still untouched (Before Copy).
                throw new Exception(string.Format("Error moving file in the {0} step", step), ex);
            }
            return strPathedNewFileName;
        }

        public static bool IsAccessible(string strFileName, out string msg)
        {
            msg = "";
            bool bAccessible = true;
            try
            {
                // One exclusive-open attempt with no sleep, plus 5 confirm passes 10 ms apart, so
                // this takes about 50 ms on success. Any failure is returned in msg rather than
                // thrown.
                axFile.PauseUntilFileComplete(strFileName, 0, 1);
            }
            catch (Exception ex)
            {
                bAccessible = false;
                msg = ex.Message;
            }
            return bAccessible;
        }

        /// <summary>
        /// Moves a file to a new name using copy and delete. Returns the new name.
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strNewFileName"></param>
        /// <param name="sleepMs"></param>
        /// <param name="readyTries"></param>
        /// <returns></returns>
        public static string MoveFileAndRename(string strFileName, string strNewFileName, int sleepMs = 200, int readyTries = 10)
        {
            try
            {
                if (!File.Exists(strFileName))
                {
                    throw new Exception(string.Format("Unable to move {0} to {1}. {0} does not exist.", strFileName, strNewFileName));
                }
                axFile.PauseUntilFileComplete(strFileName, sleepMs, readyTries);
                File.Copy(strFileName, strNewFileName, true);
                axFile.PauseUntilFileComplete(strNewFileName, sleepMs, readyTries);
                // Throwing here leaves both the source and the new copy on disk.
                axFile.DeleteFile(strFileName, true);
            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
                throw;
            }
            return strNewFileName;
        }

        public static bool DeleteFile(string strFileName, bool throwException = true)
        {
            bool bSuccess = false;
            if (string.IsNullOrEmpty(strFileName))
            {
                if (throwException)
                {
                    throw new Exception("Filename is not set for Delete file");
                }
                else
                {
                    return false;
                }
            }
            // Three attempts with 100 ms between them; only the last failure is logged.
            // File.Delete does not throw for a file that does not exist, so a missing file counts
            // as success.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    File.Delete(strFileName);
                    bSuccess = true;
                }
                catch (Exception ex)
                {
                    if (i >= 2)
                    {
                        axLogging.LogErrorMessage(ex);
                        if (throwException)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    continue;
                }
                break;
            }
            return bSuccess;
        }

        /// <summary>
        /// Gets a stream reader sometimes giving 10x, 100 ms to make it accessible.
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public static StreamReader GetStreamReader(string strFileName)
        {
            StreamReader sr = null;
            // Up to 10 attempts 100 ms apart, about 0.9 s in total. The caller owns and must
            // dispose the returned reader.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    sr = new StreamReader(strFileName);
                }
                catch (Exception ex)
                {
                    if (i >= 9)
                    {
                        axLogging.LogErrorMessage(ex);
                        throw;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    continue;
                }
                break;
            }
            return sr;
        }

        /// <summary>
        /// method to return only when the file is not locked.
        /// </summary>
        /// <param name="strFileName">
        /// The strFileName represents a closed file. The method ensures this, and will hang until it is in such a state.
        /// </param>
        public static bool PauseUntilFileComplete(string strFileName, int nSleepMs = 1000, int tries = 180, bool bThrow = true, int nConfirmSleepMs = 10, int nConfirmTries = 5)
        {
            string output;
            return PauseUntilFileComplete(strFileName, nSleepMs, tries, bThrow, nConfirmSleepMs, nConfirmTries, out output);
        }

        public static bool PauseUntilFileComplete(string strFileName, int nSleepMs, int tries, bool bThrow, int nConfirmSleepMs, int nConfirmTries, out string techyInfo)
        {
            bool bResult = true;
            string strMessage = "";
            techyInfo = "";

            // Attempt to open file for access
            double minAccessMs = 9.9999999999e+10;
            double maxAccessMs = 0d;
            long attempts = 0;

            Benchmark timer = new Benchmark();
            try
            {
                // We want to confirm the file is done multiple times, since a file that exists and is readable may still not be complete.
                for (int iConfirmTry = 0; iConfirmTry <= nConfirmTries; iConfirmTry++)
                {

                    FileStream fileStream = null;
                    // With tries of 0 no open is attempted, the stream stays null, and the result
                    // is false.
                    for (int iTry = 0; iTry < tries; iTry++)
                    {
                        Benchmark bm = new Benchmark();
                        bm.Start();
                        attempts++;
                        try
                        {
                            //https://stackoverflow.com/questions/918271/c-sharp-quickly-check-if-file-is-opened
                            //http://stackoverflow.com/questions/1304/how-to-check-for-file-lock-in-c
                            fileStream = File.Open(strFileName, FileMode.Open, FileAccess.Read, FileShare.None);
                            bm.Stop();
                            break;
                        }
                        catch (IOException ex)
                        {
                            // Only IOException is retried. Denied access or a missing file throws
                            // other exceptions, which end all passes at once through the outer
                            // catch.
                            strMessage = ex.Message;

                            // Long delay here is fine. Shouldn't happen often.
                            Thread.Sleep(nSleepMs);
                        }
                        finally
                        {
                            // Failed attempts count too, so the maximum includes time spent in the
                            // retry sleep.
                            minAccessMs = bm.DurationMilliseconds < minAccessMs ? bm.DurationMilliseconds : minAccessMs;
                            maxAccessMs = bm.DurationMilliseconds > maxAccessMs ? bm.DurationMilliseconds : maxAccessMs;

                        }
                    }
                    // The stream is reset per pass, so null means every try in this pass failed.
                    if (fileStream == null)
                    {
                        bResult = false;
                    }
                    else
                    {
                        bResult = true;
                        // The stream is closed at once: this method only tests the lock and does
                        // not keep it.
                        fileStream.Close();
                    }

                    // No sleep after the last pass.
                    if (iConfirmTry < nConfirmTries)
                    {
                        Thread.Sleep(nConfirmSleepMs);
                    }
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                strMessage = ex.Message;
            }
            finally
            {
                try
                {
                    // Diagnostics are built even when the wait fails, so the caller can see how
                    // many open attempts were made.
                    techyInfo = string.Format("PauseUntilFileComplete ReadAccessTotal:{0} MinOpenMs:{1:0} MaxOpenMs:{2:0} OpenTries:{3} " +
                            "(Inputs: nSleepMs:{4} tries:{5} bThrow:{6} nConfirmSleepMs:{7} nConfirmTries:{8}",
                            timer.DurationNoSpace, minAccessMs, maxAccessMs, attempts,
                            nSleepMs, tries, bThrow, nConfirmSleepMs, nConfirmTries);
                }
                catch (Exception ex1)
                {
                    techyInfo = "Error formatting techy info: " + ex1.Message;
                }
            }
            // With bThrow false a failure is only a false return.
            if (bThrow && !bResult)
            {
                throw new Exception("Error waiting for file " + strMessage);
            }
            return bResult;
        }

        public static void WriteAllTextWithRetry(string filename, string data)
        {
            // Five attempts 100 ms apart. Each write replaces the whole file, so a partial earlier
            // attempt is overwritten.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    File.WriteAllText(filename, data);
                }
                catch
                {
                    if (i >= 4)
                    {
                        throw;
                    }
                    System.Threading.Thread.Sleep(100);
                    continue;
                }
                break;
            }
        }

        public static string ReadAllTextWithRetry(string filename)
        {
            string data = "";
            // Five attempts 100 ms apart; a missing file also throws after the last one.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    data = File.ReadAllText(filename);
                }
                catch
                {
                    if (i >= 4)
                    {
                        throw;
                    }
                    System.Threading.Thread.Sleep(100);
                    continue;
                }
                break;
            }
            return data;
        }

        public static int MoveFiles(string fromFolder, string toFolder, int sleepMs = 1000, int numberTries = 72000, int confirmSleepMs = 0, int confirmTries = 0)
        {
            int nCount = 0;
            try
            {
                string strpathFile;
                // Only the top folder is moved, not subfolders. Files are deleted while
                // enumerating; if one fails midway, the count so far is lost and the earlier moves
                // stand.
                foreach (var strFileName in System.IO.Directory.EnumerateFiles(fromFolder))
                {
                    if (strFileName == null || !File.Exists(strFileName))
                    {
                        // The message names fromFolder where the target folder would be expected.
                        throw new Exception(string.Format("Unable to move {0} to {1}. {0} does not exist.", strFileName, fromFolder));
                    }
                    strpathFile = Path.Combine(toFolder, Path.GetFileName(strFileName));
                    axFile.PauseUntilFileComplete(strFileName, sleepMs, numberTries, true, confirmSleepMs, confirmTries);
                    File.Copy(strFileName, strpathFile, true);
                    axFile.PauseUntilFileComplete(strpathFile, sleepMs, numberTries, true, confirmSleepMs, confirmTries);
                    // The count is raised before the delete, so a failed delete still counted the
                    // file even though the exception discards the count.
                    nCount += 1;
                    File.Delete(strFileName);
                }
            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
                throw;
            }
            return nCount;
        }

        //Method assumes the full path is passed in with or without the trailing \
        public static bool IsFile(string fileOrFolder)
        {
            bool bIsFile = false;

            // GetAttributes throws if the path does not exist, so a missing path is never reported
            // as a folder.
            if ((File.GetAttributes(fileOrFolder) & FileAttributes.Directory) == FileAttributes.Directory)
            {
                bIsFile = false;
            }
            else
            {
                bIsFile = true;
            }
            return bIsFile;
        }

        /// <summary>
        /// Returns a list of the full path to files in a directory that have one of the desired extensions.
        /// </summary>
        /// <param name="sourceDirectory"></param>
        /// <param name="extensions"></param>
        /// <returns></returns>
        public static System.Collections.Generic.List<string> FindFilesWithExtensions(string sourceDirectory, List<string> extensions)
        {
            // The caller's list is changed in place (dots removed). Matching is against lower-case
            // extensions, so entries given in upper case never match.
            for (var i = 0; i < extensions.Count; i++)
            {
                extensions[i] = extensions[i].Replace(".", "");
            }

            return Directory.EnumerateFiles(sourceDirectory, "*.*").Where(file => file != null && extensions.Contains(Path.GetExtension(file).TrimStart('.').ToLower())).ToList();
        }

        public static string NormalizePath(string path)
        {
            // new Uri needs an absolute path; a relative path throws UriFormatException.
            // Upper-casing makes paths compare without regard to case.
            return Path.GetFullPath(new Uri(path).LocalPath)
                       .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                       .ToUpperInvariant();
        }

        public static bool SafeFolderCreate(string folder)
        {
            bool created = true;

            try
            {
                // CreateDirectory does nothing if the folder already exists, so this returns true
                // then.
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                created = false;
                axLogging.LogErrorMessage(ex);
            }

            return created;
        }

        /// <summary>
        /// Add a suffix to a filename, before the extension. This will keep the same folder as the original file.
        /// </summary>
        /// <param name="filenameWithPath"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public static string AddSuffixBeforeExtension(string filenameWithPath, string suffix)
        {
            string dir = System.IO.Path.GetDirectoryName(filenameWithPath);

            // A bare filename has no folder, so it is rejected rather than placed in the current
            // directory.
            if (string.IsNullOrWhiteSpace(dir))
            {
                // Handle or return early
                var msg = string.Format("Cannot add suffix {0} to filename {1} because folder path is null.", suffix, filenameWithPath);
                axLogging.LogErrorMessage(msg);
                throw new ArgumentException(msg, "filenameWithPath");
            }

            string name = System.IO.Path.GetFileNameWithoutExtension(filenameWithPath);
            string extension = System.IO.Path.GetExtension(filenameWithPath);

            return System.IO.Path.Combine(dir, name + suffix + extension);
        }

        public static string NewFilenameIfExists(string filename)
        {
            string newFileName = filename;

            if (File.Exists(filename))
            {
                //Change the extension to a timestamp
                string ext = Path.GetExtension(filename);
                // Minutes, seconds and milliseconds: report.pdf at 12:34.567 becomes
                // report_1234567.pdf. Same-millisecond calls give the same name, and the new name
                // itself is not checked.
                string newExt = DateTime.Now.ToString("_mmssfff") + ext;
                newFileName = filename.Substring(0, filename.Length - ext.Length) + newExt;
            }

            return newFileName;
        }

        public static bool FilenameContainsDate(string filename, DateTime date)
        {
            string[] formats = new[]
            {
                "yyyy_MM_dd",   // 2025_10_26
                "yyyy-MM-dd",   // 2025-10-26
                "yyyyMMdd",     // 20251026
                "MMddyyyy",     // 10262025
                "MM_dd_yyyy",   // 10_26_2025
                "MM-dd-yyyy"    // 10-26-2025
            };

            // Only the first date-like run is tested; a later date elsewhere in the name is
            // ignored.
            var regex = new System.Text.RegularExpressions.Regex(
                @"\d{4}[_-]?\d{2}[_-]?\d{2}|\d{2}[_-]\d{2}[_-]\d{4}",
                System.Text.RegularExpressions.RegexOptions.Compiled);

            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            var match = regex.Match(filename);

            if (!match.Success)
            {
                return false;
            }

            string candidate = match.Value;

            DateTime parsed;
            // The first format that parses decides; "10262025" matches MMddyyyy only after
            // yyyyMMdd fails on month 20.
            foreach (var format in formats)
            {
                if (DateTime.TryParseExact(candidate, format, System.Globalization.CultureInfo.InvariantCulture,
                                            System.Globalization.DateTimeStyles.None, out parsed))
                {
                    return parsed.Date == date.Date;
                }
            }

            // Fallback: try unnormalized culture parse
            if (DateTime.TryParse(candidate.Replace('_', '-'), System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out parsed))

            {
                return parsed.Date == date.Date;
            }

            return false;
        }

    }

}
