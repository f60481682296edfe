/*
 * Contract for a system exception that also serves as an output message. It carries an error type,
 * project, device and model source, a source position given by line, column, index and network, a
 * timestamp and nested output entries. It restates the Exception members (message, inner
 * exception, stack trace, data and serialization), so code typed against the interface can read
 * them. It adds removal of sub-entries by an expression predicate, cloning of an entry, and
 * disposal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Reflection;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPException
{
  public interface IVPSystemException : IVPException, IVPMessageContentOwner
  {
    IVPErrorType ErrorType { get; set; }

    IEnumerable<IVPActionItem> Actions { get; }
    IVPProject Project { get; set; }

    uint Column { get; set; }
    uint Index { get; set; }
    uint Line { get; set; }
    object MessageObject { get; set; }
    DateTime TimeStamp { get; }
    IEnumerable<IVPOutputEntry> SubItems { get; }
    IVPDevice Device { get; set; }

    bool Deleted { get; set; }
    string DeviceName { get; }

    string Path { get; set; }
    uint Network { get; set; }
    IVPItem ModelSource { get; set; }

    string Owner { get; }
    IDictionary Data { get; }
    Exception InnerException { get; }
    string Message { get; set; }
    MethodBase TargetSite { get; }
    string StackTrace { get; }

    void RemoveOutput(Expression<Func<IVPOutputEntry, bool>> criteria);

    void Dispose();

    IVPOutputEntry Clone(IVPOutputEntry entry);

    Exception GetBaseException();

    void GetObjectData(SerializationInfo info, StreamingContext context);

    Type GetType();
  }
}
