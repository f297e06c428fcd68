using System;

namespace Galviro.SharePoint.Core
{
    /// <summary>
    /// Gives identity strings for T; AssemblyFullName includes version, culture and public key
    /// token.
    /// </summary>
    internal static class AssemblyManager<T>
    {
        public static string ClassFullName
        {
            get
            {
                Type type = typeof(T);
                return type.FullName;
            }

        }

        public static string AssemblyFullName
        {
            get
            {
                Type type = typeof(T);
                return type.Assembly.GetName().FullName;
            }
        }
    }
}
