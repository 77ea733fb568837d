// Stand-in for Photoshop, the host program, which is not rebuilt: its ActionReference.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Photoshop
{
    /// <summary>Photoshop's PsReferenceFormType.</summary>
    public enum ReferenceFormType { Name = 1, Index = 2, Identifier = 3, Offset = 4, Enumerated = 5, Property = 6, Class = 7 }

    /// <summary>One part of a reference: the class it asks for, how, and the value that picks it.
    /// Key is the property key of a property part and the enumeration type of an enumerated part.</summary>
    public sealed class ReferencePart
    {
        public int DesiredClass;
        public ReferenceFormType Form;
        public int Key;
        public object Value;

        public bool Is(string classStringID) => DesiredClass == Application.SID(classStringID);
        public bool Names(string stringID) => Value is int id && id == Application.SID(stringID);
    }

    /// <summary>A chain of parts, each contained in the next: the first part is the one referred to.</summary>
    [ComVisible(true), ProgId("Photoshop.ActionReference")]
    public partial class ActionReference : Dispatch
    {
        public readonly List<ReferencePart> Parts = new List<ReferencePart>();

        void Put(int desiredClass, ReferenceFormType form, object value, int key = 0) =>
            Parts.Add(new ReferencePart { DesiredClass = desiredClass, Form = form, Value = value, Key = key });

        public void PutClass(int desiredClass) => Put(desiredClass, ReferenceFormType.Class, null);
        public void PutEnumerated(int desiredClass, int enumType, int value) => Put(desiredClass, ReferenceFormType.Enumerated, value, enumType);
        public void PutIdentifier(int desiredClass, int value) => Put(desiredClass, ReferenceFormType.Identifier, value);
        public void PutIndex(int desiredClass, int value) => Put(desiredClass, ReferenceFormType.Index, value);
        public void PutName(int desiredClass, string value) => Put(desiredClass, ReferenceFormType.Name, value);
        public void PutProperty(int desiredClass, int value) => Put(desiredClass, ReferenceFormType.Property, null, value);
    }
}
