// Stand-in for Photoshop, the host program, which is not rebuilt: the application, its state and
// the dispatch of action events. Tests build and read the state through the static members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Photoshop
{
    /// <summary>Marks a static bool Method(ActionDescriptor) that applies an event (by string ID) and
    /// answers false when the descriptor asks for something it does not handle.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class HandlesAttribute : Attribute
    {
        public HandlesAttribute(string eventStringID) { Event = eventStringID; }
        public string Event { get; }
    }

    /// <summary>Marks a static object Method(ReferencePart part, object container) that finds the
    /// object a reference part names inside its container (null: the application's scope), or
    /// answers null when the part is not of its class.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ResolvesAttribute : Attribute { }

    /// <summary>Marks a static void Method(T subject, ActionDescriptor descriptor) that adds the
    /// properties of a T to the descriptor ExecuteActionGet answers.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DescribesAttribute : Attribute { }

    /// <summary>The one running Photoshop: CreateObject("Photoshop.Application") gives a handle to it.</summary>
    [ComVisible(true), ProgId("Photoshop.Application")]
    public partial class Application : Dispatch
    {
        /// <summary>The open documents, in the order they were opened.</summary>
        public static List<Document> OpenDocuments { get; private set; }
        public static Document Current { get; set; }
        /// <summary>Every script given to DoJavaScript, in order.</summary>
        public static List<string> Scripts { get; private set; }
        public static string VersionNumber { get; set; }
        /// <summary>The screen resolution preference, in pixels per inch.</summary>
        public static double ScreenResolution { get; set; }
        public static string RulerUnits { get; set; }
        public static string TypeUnits { get; set; }
        public static string PlaybackPerformance { get; set; }
        public static string Tool { get; set; }
        /// <summary>The contour (shape curve) file the preferences name.</summary>
        public static string ContourFile { get; set; }
        /// <summary>What the pixel clipboard holds, in words (null: empty).</summary>
        public static string Clipboard { get; set; }
        /// <summary>The copied layer style (null: none copied).</summary>
        public static List<string> StyleClipboard { get; set; }
        /// <summary>False while Photoshop starts or is busy: it rejects calls.</summary>
        public static bool Answering { get; set; }
        static int lastDocumentID;

        static Application() => Reset();

        /// <summary>Photoshop as just started: no documents, default preferences.</summary>
        public static void Reset()
        {
            OpenDocuments = new List<Document>();
            Current = null;
            Scripts = new List<string>();
            VersionNumber = "24.0.0";
            ScreenResolution = 72;
            RulerUnits = "RrPx";
            TypeUnits = "RrPt";
            PlaybackPerformance = "accelerated";
            Tool = "moveTool";
            ContourFile = null;
            Clipboard = null;
            StyleClipboard = null;
            Answering = true;
            lastDocumentID = 0;
        }

        /// <summary>Opens a new document, which becomes the active one. Path null: never saved.</summary>
        public static Document AddDocument(string name, double width = 1024, double height = 1024, bool background = true, string path = null)
        {
            var document = new Document(++lastDocumentID, name, width, height) { FullName = path };
            if (background)
                document.AddLayer("Background").IsBackgroundLayer = true;
            OpenDocuments.Add(document);
            return Current = document;
        }

        internal static COMException Refuse(string message, int errorCode = unchecked((int)0x80004005)) => new COMException(message, errorCode);

        // ---- COM members ----

        public Document ActiveDocument
        {
            get => Current ?? throw Refuse("There is no active document");
            set => Current = value;
        }

        static void Answer()
        {
            if (!Answering)
                throw Refuse("Call was rejected by callee", unchecked((int)0x80010001));
        }

        public string Version
        {
            get { Answer(); return VersionNumber; }
        }

        public string DoJavaScript(string script, object arguments = null, object executionMode = null)
        {
            Answer();
            Scripts.Add(script);
            return "";
        }

        public ActionDescriptor ExecuteAction(int eventID, ActionDescriptor descriptor = null, int displayDialogs = 2)
        {
            if (Handlers.TryGetValue(eventID, out var handlers))
                foreach (var handler in handlers)
                    if (handler(descriptor))
                        return descriptor ?? new ActionDescriptor();
            throw Refuse("The command \"" + Str(eventID) + Chars(eventID) + "\" is not currently available");
        }

        public ActionDescriptor ExecuteActionGet(ActionReference reference)
        {
            var parts = reference.Parts;
            bool property = parts.Count > 0 && parts[0].Form == ReferenceFormType.Property;
            object subject = Resolve(parts, property ? 1 : 0) ?? throw Refuse("The reference names nothing");
            var descriptor = new ActionDescriptor();
            foreach (var describer in Describers)
                if (describer.GetParameters()[0].ParameterType.IsInstanceOfType(subject))
                    describer.Invoke(null, new[] { subject, descriptor });
            return property ? descriptor.Only(parts[0].Key) : descriptor;
        }

        // ---- dispatch ----

        static IEnumerable<MethodInfo> Marked<T>() where T : Attribute =>
            typeof(Application).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(method => method.IsDefined(typeof(T)));

        // Found on first use, once every partial file's static fields stand.
        static Dictionary<int, List<Func<ActionDescriptor, bool>>> handlers;
        static Dictionary<int, List<Func<ActionDescriptor, bool>>> Handlers => handlers ?? (handlers = Marked<HandlesAttribute>()
            .SelectMany(method => method.GetCustomAttributes<HandlesAttribute>().Select(mark => new { mark.Event, method }))
            .GroupBy(pair => SID(pair.Event))
            .ToDictionary(group => group.Key, group => group
                .Select(pair => (Func<ActionDescriptor, bool>)Delegate.CreateDelegate(typeof(Func<ActionDescriptor, bool>), pair.method))
                .ToList()));

        static List<Func<ReferencePart, object, object>> resolvers;
        static List<Func<ReferencePart, object, object>> Resolvers => resolvers ?? (resolvers = Marked<ResolvesAttribute>()
            .Select(method => (Func<ReferencePart, object, object>)Delegate.CreateDelegate(typeof(Func<ReferencePart, object, object>), method))
            .ToList());

        static List<MethodInfo> describers;
        static List<MethodInfo> Describers => describers ?? (describers = Marked<DescribesAttribute>().ToList());

        /// <summary>The object that parts[at] names, inside the object the parts after it name.</summary>
        public static object Resolve(IList<ReferencePart> parts, int at = 0)
        {
            if (at >= parts.Count)
                return null;
            object container = Resolve(parts, at + 1);
            foreach (var resolver in Resolvers)
            {
                object found = resolver(parts[at], container);
                if (found != null)
                    return found;
            }
            throw Refuse("No such " + Str(parts[at].DesiredClass) + Chars(parts[at].DesiredClass));
        }

        // ---- helpers for handlers ----

        /// <summary>The reference held under the key (by string ID), or null.</summary>
        internal static ActionReference Reference(ActionDescriptor descriptor, string key = "null") =>
            descriptor != null && descriptor.HasKey(SID(key)) && descriptor.GetType(SID(key)) == DescValueType.ReferenceType
                ? descriptor.GetReference(SID(key)) : null;

        /// <summary>The first part of the reference held under the key, or null.</summary>
        internal static ReferencePart First(ActionDescriptor descriptor, string key = "null") =>
            Reference(descriptor, key)?.Parts.FirstOrDefault();

        internal static bool Has(ActionDescriptor descriptor, string key) => descriptor != null && descriptor.HasKey(SID(key));

        /// <summary>The string ID of the enumeration value under the key.</summary>
        internal static string Enumerated(ActionDescriptor descriptor, string key) => Str(descriptor.GetEnumerationValue(SID(key)));
    }
}
