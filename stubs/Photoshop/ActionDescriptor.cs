// Stand-in for Photoshop, the host program, which is not rebuilt: its ActionDescriptor.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Photoshop
{
    /// <summary>Photoshop's PsDescValueType.</summary>
    public enum DescValueType
    {
        IntegerType = 1, DoubleType = 2, UnitDoubleType = 3, StringType = 4, BooleanType = 5, ListType = 6,
        ObjectType = 7, EnumeratedType = 8, ReferenceType = 9, ClassType = 10, AliasType = 11
    }

    /// <summary>One value held by a descriptor or a list: its type, its data, and the class, unit or
    /// enumeration type that goes with it.</summary>
    sealed class Value
    {
        public DescValueType Type;
        public object Data;
        public int Qualifier;

        public T As<T>(DescValueType type, string what)
        {
            if (Type != type)
                throw Application.Refuse(what + " is a " + Type + ", not a " + type);
            return (T)Data;
        }
    }

    /// <summary>A record of keys and typed values.</summary>
    [ComVisible(true), ProgId("Photoshop.ActionDescriptor")]
    public partial class ActionDescriptor : Dispatch
    {
        readonly List<KeyValuePair<int, Value>> values = new List<KeyValuePair<int, Value>>();

        void Put(int key, DescValueType type, object data, int qualifier = 0)
        {
            values.RemoveAll(pair => pair.Key == key);
            values.Add(new KeyValuePair<int, Value>(key, new Value { Type = type, Data = data, Qualifier = qualifier }));
        }

        Value Get(int key)
        {
            foreach (var pair in values)
                if (pair.Key == key)
                    return pair.Value;
            throw Application.Refuse("The descriptor has no key " + Application.Str(key) + Application.Chars(key));
        }

        public int Count => values.Count;
        public int GetKey(int index) => values[index].Key;
        public DescValueType GetType(int key) => Get(key).Type;
        public bool HasKey(int key) => values.Any(pair => pair.Key == key);

        public void PutBoolean(int key, bool value) => Put(key, DescValueType.BooleanType, value);
        public void PutClass(int key, int classID) => Put(key, DescValueType.ClassType, classID);
        public void PutDouble(int key, double value) => Put(key, DescValueType.DoubleType, value);
        public void PutEnumerated(int key, int enumType, int value) => Put(key, DescValueType.EnumeratedType, value, enumType);
        public void PutInteger(int key, int value) => Put(key, DescValueType.IntegerType, value);
        public void PutList(int key, ActionList value) => Put(key, DescValueType.ListType, value);
        public void PutObject(int key, int classID, ActionDescriptor value) => Put(key, DescValueType.ObjectType, value, classID);
        public void PutPath(int key, string path) => Put(key, DescValueType.AliasType, path);
        public void PutReference(int key, ActionReference value) => Put(key, DescValueType.ReferenceType, value);
        public void PutString(int key, string value) => Put(key, DescValueType.StringType, value);
        public void PutUnitDouble(int key, int unitID, double value) => Put(key, DescValueType.UnitDoubleType, value, unitID);

        public bool GetBoolean(int key) => Get(key).As<bool>(DescValueType.BooleanType, "The value");
        public int GetClass(int key) => Get(key).As<int>(DescValueType.ClassType, "The value");
        public double GetDouble(int key) => Get(key).As<double>(DescValueType.DoubleType, "The value");
        public int GetEnumerationValue(int key) => Get(key).As<int>(DescValueType.EnumeratedType, "The value");
        public int GetInteger(int key) => Get(key).As<int>(DescValueType.IntegerType, "The value");
        public ActionList GetList(int key) => Get(key).As<ActionList>(DescValueType.ListType, "The value");
        public int GetObjectType(int key) => Get(key).Qualifier;
        public ActionDescriptor GetObjectValue(int key) => Get(key).As<ActionDescriptor>(DescValueType.ObjectType, "The value");
        public string GetPath(int key) => Get(key).As<string>(DescValueType.AliasType, "The value");
        public ActionReference GetReference(int key) => Get(key).As<ActionReference>(DescValueType.ReferenceType, "The value");
        public string GetString(int key) => Get(key).As<string>(DescValueType.StringType, "The value");
        public double GetUnitDoubleValue(int key) => Get(key).As<double>(DescValueType.UnitDoubleType, "The value");

        /// <summary>A copy holding only the given key, as Photoshop answers a reference to one property.</summary>
        internal ActionDescriptor Only(int key)
        {
            var result = new ActionDescriptor();
            result.values.AddRange(values.Where(pair => pair.Key == key));
            return result;
        }
    }
}
