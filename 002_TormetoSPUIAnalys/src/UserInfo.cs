/*
 * Keeps one shared admin flag in a single lazily created instance, reached through Instance, with
 * the private constructor stopping other code from making more; callers read or set
 * HasAdminPriveleges on it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Tormeto.SP.UI.Analys
{
    public class UserInfo
    {
        /// <summary>
        /// Starts as false until something sets HasAdminPriveleges.
        /// </summary>
        private bool hasAdminPrivileges;
        private UserInfo()
        { }

        private static UserInfo instance = null;
        public static UserInfo Instance
        {
            get
            {
                if (instance == null)
                    instance = new UserInfo();
                return instance;
            }
        }

        public bool HasAdminPriveleges
        {
          get { return hasAdminPrivileges; }
          set { hasAdminPrivileges = value; }
        }
    }
}
