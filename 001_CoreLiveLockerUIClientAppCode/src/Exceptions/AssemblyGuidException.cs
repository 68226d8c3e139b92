/*
 * Wraps a failure to read the entry assembly's GUID, naming that assembly's full name in the
 * message.
 */
using System;
using System.Reflection;

namespace CoreLiveLockerUIClient.AppCode.Exceptions
{
    public class AssemblyGuidException : Exception
    {
        public AssemblyGuidException(Assembly entryAssembly, Exception inner) : base("No guid found for entry assembly " + entryAssembly.FullName, inner)
        {
        }
    }
}
