/*
 * Runs an external console program on a caller-supplied Process and reports the outcome as a
 * Result holding a status code, the exit code and a message. The runners differ in how they handle
 * the child's streams: ExecuteConsoleApp echoes each redirected line to this console,
 * ExecuteConsoleAppCoPilot1 collects the text into the message, and ExecuteConsoleAppOld sets up
 * no redirection. Each overwrites the StartInfo fields it uses and, once started, waits without a
 * timeout for the child to exit. CurrentModules lists a process's loaded modules through native
 * calls, and ProcessExists checks by name.
 */
using System.Diagnostics;
using System.Text;

namespace MelsaRia.Tools.Extensions;

public static class ProcessEx
{
    /// <summary>
    /// Success and Failure come from the exit code being zero or not; NotStarted is what a Result
    /// holds until a runner sets another code.
    /// </summary>
    public enum EResultCode
    {
        Success = 0,
        Failure = 1,
        NotStarted = 2,
        ErrorStarting = 3,
        Internal = 11,
        ErrorInCommandLine = 101
    }

    /// <summary>
    /// Path.Combine joins the parts, e.g. "C:\tools" and "app.exe" give "C:\tools\app.exe".
    /// </summary>
    public static Result ExecuteConsoleApp(this Process process, string folder, string exeName, string args)
    {
        return ExecuteConsoleApp(process, Path.Combine(folder,exeName), args);
    }

    public static Result ExecuteConsoleApp(this Process process, string exeFullName, string args)
    {
        var result = new Result();
        try
        {
            process.StartInfo.FileName = exeFullName;
            process.StartInfo.Arguments = args;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            // Redirecting the streams requires UseShellExecute to be false; with it true, Start
            // throws and the catch below reports Internal.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;

            // Capture output and error streams
            process.OutputDataReceived += (sender, e) =>
            {
                // Null and empty lines are skipped, so blank lines in the child's output are not
                // echoed.
                if (!string.IsNullOrEmpty(e.Data)) Console.WriteLine(e.Data);
            };
            process.ErrorDataReceived += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(e.Data)) Console.Error.WriteLine(e.Data);
            };

