/*
 * Static accessors for per-call logging values kept in the logical CallContext, which flows with
 * the logical thread of execution, including into asynchronous work it starts. Each value has a
 * setter and a getter over its own key. Every read and write swallows any exception, so a failed
 * read yields null and a failed write is silently lost. The getters differ in fallback: the trace
 * session and external reference IDs come from RuntimeHelper and are stored back, the client
 * identity comes from RuntimeHelper without being stored, and the original caller falls back to
 * the client identity.
 */
using System;
using System.Runtime.Remoting.Messaging;
using Galviro.Logging.Facade.Constants;

namespace Galviro.Logging.Facade.Context
{
  public class LoggingCallContext
  {
    #region TraceSessionID
    /// <summary>
    /// A missing or empty value is replaced by RuntimeHelper's value and stored. Later calls in the
    /// same logical call chain then reuse it as long as it is not empty.
    /// </summary>
    public static string GetTraceSessionId()
    {
      string result = GetTraceSessionIdFromLogicalCallContext();

      if (String.IsNullOrEmpty(result))
      {
        result = RuntimeHelper.GetTraceSessionId();
        LoggingCallContext.SetTraceSessionId(result);
      }

      return result;
    }

    private static string GetTraceSessionIdFromLogicalCallContext()
    {
      string result = null;
      try
      {
        // The as cast turns a value of any other type under this key into null, which the getter
        // treats like a missing value.
        result = System.Runtime.Remoting.Messaging.CallContext.LogicalGetData(ContextKeyConstants.TraceSessionIdKey) as string;
      }
      catch (Exception)
      {
      }

      return result;
    }

    /// <summary>
    /// Internal, so code outside this assembly can only read the trace session ID; the first read
    /// sets a fresh one.
    /// </summary>
    internal static void SetTraceSessionId(string traceSessionId)
    {
      try
      {
        System.Runtime.Remoting.Messaging.CallContext.LogicalSetData(ContextKeyConstants.TraceSessionIdKey, traceSessionId);
      }
      catch (Exception)
      {
      }
    }
    #endregion TraceSessionID

    #region OriginalCaller
    /// <summary>
    /// Prefers an explicitly set original caller. Otherwise it returns GetClientIdentity's result
    /// without storing it, so the fallback is recomputed on every call.
    /// </summary>
    public static string GetOriginalCaller()
    {
      string result = GetOriginalCallerFromLogicalCallContext();

      if (String.IsNullOrEmpty(result))
      {
        result = GetClientIdentity();
      }

      return result;
    }

    private static string GetOriginalCallerFromLogicalCallContext()
    {
      string result = null;
      try
      {
        result = CallContext.LogicalGetData(ContextKeyConstants.OriginalCallerKey) as string;
      }
      catch (Exception)
      {
      }

      return result;
    }

    public static void SetOriginalCaller(string originalCaller)
    {
      try
      { 
        CallContext.LogicalSetData(ContextKeyConstants.OriginalCallerKey, originalCaller);
      }
      catch (Exception)
      {
      }
    }
    #endregion OriginalCaller

    #region ClientIdentity
    public static string GetClientIdentity()
    {
      string result = GetClientIdentityFromLogicalCallContext();

      if (String.IsNullOrEmpty(result))
      {
        result = RuntimeHelper.GetClientIdentity();
      }

      return result;
    }

    private static string GetClientIdentityFromLogicalCallContext()
    {
      string result = null;
      try
      {
        result = System.Runtime.Remoting.Messaging.CallContext.LogicalGetData(ContextKeyConstants.ClientIdentityKey) as string;
      }
      catch (Exception)
      {
      }

      return result;
    }

    public static void SetClientIdentity(string clientIdentity)
    {
      try
      {
        System.Runtime.Remoting.Messaging.CallContext.LogicalSetData(ContextKeyConstants.ClientIdentityKey, clientIdentity);
      }
      catch (Exception)
      {
      }
    }
    #endregion ClientIdentity

    #region External Reference ID
    public static string GetExtRefId()
    {
      string result = GetExtRefIdFromLogicalCallContext();

      if (String.IsNullOrEmpty(result))
      {
        result = RuntimeHelper.GetExtRefId();

        // Unlike the trace session ID, only a non-empty value is stored, so later calls retry
        // RuntimeHelper while no ID is available.
        if (!string.IsNullOrEmpty(result))
        {
          LoggingCallContext.SetExtRefId(result);
        }
      }

      return result;
    }

    private static string GetExtRefIdFromLogicalCallContext()
    {
      string result = null;
      try
      {
        result = CallContext.LogicalGetData(ContextKeyConstants.ExtRefIdKey) as string;
      }
      catch (Exception)
      {
      }

      return result;
    }

    public static void SetExtRefId(string extRefId)
    {
      try
      {
        System.Runtime.Remoting.Messaging.CallContext.LogicalSetData(ContextKeyConstants.ExtRefIdKey, extRefId);
      }
      catch (Exception)
      {
      }
    }
    #endregion External Reference ID

    #region ClientVersion
    /// <summary>
    /// No fallback: returns null unless a value was set in this logical call context.
    /// </summary>
    public static string GetClientVersion()
    {
      return GetClientVersionFromLogicalCallContext();
    }

    private static string GetClientVersionFromLogicalCallContext()
    {
      string result = null;
      try
      {
        result = System.Runtime.Remoting.Messaging.CallContext.LogicalGetData(ContextKeyConstants.ClientVersionKey) as string;
      }
      catch (Exception)
      {
      }

      return result;
    }

    public static void SetClientVersion(string clientVersion)
    {
      try
      {
        System.Runtime.Remoting.Messaging.CallContext.LogicalSetData(ContextKeyConstants.ClientVersionKey, clientVersion);
      }
      catch (Exception)
      {
      }
    }
    #endregion ClientVersion

    #region ClientInfo
    /// <summary>
    /// Like the client version, this returns only what was set, or null.
    /// </summary>
    public static string GetClientInfo()
    {
      return GetClientInfoFromLogicalCallContext();
    }

    private static string GetClientInfoFromLogicalCallContext()
    {
      string result = null;
      try
      {
        result = System.Runtime.Remoting.Messaging.CallContext.LogicalGetData(ContextKeyConstants.ClientInfoKey) as string;
      }
      catch (Exception)
      {
      }

      return result;
    }

    public static void SetClientInfo(string clientInfo)
    {
      try
      {
        System.Runtime.Remoting.Messaging.CallContext.LogicalSetData(ContextKeyConstants.ClientInfoKey, clientInfo);
      }
      catch (Exception)
      {
      }
    }
    #endregion ClientInfo
  }
}
