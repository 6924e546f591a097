/*
 * Resolves a score's local file name to a path under the presentation folder through
 * FileManager.GetPresentationPath.
 */
namespace DalviTra
{
    using System;
    using System.IO;

    public static class MusicScoreShapeHelper
    {
        // 文件名不为空，且文件在演示文稿目录中
        public static bool HasFilePath(string local)
        {
            return !string.IsNullOrEmpty(local) && File.Exists(FileManager.GetPresentationPath(local));
        }

        /// <summary>
        /// Gives null for a null or empty name. Unlike HasFilePath, it does not check that the file
        /// exists.
        /// </summary>
        public static Uri GetUri(string local)
        {
            return string.IsNullOrEmpty(local) ? null : new Uri(FileManager.GetPresentationPath(local));
        }
    }
}
