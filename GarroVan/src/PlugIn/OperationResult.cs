/*
 * Defines the results that operations return. Status tells whether the operation succeeded, and
 * errors are kept as one message or a list, which ErrorText joins. The generic and Guid-list
 * subclasses add a Payload. Each subclass hides the base factories with its own, so callers get
 * the subclass type back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GarroVan.PlugIn;

public class OperationResult
{
    public bool Status { get; set; }
    protected string ErrorMessage { get; set; }
    private List<string> ErrorMessageList { get; set; }
    /// <summary>
    /// The text is rebuilt on each read: the single message first, then the non-empty list entries,
    /// each followed by a line break. With no errors the result is an empty string.
    /// </summary>
    public string ErrorText
    {
        get
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                sb.AppendLine(ErrorMessage);
            }

            if (ErrorMessageList != null)
                foreach (var errMessage in ErrorMessageList.Where(err => !string.IsNullOrEmpty(err)))
                    sb.AppendLine(errMessage);

            return sb.ToString();
        }
    }

    public static OperationResult Success()
    {
        return new OperationResult() { Status = true };
    }

    public static OperationResult Error(string message)
    {
        // Error results keep the default Status of false.
        return new OperationResult() { ErrorMessage = message };
    }

    /// <summary>
    /// The caller's list is stored by reference. Because OperationResult&lt;T&gt; has no list
    /// overload, calling Error with a list through it returns a plain OperationResult.
    /// </summary>
    public static OperationResult Error(List<string> message)
    {
        return new OperationResult() { ErrorMessageList = message };
    }
}

public class OperationResult<T> : OperationResult
{
    public T Payload { get; set; }

    public static new OperationResult<T> Success(T payload)
    {
        return new OperationResult<T>() { Status = true, Payload = payload };
    }
    public static new OperationResult<T> Error(string message)
    {
        return new OperationResult<T>() { ErrorMessage = message };
    }
}

public class ObjectCreationResult : OperationResult<List<Guid>>
{
    public static new ObjectCreationResult Success(List<Guid> payload)
    {
        return new ObjectCreationResult() { Status = true, Payload = payload };
    }

    public static new ObjectCreationResult Error(string message)
    {
        return new ObjectCreationResult() { ErrorMessage = message };
    }
}
