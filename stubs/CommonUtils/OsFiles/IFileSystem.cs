// A small replacement of the maker's CommonUtils library.
namespace CommonUtils.OsFiles
{
    public interface IFileSystem
    {
        void DirectoryCopy(string sourceDir, string destDir, bool copySubDirs);
    }
}
