// Stand-in for Photoshop, the host program, which is not rebuilt: what ExecuteActionGet answers
// about the application, a document and a layer.
using System.Linq;

namespace Photoshop
{
    public partial class Application
    {
        [Resolves]
        static object ResolveApplication(ReferencePart part, object container) => part.Is("application") ? new Application() : null;

        [Resolves]
        static object ResolveDocument(ReferencePart part, object container)
        {
            if (!part.Is("document"))
                return null;
            switch (part.Form)
            {
                case ReferenceFormType.Enumerated when part.Names("targetEnum"):
                    return Current ?? throw Refuse("There is no active document");
                case ReferenceFormType.Enumerated when part.Names("first"):
                    return OpenDocuments.FirstOrDefault() ?? throw Refuse("There is no document");
                case ReferenceFormType.Index:
                    int index = (int)part.Value;
                    return index >= 1 && index <= OpenDocuments.Count ? OpenDocuments[index - 1] : throw Refuse("No document at index " + index);
                case ReferenceFormType.Identifier:
                    return OpenDocuments.FirstOrDefault(document => document.Id == (int)part.Value) ?? throw Refuse("No document with ID " + part.Value);
            }
            throw Refuse("Unsupported document reference");
        }

        /// <summary>A layer, content layer or adjustment layer, in the document the reference names or the active one.</summary>
        [Resolves]
        static object ResolveLayer(ReferencePart part, object container)
        {
            if (!part.Is("layer") && !part.Is("contentLayer") && !part.Is("adjustmentLayer"))
                return null;
            var document = container == null ? Current ?? throw Refuse("There is no active document")
                : container as Document ?? throw Refuse("A layer lies only in a document");
            switch (part.Form)
            {
                case ReferenceFormType.Enumerated when part.Names("targetEnum"):
                    return document.ActiveLayer;
                case ReferenceFormType.Enumerated when part.Names("back"):
                    return document.Items.FirstOrDefault() ?? throw Refuse("The document has no layers");
                case ReferenceFormType.Enumerated when part.Names("forwardEnum") || part.Names("backwardEnum"):
                    int step = part.Names("forwardEnum") ? 1 : -1;
                    for (int i = document.Items.IndexOf(document.ActiveLayer) + step; i >= 0 && i < document.Items.Count; i += step)
                        if (document.Items[i].Kind != Layer.GroupEnd)
                            return document.Items[i];
                    throw Refuse("There is no layer " + (step > 0 ? "above" : "below"));
                case ReferenceFormType.Index:
                    return document.ByIndex((int)part.Value);
                case ReferenceFormType.Identifier:
                    return document.ByID((int)part.Value);
                case ReferenceFormType.Name:
                    return document.ByName((string)part.Value);
            }
            throw Refuse("Unsupported layer reference");
        }

        [Describes]
        static void DescribeApplication(Application application, ActionDescriptor descriptor)
        {
            var units = new ActionDescriptor();
            // Photoshop reports the screen resolution 72 times over; callers divide by 72.
            units.PutUnitDouble(SID("newDocPresetScreenResolution"), SID("densityUnit"), ScreenResolution * 72);
            units.PutEnumerated(SID("rulerUnits"), SID("rulerUnits"), ID(RulerUnits));
            units.PutEnumerated(SID("typeUnits"), SID("typeUnits"), ID(TypeUnits));
            descriptor.PutObject(SID("unitsPrefs"), SID("unitsPrefs"), units);
        }

        [Describes]
        static void DescribeDocument(Document document, ActionDescriptor descriptor)
        {
            descriptor.PutInteger(SID("documentID"), document.Id);
            descriptor.PutString(SID("title"), document.Name);
            if (document.FullName != null)
                descriptor.PutPath(SID("fileReference"), document.FullName);
            descriptor.PutUnitDouble(SID("width"), SID("pixelsUnit"), document.Width);
            descriptor.PutUnitDouble(SID("height"), SID("pixelsUnit"), document.Height);
            descriptor.PutInteger(SID("numberOfLayers"), document.NumberOfLayers);
        }

        [Describes]
        static void DescribeLayer(Layer layer, ActionDescriptor descriptor)
        {
            descriptor.PutString(SID("name"), layer.Name);
            descriptor.PutInteger(SID("layerID"), layer.Id);
            descriptor.PutInteger(SID("itemIndex"), layer.ItemIndex);
            descriptor.PutEnumerated(SID("layerSection"), SID("layerSectionType"), SID(layer.Section));
            descriptor.PutBoolean(SID("background"), layer.IsBackgroundLayer);
            descriptor.PutBoolean(SID("visible"), layer.Visible);
            descriptor.PutDouble(SID("opacity"), layer.Opacity);
            if (layer.Kind == Layer.Group)
                descriptor.PutInteger(SID("numberOfLayers"), layer.Document.Span(layer).Count - 2);
            if (layer.Color != null)
            {
                var color = new ActionDescriptor();
                color.PutDouble(SID("red"), layer.Color[0]);
                color.PutDouble(SID("green"), layer.Color[1]);
                color.PutDouble(SID("blue"), layer.Color[2]);
                var fill = new ActionDescriptor();
                fill.PutObject(SID("color"), SID("RGBColor"), color);
                var adjustment = new ActionList();
                adjustment.PutObject(SID("solidColorLayer"), fill);
                descriptor.PutList(SID("adjustment"), adjustment);
            }
        }
    }
}
