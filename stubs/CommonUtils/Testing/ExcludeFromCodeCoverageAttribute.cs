// A small replacement of the maker's CommonUtils library.
using System;

namespace CommonUtils.Testing
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExcludeFromCodeCoverageAttribute : Attribute
    {
    }
}
