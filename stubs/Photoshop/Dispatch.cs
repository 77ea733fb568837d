// Stand-in for Photoshop, the host program, which is not rebuilt: the late binding of its COM objects.
using System;
using System.Dynamic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Photoshop
{
    /// <summary>
    /// Photoshop's objects are reached through IDispatch, whose name lookup ignores case, so the
    /// code may call putEnumerated as well as PutEnumerated. Members whose spelling matches are
    /// bound directly; any other spelling is found here by name, ignoring case.
    /// </summary>
    public abstract class Dispatch : DynamicObject
    {
        const BindingFlags Lookup = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = Invoke(binder.Name, BindingFlags.InvokeMethod, args);
            return true;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = Invoke(binder.Name, BindingFlags.GetProperty | BindingFlags.GetField, new object[0]);
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            Invoke(binder.Name, BindingFlags.SetProperty | BindingFlags.SetField, new[] { value });
            return true;
        }

        object Invoke(string name, BindingFlags kind, object[] args)
        {
            try
            {
                return GetType().InvokeMember(name, Lookup | kind, null, this, args);
            }
            catch (MissingMemberException)
            {
                // IDispatch answers an unknown name with DISP_E_UNKNOWNNAME.
                throw Application.Refuse("Unknown name " + name, unchecked((int)0x80020006));
            }
            catch (TargetInvocationException error)
            {
                ExceptionDispatchInfo.Capture(error.InnerException).Throw();
                throw;
            }
        }
    }
}
