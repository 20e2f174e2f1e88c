using System;
using System.IO;

namespace BusLink2.Logic
{
  public static class FileHelper
  {

    /// <summary>
    /// Decides write access by actually creating and deleting a file, rather than by reading ACLs.
    /// </summary>
    public static Boolean HasWriteAccess(string path)
    {
      bool hasWriteAccess = false;

      // Any existing file.tmp in the folder gets overwritten and then deleted.
      string tempFileName = Path.Combine(path, "file.tmp");

      try
      {
        // Attempt to write a temporary file into the folder. 
        // This will raise an exception if the path is read only or access is denied. 
        File.WriteAllText(tempFileName, "");
        if (File.Exists(tempFileName))
        {
          File.Delete(tempFileName);
          return true;
        }
      }
      catch (UnauthorizedAccessException)
      {
      }
      catch (IOException)
      {
      }

      return hasWriteAccess;
    }
  }
}
