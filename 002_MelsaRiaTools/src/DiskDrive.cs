/*
 * Checks free space on the drive that holds a folder and reports the outcome as a DiskSpaceResult.
 * A result carries a pass flag, a notify flag, the free byte count and a message built up sentence
 * by sentence. MergeResult folds outcomes together so that a failure is never cleared. The
 * two-folder overload evaluates each distinct drive root and merges the second result into the
 * first.
 */
using System;
using System.IO;

namespace MelsaRia.Tools
{
  public static class DiskDrive
  {
    /// <summary>
    /// 10 × 2^30 bytes.
    /// </summary>
    public const long MinDiskSpaceBytesDefault = 10 * 1073741824L; // 10 Gb

    public static bool IsUncPath(string path)
    {
      return Uri.TryCreate(path, UriKind.Absolute, out Uri uri) && uri.IsUnc;
    }

    /// <summary>
    /// Divides by 2^30; for example, 5368709120 bytes gives 5.
    /// </summary>
    public static decimal BytesInGigabytes(long bytes)
    {
      return ((decimal)bytes / 1073741824);
    }

    /// <summary>
    /// Compares names ignoring case against drives that are ready. DriveInfo names include the root
    /// separator, so the argument must be a root such as "C:\". Returns -1 when no ready drive
    /// matches.
    /// </summary>
    public static long GetTotalFreeSpace(string driveName)
    {
      foreach (DriveInfo drive in DriveInfo.GetDrives())
      {
        if (drive.IsReady && drive.Name.ToUpper() == driveName.ToUpper())
        {
          return (drive.TotalFreeSpace);
        }
      }

      return (-1);
    }

    public class DiskSpaceResult
    {
      public string Message { get; set; }
      public bool Passed { get; set; } = true;
      public bool Notify { get; set; } = false;
      public long FreeDiskSpaceBytes { get; set; }
      public decimal FreeDiskSpaceGB => BytesInGigabytes(FreeDiskSpaceBytes);

      /// <summary>
      /// Passed can only move from true to false. Messages are joined into sentences: "A" plus "B"
      /// gives "A. B", and "A." plus "B" also gives "A. B".
      /// </summary>
      internal void MergeResult(bool passed, string message)
      {
        if (passed == false)
          Passed = passed;

        if (string.IsNullOrEmpty(Message))
          Message = message;
        else if (Message.TrimEnd().EndsWith("."))
          Message += " " + message;
        else
          Message += ". " + message;
      }
      /// <summary>
      /// Merge result into existing result. All fail results are preserved
      /// </summary>
      /// <param name="withResult"></param>
      internal void MergeResult(DiskSpaceResult withResult)
      {
        MergeResult(withResult.Passed, withResult.Message);

        // Notify stays on once either result sets it.
        if (Notify == false)
          Notify = withResult.Notify;

        // Keeps the smaller free byte count of the two results.
        if (FreeDiskSpaceBytes > withResult.FreeDiskSpaceBytes)
          FreeDiskSpaceBytes = withResult.FreeDiskSpaceBytes;
      }
    }

    /// <summary>
    /// An empty folder, a UNC path or an unknown drive each return early with Passed still true and
    /// only a message. Example with a 10 GB threshold: 7 GB free fails without Notify, and 4 GB
    /// free fails with Notify, because Notify starts at half the threshold. Exceptions are caught
    /// and turned into a failed result.
    /// </summary>
    public static DiskSpaceResult EvaluateFreeSpace(string folder, long lowDiskSpaceBytesThrehold = MinDiskSpaceBytesDefault)
    {
      DiskSpaceResult result = new DiskSpaceResult();

      try
      {
        if (string.IsNullOrEmpty(folder))
        {
          result.MergeResult(true, "Folder name not set for evaluating free space");
          return result;
        }

        if (IsUncPath(folder))
        {
          result.MergeResult(true, $"Free space not determined for UNC folder {folder}");
          return result;
        }

        // Not a file/folder but a DRIVE like: C:\
        string folderDrive = Path.GetPathRoot(folder);

        result.FreeDiskSpaceBytes = GetTotalFreeSpace(folderDrive);
        if (result.FreeDiskSpaceBytes == -1)
        {
          result.MergeResult(true, $"Folder does not contain a valid drive {folder}");
          return result;
        }
        // One decimal place, for example "12.3 GB".
        string freeDiskText = $"{result.FreeDiskSpaceGB:0.0} GB";

        if (result.FreeDiskSpaceBytes <= lowDiskSpaceBytesThrehold)
        {
          result.MergeResult(passed: false, message: $"{folderDrive} is low on disk space with only {freeDiskText} free");
          result.Notify = (result.FreeDiskSpaceBytes <= (lowDiskSpaceBytesThrehold / 2));
          return result;
        }
        result.MergeResult(passed: true, message: $"{folderDrive} disk space is good with {freeDiskText} free");
      }
      catch (Exception ex)
      {
        string message = $"Error evaluating free drive space for {folder}. {ex.Message}";
        result.MergeResult(false, message);
      }

      return result;
    }

    /// <summary>
    /// Roots are compared after uppercasing, so two folders on the same drive are evaluated once.
    /// The single-folder overload receives the root rather than the folder.
    /// </summary>
    public static DiskSpaceResult EvaluateFreeSpace(string folder1, string folder2, long lowDiskSpaceBytesThrehold = MinDiskSpaceBytesDefault)
    {
      DiskSpaceResult result2;
      DiskSpaceResult result = new DiskSpaceResult();

      try
      {
        string folder1Letter = Path.GetPathRoot(folder1).ToUpper();
        string folder2Letter = Path.GetPathRoot(folder2).ToUpper();

        result = EvaluateFreeSpace(folder1Letter, lowDiskSpaceBytesThrehold);
        if (folder1Letter != folder2Letter)
        {
          result2 = EvaluateFreeSpace(folder2Letter, lowDiskSpaceBytesThrehold);
          result.MergeResult(result2);
        }
      }
      catch (Exception ex)
      {
        string message = $"Error evaluating free drive space for {folder1} and {folder2}. {ex.Message}";
        result.MergeResult(false, message);
      }

      return result;
    }


  }
}
