// Stand-in for Photoshop, the host program, which is not rebuilt: the action events that act on
// layers (select, make, delete, duplicate, set, fill, paste, transform, apply image).
using System.Collections.Generic;
using System.Linq;

namespace Photoshop
{
    public partial class Application
    {
        internal static Document ActiveDocumentOrRefuse => Current ?? throw Refuse("There is no active document");

        /// <summary>The layer the reference under the key names.</summary>
        internal static Layer LayerOf(ActionDescriptor descriptor, string key = "null") =>
            Resolve(Reference(descriptor, key).Parts) as Layer ?? throw Refuse("The reference names no layer");

        static bool IsLayerPart(ReferencePart part, ReferenceFormType? form = null) => part != null && part.Is("layer") && (form == null || part.Form == form);

        /// <summary>Where a new layer goes: just above the target, or at the top inside a selected group.</summary>
        static int InsertionPoint(Document document)
        {
            var target = document.Selected.LastOrDefault();
            if (target == null)
                return document.Items.Count;
            return document.Items.IndexOf(target) + (target.Kind == Layer.Group ? 0 : 1);
        }

        [Handles("select")]
        static bool SelectLayer(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (!IsLayerPart(part) || part.Form == ReferenceFormType.Class)
                return false;
            var layer = LayerOf(descriptor);
            var document = layer.Document;
            string modifier = Has(descriptor, "selectionModifier") ? Enumerated(descriptor, "selectionModifier") : null;
            if (modifier == "addToSelectionContinuous")
            {
                int from = document.Items.IndexOf(document.ActiveLayer), to = document.Items.IndexOf(layer);
                var range = document.Items.GetRange(System.Math.Min(from, to), System.Math.Abs(to - from) + 1).Where(item => item.Kind != Layer.GroupEnd && item != layer);
                var selected = document.Selected.Except(range).Concat(range).Where(item => item != layer).ToList();
                document.Selected.Clear();
                document.Selected.AddRange(selected);
                document.Selected.Add(layer);
            }
            else
                document.ActiveLayer = layer;
            if (Has(descriptor, "makeVisible") && descriptor.GetBoolean(SID("makeVisible")))
                layer.Visible = true;
            Current = document;
            return true;
        }

        [Handles("selectAllLayers")]
        static bool SelectAllLayers(ActionDescriptor descriptor)
        {
            var document = ActiveDocumentOrRefuse;
            var layers = document.Items.Where(layer => !layer.IsBackgroundLayer && layer.Kind != Layer.GroupEnd).ToList();
            if (layers.Count == 0)
                throw Refuse("There are no layers to select");
            document.Selected.Clear();
            document.Selected.AddRange(layers);
            return true;
        }

        [Handles("make")]
        static bool MakeLayer(ActionDescriptor descriptor)
        {
            if (!IsLayerPart(First(descriptor), ReferenceFormType.Class))
                return false;
            var document = ActiveDocumentOrRefuse;
            document.Insert(InsertionPoint(document), new Layer { Name = "Layer " + document.NextNumber("Layer") });
            return true;
        }

        [Handles("delete")]
        static bool DeleteLayer(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (!IsLayerPart(part))
                return false;
            var layer = LayerOf(descriptor);
            var document = layer.Document;
            var doomed = (part.Form == ReferenceFormType.Enumerated ? document.Selected.ToList() : new List<Layer> { layer })
                .SelectMany(document.Span).Distinct().ToList();
            if (document.Items.All(doomed.Contains))
                throw Refuse("A document keeps at least one layer");
            int top = document.Items.IndexOf(doomed.Last());
            var below = document.Items.Take(top).LastOrDefault(item => !doomed.Contains(item) && item.Kind != Layer.GroupEnd);
            document.Items.RemoveAll(doomed.Contains);
            document.ActiveLayer = below ?? document.Items.Last(item => item.Kind != Layer.GroupEnd);
            return true;
        }

        [Handles("duplicate")]
        static bool DuplicateLayer(ActionDescriptor descriptor)
        {
            if (!IsLayerPart(First(descriptor)))
                return false;
            var layer = LayerOf(descriptor);
            var document = layer.Document;
            var span = document.Span(layer);
            int position = document.Items.IndexOf(layer) + 1;
            foreach (var item in span)
                document.Insert(position++, item.Copy());
            var copy = document.Items[position - 1];
            copy.Name = Has(descriptor, "name") ? descriptor.GetString(SID("name")) : layer.Name + " copy";
            copy.IsBackgroundLayer = false;
            document.ActiveLayer = copy;
            return true;
        }

