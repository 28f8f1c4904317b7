// A small replacement of the maker's CommonUtils library.
using System.IO;

namespace CommonUtils.OsFiles
{
    public class FileSystem : IFileSystem
    {
        private DirectoryInfoWrapper m_directoryInfoWrapper;

        public FileSystem(DirectoryInfoWrapper directoryInfoWrapper)
        {
            m_directoryInfoWrapper = directoryInfoWrapper;
        }

        public void DirectoryCopy(string sourceDir, string destDir, bool copySubDirs)
        {
            var files = m_directoryInfoWrapper.GetFiles(sourceDir);
            m_directoryInfoWrapper.Create(destDir);
            foreach (var file in files)
            {
                file.CopyTo(Path.Combine(destDir, file.Name), true);
            }

            if (copySubDirs)
            {
                foreach (var subDir in m_directoryInfoWrapper.GetDirectories(sourceDir))
                {
                    DirectoryCopy(subDir.FullName, Path.Combine(destDir, subDir.Name), true);
                }
            }
        }
    }
}
