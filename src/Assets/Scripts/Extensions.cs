using System.IO;
 
public static class Extensions {
    /// <summary>
    /// Recursively copies files and subfolders. Existing target files are overwritten, and extra
    /// files already in the target remain.
    /// </summary>
    public static void CopyTo(this DirectoryInfo source, DirectoryInfo target)
    {
        // create target directory if it doesn't exist
        if (!Directory.Exists(target.FullName))
        {
            Directory.CreateDirectory(target.FullName);
        }
 
        // Copy each file into its new directory
        foreach (FileInfo fi in source.GetFiles())
        {
            fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
        }
 
        // Copy each subdirectory using recursion
        foreach (DirectoryInfo diSourceSubDir in source.GetDirectories()) {
            DirectoryInfo nextTargetSubDir =
                target.CreateSubdirectory(diSourceSubDir.Name);
            diSourceSubDir.CopyTo(nextTargetSubDir);
        }
    }
 
}
