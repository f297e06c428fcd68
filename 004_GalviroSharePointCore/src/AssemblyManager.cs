/*
 * Reports, for any type argument T, the full name of that type and the full display name of the
 * assembly that defines it.
 */
using System;

namespace Galviro.SharePoint.Core
{
    internal static class AssemblyManager<T>
    {
        public static string ClassFullName
        {
            get
            {
                return typeof(T).FullName;
            }

        }

        public static string AssemblyFullName
        {
            get
            {
                return typeof(T).Assembly.GetName().FullName;
            }
        }
    }
}
