using System;
using System.Text;

namespace Galviro.Logging.Contracts.Helpers
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// The message of the exception and of each inner exception, outermost first, joined by
        /// " ---> ". A null exception gives an empty string.
        /// </summary>
        public static string GetMessage(Exception exception)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception ex = exception; ex != null; ex = ex.InnerException)
            {
                if (sb.Length > 0)
                    sb.Append(" ---> ");
                sb.Append(ex.Message);
            }
            return sb.ToString();
        }
    }
}
