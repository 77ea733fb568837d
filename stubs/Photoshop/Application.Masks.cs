// Stand-in for Photoshop, the host program, which is not rebuilt: the action events that act on
// layer masks, vector masks, paths, channels and the selection.
using System.Linq;

namespace Photoshop
{
    public partial class Application
    {
        static bool IsMaskPart(ReferencePart part) => part != null && part.Is("channel") && part.Form == ReferenceFormType.Enumerated && part.Names("mask");

        static bool IsVectorMaskPart(ReferencePart part) => part != null && part.Is("path") && part.Form == ReferenceFormType.Enumerated && part.Names("vectorMask");

        static bool IsSelectionPart(ReferencePart part) => part != null && part.Is("channel") && part.Form == ReferenceFormType.Property && part.Key == SID("selection");

        /// <summary>The layer whose mask or vector mask the reference names (its container, else the target).</summary>
        static Layer OwnerOf(ActionReference reference) =>
            reference.Parts.Count > 1 ? Resolve(reference.Parts, 1) as Layer ?? throw Refuse("No such layer") : ActiveDocumentOrRefuse.ActiveLayer;

        /// <summary>Adds a layer mask to the target layer, revealing or hiding all.</summary>
        [Handles("make")]
        static bool MakeMask(ActionDescriptor descriptor)
        {
            if (!Has(descriptor, "new") || descriptor.GetClass(SID("new")) != SID("channel") || !IsMaskPart(First(descriptor, "at")))
                return false;
            var layer = OwnerOf(Reference(descriptor, "at"));
            if (layer.IsBackgroundLayer || layer.Mask != null)
                throw Refuse("Could not make a layer mask");
            layer.Mask = Enumerated(descriptor, "using");
            return true;
        }

        [Handles("delete")]
        static bool DeleteMask(ActionDescriptor descriptor)
        {
            if (!IsMaskPart(First(descriptor)))
                return false;
            var layer = OwnerOf(Reference(descriptor));
            if (layer.Mask == null)
                throw Refuse("The layer has no mask");
            if (Has(descriptor, "apply") && descriptor.GetBoolean(SID("apply")) && layer.Mask == "hideAll")
            {
                layer.Pixels = "";
                layer.Bounds = new double[4];
            }
            layer.Mask = null;
            layer.Document.TargetPart = null;
            return true;
        }

        [Handles("select")]
        static bool SelectMask(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            bool mask = IsMaskPart(part), vectorMask = IsVectorMaskPart(part);
            if (!mask && !vectorMask)
                return false;
            var layer = OwnerOf(Reference(descriptor));
            if (mask ? layer.Mask == null : !layer.HasVectorMask)
                throw Refuse("The layer has no " + (mask ? "mask" : "vector mask"));
            layer.Document.TargetPart = mask ? "mask" : "vectorMask";
            return true;
        }

        [Handles("delete")]
        static bool DeleteVectorMask(ActionDescriptor descriptor)
        {
            if (!IsVectorMaskPart(First(descriptor)))
                return false;
            var layer = OwnerOf(Reference(descriptor));
            if (!layer.HasVectorMask)
                throw Refuse("The layer has no vector mask");
            layer.HasVectorMask = false;
            layer.Document.TargetPart = null;
            return true;
        }

        /// <summary>Makes a saved path from the vector mask of a layer.</summary>
        [Handles("make")]
        static bool MakePath(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (part == null || !part.Is("path") || part.Form != ReferenceFormType.Class)
                return false;
            if (!IsVectorMaskPart(First(descriptor, "from")) || !OwnerOf(Reference(descriptor, "from")).HasVectorMask)
                throw Refuse("There is no vector mask to make the path from");
            var paths = ActiveDocumentOrRefuse.PathItems;
            string name = Has(descriptor, "name") ? descriptor.GetString(SID("name")) : "Path " + (paths.Count + 1);
            paths.Add(new PathItem { Name = name, Kind = PathItem.NormalPath });
            return true;
        }

        [Handles("delete")]
        static bool DeleteWorkPath(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (part == null || !part.Is("path") || part.Form != ReferenceFormType.Property || part.Key != SID("workPath"))
                return false;
            if (ActiveDocumentOrRefuse.PathItems.Items.RemoveAll(path => path.Kind == PathItem.WorkPath) == 0)
                throw Refuse("There is no work path");
            return true;
        }

        /// <summary>Sets the selection from a layer's transparency or from a calculation of two channels.</summary>
        [Handles("set")]
        static bool SetSelection(ActionDescriptor descriptor)
        {
            if (!IsSelectionPart(First(descriptor)))
                return false;
            var document = ActiveDocumentOrRefuse;
            var source = First(descriptor, "to");
            if (source != null && source.Is("channel") && source.Names("transparencyEnum"))
            {
                var layer = OwnerOf(Reference(descriptor, "to"));
                document.Selection.Area = layer.Bounds.Clone() as double[];
                document.Selection.Source = "transparency of " + layer.Name;
                return true;
            }
            var calculation = descriptor.GetObjectValue(SID("to"));
            string Channel(string key)
            {
                var parts = calculation.GetReference(SID(key)).Parts;
                if (!OpenDocuments.Any(open => open.Name == (string)parts[2].Value))
                    throw Refuse("No document named " + parts[2].Value);
                return Str((int)parts[0].Value) + " of " + Str((int)parts[1].Value) + " of " + parts[2].Value;
            }
            document.Selection.Source = Channel("to") + " with " + Channel("source2");
            document.Selection.Area = new[] { 0, 0, document.Width, document.Height };
            return true;
        }

        /// <summary>Saves the selection as a new alpha channel.</summary>
        [Handles("duplicate")]
        static bool DuplicateSelection(ActionDescriptor descriptor)
        {
            if (!IsSelectionPart(First(descriptor)))
                return false;
            var document = ActiveDocumentOrRefuse;
            if (document.Selection.Area == null)
                throw Refuse("There is no selection to save");
            int number = document.Channels.Items.Count(channel => channel.Kind != Channel.Component) + 1;
            document.Channels.Add(new Channel { Name = "Alpha " + number, Kind = Channel.MaskedAreaAlpha });
            return true;
        }
    }
}
