using MelsaRia.Tools.Extensions;
using System;
using System.IO;
using System.Linq;

namespace MelsaRia.Tools
{
    public class Folder
    {
        /// <summary>
        /// Create a folder. The path is composed of the "parentFolder" and today's date in "timeZoneInfo"
        /// "yyyy-MM-dd"
        /// </summary>
        /// <param name="parentFolder"></param>
        /// <param name="timeZoneInfo"></param>
        /// <returns>Returns the whole directory path, not just the newly-created subdirectory</returns>
        public static string CreateFolderForToday(string parentFolder,TimeZoneInfo timeZoneInfo)
        {
            //get today's date
            var todayDateTextTimezone = DateTimeEx.NowInTimeZone(timeZoneInfo).ToString("yyyy-MM-dd");

            //get a persistence folder to save files to
            var targetFullPath = Path.Combine(parentFolder, todayDateTextTimezone);
            // CreateDirectory also makes any missing parent folders under parentFolder.
            if (!Directory.Exists(targetFullPath))
            {
                Directory.CreateDirectory(targetFullPath);
            }

            return targetFullPath;
        }

        public static string GetUniqueFoldername(string path, string newFolder, TimeZoneInfo displayTimeZone, int numberOfTries = 10)
        {
            // Each retry appends the current time as _HHmmss; after numberOfTries tries the last
            // name is returned.
            for (int i = 0; Directory.Exists(Path.Combine(path, newFolder)) && i < numberOfTries; i++)
            {                
                // GetFileNameWithoutExtension drops any text after the last dot before the time is
                // added.
                newFolder = string.Format("{0}_{1}", Path.GetFileNameWithoutExtension(newFolder), DateTimeEx.NowInTimeZone(displayTimeZone).ToString("HHmmss"));
            }

            return newFolder;        
        }

        /// <summary>
        /// Gets the top-level folder on the PC drive
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetTopLevelFolder(string path)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(path))
                return path;

            // Normalize the path by using platform-specific directory separator
            path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            // For local paths, get the root (e.g. "C:\")
            string pathRoot = Path.GetPathRoot(path);

            // A relative path has no root
            if (string.IsNullOrEmpty(pathRoot))
            {
                // Split on the separators
                string[] parts = path.Split(Path.DirectorySeparatorChar);
                // Return the first non-empty token.
                return parts.FirstOrDefault(s => !string.IsNullOrEmpty(s));
            }

            // Get the full directory of the path
            string directory = Path.GetDirectoryName(path);
            // A path directly under the root, such as "C:\file.txt", returns the root itself.
            if (directory == null || directory == pathRoot)
                return pathRoot; // The path is the root folder already.

            // Walk up the directory tree until we get to a directory whose parent is the root.
            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            // For "C:\a\b\c.txt" the walk starts at "C:\a\b" and stops at "C:\a".
            while (dirInfo != null && dirInfo.Parent != null &&
                   dirInfo.Parent.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) !=
                     pathRoot.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
            {
                dirInfo = dirInfo.Parent;
            }
            return dirInfo?.FullName ?? pathRoot;
        }
    } //end of class
}
