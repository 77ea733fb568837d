// Stand-in for Photoshop, the host program, which is not rebuilt: its ActionList.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Photoshop
{
    /// <summary>An ordered list of typed values.</summary>
    [ComVisible(true), ProgId("Photoshop.ActionList")]
    public partial class ActionList : Dispatch
    {
        readonly List<Value> values = new List<Value>();

        Value Get(int index)
        {
            if (index < 0 || index >= values.Count)
                throw Application.Refuse("The list has no item " + index);
            return values[index];
        }

        public int Count => values.Count;
        public DescValueType GetType(int index) => Get(index).Type;

        public void PutObject(int classID, ActionDescriptor value) => values.Add(new Value { Type = DescValueType.ObjectType, Data = value, Qualifier = classID });
        public void PutReference(ActionReference value) => values.Add(new Value { Type = DescValueType.ReferenceType, Data = value });

        public ActionDescriptor GetObjectValue(int index) => Get(index).As<ActionDescriptor>(DescValueType.ObjectType, "The item");
        public ActionReference GetReference(int index) => Get(index).As<ActionReference>(DescValueType.ReferenceType, "The item");
    }
}
