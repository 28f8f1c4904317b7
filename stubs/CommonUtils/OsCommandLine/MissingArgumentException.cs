// A small replacement of the maker's CommonUtils library.
using System;

namespace CommonUtils.OsCommandLine
{
    public class MissingArgumentException : Exception
    {
        public MissingArgumentException(string message) : base(message)
        {
        }
    }
}
