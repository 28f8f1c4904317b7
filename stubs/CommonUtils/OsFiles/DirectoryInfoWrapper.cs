// A small replacement of the maker's CommonUtils library.
using System.IO;

namespace CommonUtils.OsFiles
{
    public class DirectoryInfoWrapper
    {
        public FileInfo[] GetFiles(string path)
        {
            return new DirectoryInfo(path).GetFiles();
        }

        public DirectoryInfo[] GetDirectories(string path)
        {
            return new DirectoryInfo(path).GetDirectories();
        }

        public void Create(string path)
        {
            new DirectoryInfo(path).Create();
        }
    }
}
