/*
 * Strips a leading directory prefix from a path, using App.TeslaDir by default; a null path comes
 * back as null, and a path that does not start with the prefix comes back unchanged.
 */
using System;

namespace GartaRa.Tools.SLED.Common {
public class FileHelper {

#region Constructors
    private FileHelper() {
    }
#endregion

    public static string CreateRelativePath(string sPath) {
        return FileHelper.CreateSimpleRelativePath(sPath, App.TeslaDir);
    }

    public static string CreateSimpleRelativePath(string sPath, string sDirectory) {
        string sLocal = sPath;

        if (sLocal != null) {
            if (sLocal.StartsWith(sDirectory)) {
                sLocal = sLocal.Substring(sDirectory.Length);
            }
        }

        return sLocal;
    }
}
}
