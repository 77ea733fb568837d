// Stand-in for Photoshop, the host program, which is not rebuilt: the late binding of its COM objects.
using System;
using System.Dynamic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Photoshop
{
    /// <summary>
    /// Photoshop's objects are reached through IDispatch, whose name lookup ignores case, so the
    /// code may call putEnumerated as well as PutEnumerated. Methods whose spelling matches are
    /// bound directly; any other spelling is found here by name, ignoring case.
    /// </summary>
    public abstract class Dispatch : DynamicObject
    {
        const BindingFlags Lookup = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            try
            {
                result = GetType().InvokeMember(binder.Name, Lookup | BindingFlags.InvokeMethod, null, this, args);
                return true;
            }
            catch (MissingMemberException)
            {
                // An unknown name fails in the binder, as it does for a COM object.
                result = null;
                return false;
            }
            catch (TargetInvocationException error)
            {
                ExceptionDispatchInfo.Capture(error.InnerException).Throw();
                throw;
            }
        }
    }
}