            if (process.Start())
            {
                // The asynchronous reads start after Start and before WaitForExit so the handlers
                // drain both pipes while the child runs.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                process.WaitForExit();

                result.ExeExitCode = process.ExitCode;
                if (process.ExitCode == 0)
                {
                    result.ResultCode = EResultCode.Success;
                    result.Message = "Process completed successfully.";
                }
                else
                {
                    result.ResultCode = EResultCode.Failure;
                    result.Message = $"Process exited with code {process.ExitCode}";
                }
            }
            else
            {
                // ExeExitCode stays -1 here, and the message carries the full command line.
                result.Message = "Error starting " + exeFullName + " " + args;
                result.ResultCode = EResultCode.ErrorStarting;
            }
        }
        catch (Exception ex)
        {
            // Any exception, such as a missing executable, is reported as Internal instead of
            // being thrown to the caller.
            result.Message = "Error: " + ex.Message;
            result.ResultCode = EResultCode.Internal;
        }

        return result;
    }

    /// <summary>
    /// Same setup as ExecuteConsoleApp, but the child's text is returned in Message instead of
    /// being echoed.
    /// </summary>
    public static Result ExecuteConsoleAppCoPilot1(this Process process, string exeFullName, string args)
    {
        var result = new Result();
        try
        {
            process.StartInfo.FileName = exeFullName;
            process.StartInfo.Arguments = args;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;


            if (process.Start())
            {
                // Standard error is read alongside, so a child that fills its pipe first does not
                // block while standard output is read to its end.
                var errorRead = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                string error = errorRead.Result;
                process.WaitForExit();

                result.ExeExitCode = process.ExitCode;
                if (process.ExitCode == 0)
                {
                    result.ResultCode = EResultCode.Success;
                    result.Message = output;
                }
                else
                {
                    result.ResultCode = EResultCode.Failure;
                    // On failure standard error is preferred; if the child wrote nothing there,
                    // its standard output is returned instead.
                    result.Message = string.IsNullOrEmpty(error) ? output : error;
                }
            }
            else
            {
                result.Message = "Error starting " + process.StartInfo.FileName;
                result.ResultCode = EResultCode.ErrorStarting;
            }
        }
        catch (Exception ex)
        {
            result.Message = "Error: " + ex.Message;
            result.ResultCode = EResultCode.Internal;
        }

        return result;
    }

    /// <summary>
    /// Sets only the file name, arguments and window style; on success Message stays empty.
    /// </summary>
    public static Result ExecuteConsoleAppOld(this Process process, string exeFullName, string args)
    {
        var result = new Result();
        try
        {
            process.StartInfo.FileName = exeFullName;
            process.StartInfo.Arguments = args;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;

            if (process.Start())
            {
                process.WaitForExit();
                if (process.HasExited)
                {
                    // Success here means only that the child ran to the end; a nonzero exit code
                    // still yields Success, with the code in ExeExitCode.
                    result.ResultCode = EResultCode.Success;
                    result.ExeExitCode = process.ExitCode;
                }
            }
            else
            {
                result.Message = "Error starting " + process.StartInfo.FileName;
                result.ResultCode = EResultCode.ErrorStarting;
            }
        }
        catch (Exception ex)
        {
            result.Message = "Error: " + ex.Message;
            result.ResultCode = EResultCode.Internal;
        }

        return result;
    }


    public class Result
    {
        /// <summary>
        /// Defaults describe a run that never began: NotStarted, exit code -1 and an empty message.
        /// </summary>
        public Result()
        {
            ResultCode = EResultCode.NotStarted;
            ExeExitCode = -1;
            Message = "";
        }

        public EResultCode ResultCode { get; set; }
        public string Message { get; set; }
        public int ExeExitCode { get; set; }

        public override string ToString()
        {
            // Example: a child exiting with 2 under ExecuteConsoleApp gives "ResultCode:Failure
            // ExeExitCode:2(Process exited with code 2)".
            return string.Format("ResultCode:{0} ExeExitCode:{1}({2})", ResultCode, ExeExitCode, Message);
        }
    }

    /// <summary>
    /// Nothing here catches exceptions, so a failure reading process.Handle reaches the caller.
    /// </summary>
    public static List<Module> CurrentModules(Process process)
    {
        List<Module> modules = new List<Module>();
        // Deal with 32/64-bit issues:
        // "The best way to retrieve the full modules list is to pass LIST_MODULES_ALL"
        IntPtr[] moduleHandles = new IntPtr[0];
        int bytesNeeded = 0;
        // The first call passes an empty array and size 0 only to learn how many bytes the handle
        // list needs; if it fails, the list is returned empty.
        if (!Native.EnumProcessModulesEx(process.Handle, moduleHandles, 0, out bytesNeeded, Native.LIST_MODULES_ALL))
        {
            return modules;
        }

        // Pointer size is 4 or 8 bytes depending on platform.
        int total = bytesNeeded / IntPtr.Size;
        // For example, 800 bytes on a 64-bit platform gives 100 handles.
        moduleHandles = new IntPtr[total];

        // Only the first total handles are read, even if the second call reports a different size.
        if (Native.EnumProcessModulesEx(process.Handle, moduleHandles, bytesNeeded, out bytesNeeded, Native.LIST_MODULES_ALL))
        {
            for (int i = 0; i < total; i++)
            {
                // Each path is read into a buffer of 1024 characters, so a longer one can come
                // back cut short.
                StringBuilder modName = new StringBuilder(1024);
                Native.GetModuleFileNameEx(process.Handle, moduleHandles[i], modName, (uint)modName.Capacity);
                string name = modName.ToString();
                var info = new Native.ModuleInformation();
                // The struct size tells the native call how much it may write into info.
                Native.GetModuleInformation(process.Handle, moduleHandles[i], out info, (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Native.ModuleInformation)));
                var module = new Module(name, info.lpBaseOfDll, info.SizeOfImage);
                modules.Add(module);
            }
        }

        return modules;
    }

    public static bool ProcessExists(string name)
    {
        // Looks only at processes on the local machine; true means at least one process has that
        // name.
        return Process.GetProcessesByName(name).Length > 0;
    }
}