        [Handles("set")]
        static bool SetLayer(ActionDescriptor descriptor)
        {
            if (!IsLayerPart(First(descriptor)))
                return false;
            var layer = LayerOf(descriptor);
            var to = descriptor.GetObjectValue(SID("to"));
            if (Has(to, "opacity"))
                layer.Opacity = to.GetUnitDoubleValue(SID("opacity"));
            if (Has(to, "blendRange"))
            {
                var ranges = to.GetList(SID("blendRange"));
                for (int i = 0; i < ranges.Count; i++)
                {
                    var range = ranges.GetObjectValue(i);
                    string channel = Str((int)range.GetReference(SID("channel")).Parts[0].Value);
                    layer.BlendRanges[channel] = new[] { "srcBlackMin", "srcBlackMax", "srcWhiteMin", "srcWhiteMax", "destBlackMin", "destBlackMax", "destWhiteMin", "destWhiteMax" }
                        .Select(key => range.HasKey(SID(key)) ? range.GetInteger(SID(key)) : 0).ToArray();
                }
            }
            return true;
        }

        /// <summary>Edit › Fill: fills the selection (or the whole layer) of the target pixel layer.</summary>
        [Handles("fill")]
        static bool Fill(ActionDescriptor descriptor)
        {
            var document = ActiveDocumentOrRefuse;
            var layer = document.ActiveLayer;
            if (layer.Kind != Layer.Pixel || document.TargetPart == "vectorMask")
                throw Refuse("Could not fill: the target has no pixels");
            layer.Pixels = Enumerated(descriptor, "using") + " " + descriptor.GetUnitDoubleValue(SID("opacity")) + "% " + Enumerated(descriptor, "mode");
            layer.Bounds = document.Selection.Area ?? new[] { 0, 0, document.Width, document.Height };
            return true;
        }

        /// <summary>Pastes the clipboard as a new layer above the target.</summary>
        [Handles("paste")]
        static bool Paste(ActionDescriptor descriptor)
        {
            var document = ActiveDocumentOrRefuse;
            if (Clipboard == null)
                throw Refuse("Could not paste because the clipboard is empty");
            document.Insert(InsertionPoint(document), new Layer { Name = "Layer " + document.NextNumber("Layer"), Pixels = Clipboard, Bounds = new[] { 0, 0, document.Width, document.Height } });
            return true;
        }

        /// <summary>Moves the target layer by the offset (the angle is not modelled).</summary>
        [Handles("transform")]
        static bool Transform(ActionDescriptor descriptor)
        {
            var layer = LayerOf(descriptor);
            if (layer.IsBackgroundLayer)
                throw Refuse("The background layer is locked");
            var offset = descriptor.GetObjectValue(SID("offset"));
            double x = offset.GetUnitDoubleValue(SID("horizontal")), y = offset.GetUnitDoubleValue(SID("vertical"));
            layer.Bounds = new[] { layer.Bounds[0] + x, layer.Bounds[1] + y, layer.Bounds[2] + x, layer.Bounds[3] + y };
            return true;
        }

        /// <summary>Image › Apply Image into the target pixel layer.</summary>
        [Handles("applyImageEvent")]
        static bool ApplyImage(ActionDescriptor descriptor)
        {
            var layer = ActiveDocumentOrRefuse.ActiveLayer;
            if (layer.Kind != Layer.Pixel)
                throw Refuse("Could not apply image: the target has no pixels");
            var source = descriptor.GetObjectValue(SID("with")).GetReference(SID("to")).Parts;
            layer.Pixels = string.Join(" of ", source.Select(part => part.Value is int id ? Str(id) : part.Value));
            return true;
        }
    }

    public partial class Layer
    {
        internal Layer Copy()
        {
            var copy = (Layer)MemberwiseClone();
            copy.Effects = new List<string>(Effects);
            copy.BlendRanges = new Dictionary<string, int[]>(BlendRanges);
            return copy;
        }
    }
}
