/*
 * Supplies runtime details for log entries, such as identities, machine, process, thread and app
 * domain, most of them wrapped so that a failure yields an error text or null instead of an
 * exception. An optional pluggable helper supplies the external reference id. It is named in the
 * app setting Galviro.Logging.SpecificRuntimeHelper as "ClassName,AssemblyName" and created on
 * first use of SpecificRuntimeHelper. All state is static, so one helper and one retry flag are
 * shared per app domain.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Diagnostics;
using System.Configuration;
using System.Runtime.Remoting;
using Galviro.Logging.Contracts.Helpers;

namespace Galviro.Logging.Facade.Context
{
    public class RuntimeHelper
    {
        /// <summary>
        /// Turns false once the setting is found empty or the helper has been created. It stays
        /// true after a failed attempt, so each later read of SpecificRuntimeHelper retries and
        /// logs the failure again.
        /// </summary>
        private static bool _shouldTryToCreate = true;
        private static ISpecificRuntimeHelper _specRuntimeHelper = null;

        public static ISpecificRuntimeHelper SpecificRuntimeHelper
        {
            get
            {
                if (_specRuntimeHelper == null)
                {
                    if (_shouldTryToCreate)
                    {
                        CreateSpecificRuntimeHelper();
                    }
                }

                return _specRuntimeHelper;
            }
        }

        /// <summary>
        /// All whitespace is removed, then the value is split at its first comma. For example
        /// "My.Helper, My.Lib" becomes "My.Helper,My.Lib", so pos1 is 9, className is "My.Helper"
        /// and assemblyName is "My.Lib". No comma, a leading comma or a trailing comma leaves both
        /// names null, so nothing is created and the failure is logged.
        /// </summary>
        private static void CreateSpecificRuntimeHelper()
        {
            string specificRuntimeHelper = ConfigurationManager.AppSettings["Galviro.Logging.SpecificRuntimeHelper"];
            if (!String.IsNullOrEmpty(specificRuntimeHelper)) // klipp bort whitespace
                specificRuntimeHelper = System.Text.RegularExpressions.Regex.Replace(specificRuntimeHelper, @"\s", "");

            if (String.IsNullOrEmpty(specificRuntimeHelper))
            {
                _shouldTryToCreate = false;
            }
            else
            {
                string assemblyName = null;
                string className = null;

                int pos1 = specificRuntimeHelper.IndexOf(',');
                int pos2 = pos1 + 1;
                int len = specificRuntimeHelper.Length;

                if (pos1 > 0 && pos2 < len)
                {
                    className = specificRuntimeHelper.Substring(0, pos1);
                    assemblyName = specificRuntimeHelper.Substring(pos2);
                }

                if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(className))
                {
                    ObjectHandle objectHandle = null;

                    try
                    {
                        // The first argument is the assembly and the second the type name. A type
                        // that loads but does not implement ISpecificRuntimeHelper gives null from
                        // the as cast and counts as a failure.
                        objectHandle = Activator.CreateInstance(assemblyName, className);
                        if (objectHandle != null)
                        {
                            _specRuntimeHelper = objectHandle.Unwrap() as ISpecificRuntimeHelper;
                        }
                    }
                    catch (System.Exception)
                    {
                        // ignore
                    }
                }

                if (_specRuntimeHelper == null)
                {
                    EventLogHelper.LogException(string.Format("Galviro.Logging.Facade.Context.RuntimeHelper.CreateSpecificRuntimeHelper lyckades INTE skapa {0}", specificRuntimeHelper));
                }
                else
                {
                    _shouldTryToCreate = false;
                    EventLogHelper.LogInformation(string.Format("Galviro.Logging.Facade.Context.RuntimeHelper.CreateSpecificRuntimeHelper har skapat {0}", specificRuntimeHelper));
                }
            }
        }
        
        public static string GetTraceSessionId()
        {
            // Each call returns a fresh GUID, so repeated calls do not give the same id. A caller
            // that needs one id for a session must keep the value.
            return Guid.NewGuid().ToString();
        }

        public static string GetExtRefId()
        {
            // Stays null when no specific helper is configured or it could not be created. Reading
            // SpecificRuntimeHelper here may trigger the creation attempt.
            string specValue = null;
            if (SpecificRuntimeHelper != null)
            {
                specValue = SpecificRuntimeHelper.GetExtRefId();
            }

            return specValue;
        }

        /// <summary>
        /// Prefers the WCF security context: an anonymous caller gets a fixed label, otherwise the
        /// primary identity's name is used. Only when that leaves null or empty text, as outside a
        /// service call, does it fall back to the thread principal's name. An exception becomes
        /// text starting with "GetClientIdentity:".
        /// </summary>
        public static string GetClientIdentity()
        {
            string waIdentity = null;
            try
            {
                if (OperationContext.Current != null)
                {
                    if (OperationContext.Current.ServiceSecurityContext != null)
                    {
                        if (OperationContext.Current.ServiceSecurityContext.IsAnonymous)
                        {
                            waIdentity = "Anonymous (from OperationContext)";
                        }
                        else if (OperationContext.Current.ServiceSecurityContext.PrimaryIdentity != null)
                        {
                            waIdentity = OperationContext.Current.ServiceSecurityContext.PrimaryIdentity.Name;
                        }
                    }
                }
                
                if (string.IsNullOrEmpty(waIdentity))
                {
                    if (Thread.CurrentPrincipal != null)
                    {
                        if (Thread.CurrentPrincipal.Identity != null)
                        {
                            waIdentity = Thread.CurrentPrincipal.Identity.Name;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                waIdentity = string.Format("GetClientIdentity: {0}", ex.Message);
            }

            return waIdentity;
        }

        public static string GetExecutingIdentity()
        {
            string username = null;
            try
            {
                username = System.Environment.UserName;
            }
            catch (System.Exception ex)
            {
                username = string.Format("Environment.UserName: {0}", ex.Message);
            }

            return username;
        }
        
        public static string GetAppDomainName()
        {
            try
            {
                return System.AppDomain.CurrentDomain.FriendlyName; 
            }
            catch (System.Exception ex)
            {
                return string.Format("AppDomain.CurrentDomain.FriendlyName: {0}", ex.Message);
            }
        }
        
        public static string GetMachineName()
        {
            try
            {
                return System.Environment.MachineName; 
            }
            catch (System.Exception ex)
            {
                return string.Format("Environment.MachineName: {0}", ex.Message);
            }
        }
        
        /// <summary>
        /// The numeric getters return null on failure. The string getters instead return the
        /// exception message, prefixed with the call that failed.
        /// </summary>
        public static int? GetProcessId()
        {
            try
            {
                return System.Diagnostics.Process.GetCurrentProcess().Id; 
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        
        public static string GetProcessName()
        {
            try
            {
                return System.Diagnostics.Process.GetCurrentProcess().ProcessName; 
            }
            catch (System.Exception ex)
            {
                return string.Format("System.Diagnostics.Process.GetCurrentProcess().ProcessName: {0}", ex.Message);
            }
        }
        
        public static int? GetThreadId()
        {
            try
            {
                return System.Threading.Thread.CurrentThread.ManagedThreadId; 
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
