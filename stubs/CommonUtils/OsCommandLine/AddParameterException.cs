// A small replacement of the maker's CommonUtils library.
using System;

namespace CommonUtils.OsCommandLine
{
    public class AddParameterException : Exception
    {
        public AddParameterException(string message) : base(message)
        {
        }
    }
}
