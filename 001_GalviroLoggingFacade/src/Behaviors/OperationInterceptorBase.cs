/*
 * Wraps another IOperationInvoker so that synchronous WCF operation calls can be observed. Invoke
 * times the inner call and runs the virtual OnEntry, OnSuccess and OnException hooks around it.
 * AllocateInputs, the asynchronous begin/end pair and IsSynchronous are forwarded untouched. The
 * contract and operation names, the three logging flags and the category and source strings are
 * only held here for subclasses, which override the hooks to do the actual logging.
 */
using System;
using System.ServiceModel.Dispatcher;
using System.Xml.Serialization;
using System.Security.Principal;
using Galviro.Logging.Facade.Constants;
using Galviro.Logging.Facade.Context;

namespace Galviro.Logging.Facade.Behaviors
{
  public class OperationInterceptorBase : IOperationInvoker
  {
    /// <summary>
    /// Every call ends up in this invoker; this class never runs the operation itself.
    /// </summary>
    private IOperationInvoker _mainInvoker;

    private string _contractName;
    private string _operationName;
    private string _endpointUri;
    private bool _exceptionLoggingEnabled;
    private bool _activityLoggingEnabled;
    private bool _messageLoggingEnabled;

    /// <summary>
    /// These defaults come from constants and a fixed string. The setters let a subclass or its
    /// creator change them after construction.
    /// </summary>
    private string _category = CategoryConstants.OperationLogging;
    private string _messageLoggingCategory = "OperationLogging.Message";
    private string _source = SourceConstants.GalviroLogging;

    public OperationInterceptorBase(IOperationInvoker mainInvoker, string contractName, string operationName, bool exceptionLoggingEnabled, bool activityLoggingEnabled, bool messageLoggingEnabled)
    {
      _mainInvoker = mainInvoker;
      
      _contractName = contractName;
      _operationName = operationName;
      _exceptionLoggingEnabled = exceptionLoggingEnabled;
      _activityLoggingEnabled = activityLoggingEnabled;
      _messageLoggingEnabled = messageLoggingEnabled;
    }

    public string ContractName
    {
      get 
      {
        return _contractName; 
      }
    }

    public string OperationName
    {
      get
      {
        return _operationName; 
      }
    }

    public string Category
    {
      get 
      {
        return _category; 
      }
      set
      {
        this._category = value; 
      }
    }

    public string MessageLoggingCategory
    {
      get 
      {
        return _messageLoggingCategory; 
      }
      set
      {
        this._messageLoggingCategory = value; 
      }
    }

    public string Source
    {
      get 
      {
        return _source; 
      }
      set
      {
        this._source = value; 
      }
    }

    /// <summary>
    /// Joins the two names with a dot; for example, contract Orders and operation Get give
    /// "Orders.Get".
    /// </summary>
    public string QualifiedOperationName
    {
      get 
      {
        return string.Format("{0}.{1}", _contractName, _operationName); 
      }
    }

    public bool ExceptionLoggingEnabled
    {
      get
      {
        return _exceptionLoggingEnabled;
      }
    }

    public bool ActivityLoggingEnabled
    {
      get
      {
        return _activityLoggingEnabled; 
      }
    }

    public bool MessageLoggingEnabled
    {
      get
      {
        return _messageLoggingEnabled; 
      }
    }

    #region *IOperationInvoker
    public object[] AllocateInputs()
    {
      return _mainInvoker.AllocateInputs();
    }

    public object Invoke(object instance, object[] inputs, out object[] outputs)
    {
      // Wall-clock start time. Both outcome hooks get the elapsed time rounded to whole
      // milliseconds, so 12.6 ms is reported as 13.
      DateTime dtStart = DateTime.Now;
      
      // OnEntry runs outside the try block. If it throws, the inner invoker is never called and
      // OnException is not raised.
      OnEntry(instance, inputs);

      object result = null;
      // Starts as an empty array so that OnException receives a non-null outputs array even when
      // the inner invoker throws before producing any.
      object[] outs = new object[0];

      try
      {
        result = _mainInvoker.Invoke(instance, inputs, out outs);
        outputs = outs;
        
        // OnSuccess is inside the try block. An exception it throws is caught below and reported
        // through OnException along with the result already obtained.
        OnSuccess(instance, result, outputs, Math.Round(DateTime.Now.Subtract(dtStart).TotalMilliseconds, 0));
        return result;
      }
      catch (Exception ex)
      {
        OnException(instance, result, outs, ex, Math.Round(DateTime.Now.Subtract(dtStart).TotalMilliseconds, 0));
        // Rethrows with the original stack trace so that WCF's own fault handling still sees the
        // error. If OnException itself throws, that exception replaces this one.
        throw;
      }
    }

    /// <summary>
    /// The asynchronous pair bypasses the hooks and the timing, so subclasses do not observe
    /// asynchronous operations.
    /// </summary>
    public System.IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
    {
      return _mainInvoker.InvokeBegin(instance, inputs, callback, state);
    }

    public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
    {
      return _mainInvoker.InvokeEnd(instance, out outputs, result);
    }

    public bool IsSynchronous
    {
      get { return _mainInvoker.IsSynchronous; }
    }
    #endregion *IOperationInvoker

    #region *Virtual (overridable) methods

    protected virtual void OnEntry(object instance, object[] inputs)
    { 
    }

    protected virtual void OnSuccess(object instance, object returnValue, object[] outputs, double durationTotalMilliseconds)
    { 
    }

    protected virtual void OnException(object instance, object returnValue, object[] outputs, Exception exception, double durationTotalMilliseconds)
    { 
    }

    #endregion *Virtual (overridable) methods
  }
}
