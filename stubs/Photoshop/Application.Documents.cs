// Stand-in for Photoshop, the host program, which is not rebuilt: the action events that act on
// documents, menu items, tools and preferences.
using System.IO;
using System.Linq;

namespace Photoshop
{
    public partial class Application
    {
        /// <summary>Image › Duplicate: a copy of a document (merged: its layers flattened into one background).</summary>
        [Handles("duplicate")]
        static bool DuplicateDocument(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (part == null || !part.Is("document"))
                return false;
            var source = (Document)Resolve(Reference(descriptor).Parts);
            bool merged = Has(descriptor, "merged") && descriptor.GetBoolean(SID("merged"));
            var copy = AddDocument(Has(descriptor, "name") ? descriptor.GetString(SID("name")) : source.Name + " copy", source.Width, source.Height, merged);
            copy.Resolution = source.Resolution;
            if (!merged)
                foreach (var item in source.Items)
                    copy.Insert(copy.Items.Count, item.Copy());
            return true;
        }

        /// <summary>Layer › Duplicate Layer into a new document.</summary>
        [Handles("make")]
        static bool MakeDocument(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (part == null || !part.Is("document") || part.Form != ReferenceFormType.Class)
                return false;
            var layer = LayerOf(descriptor, "using");
            var source = layer.Document;
            var copy = AddDocument(Has(descriptor, "name") ? descriptor.GetString(SID("name")) : "Untitled-" + (OpenDocuments.Count + 1), source.Width, source.Height, false);
            copy.Resolution = source.Resolution;
            foreach (var item in source.Span(layer))
                copy.Insert(copy.Items.Count, item.Copy());
            return true;
        }

        [Handles("open")]
        static bool Open(ActionDescriptor descriptor)
        {
            string path = descriptor.GetPath(SID("null"));
            if (!File.Exists(path))
                throw Refuse("Could not open " + path + " because the file was not found");
            Current = OpenDocuments.FirstOrDefault(document => document.FullName == path) ?? AddDocument(Path.GetFileName(path), path: path);
            return true;
        }

        /// <summary>Runs a View menu item: the zoom commands.</summary>
        [Handles("select")]
        static bool SelectMenuItem(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (part == null || !part.Is("menuItemClass"))
                return false;
            var document = ActiveDocumentOrRefuse;
            switch (Chars((int)part.Value))
            {
                case "PrnS": document.Zoom = ScreenResolution / document.Resolution * 100; return true;
                case "ActP": document.Zoom = 100; return true;
                case "ZmIn": document.Zoom *= 2; return true;
                case "ZmOt": document.Zoom /= 2; return true;
            }
            return false;
        }

        [Handles("select")]
        static bool SelectTool(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (part == null || part.Form != ReferenceFormType.Class || !Str(part.DesiredClass).EndsWith("Tool"))
                return false;
            Tool = Str(part.DesiredClass);
            return true;
        }

        /// <summary>Sets the application's unit, playback or contour preferences.</summary>
        [Handles("set")]
        static bool SetPreferences(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (part == null || part.Form != ReferenceFormType.Property || !(Resolve(Reference(descriptor).Parts, 1) is Application))
                return false;
            if (part.Key == SID("shapeCurveType"))
            {
                string path = descriptor.GetPath(SID("to"));
                ContourFile = File.Exists(path) ? path : throw Refuse("Could not load the contours: " + path + " was not found");
                return true;
            }
            var to = descriptor.GetObjectValue(SID("to"));
            if (part.Key == SID("unitsPrefs"))
            {
                if (Has(to, "rulerUnits"))
                    RulerUnits = Chars(to.GetEnumerationValue(SID("rulerUnits")));
                if (Has(to, "typeUnits"))
                    TypeUnits = Chars(to.GetEnumerationValue(SID("typeUnits")));
                return true;
            }
            if (part.Key == SID("playbackOptions"))
            {
                PlaybackPerformance = Enumerated(to, "performance");
                return true;
            }
            return false;
        }
    }
}
