// Stand-in for Photoshop, the host program, which is not rebuilt: the action events that act on
// layer styles (copy, paste, clear, hide).
using System.Collections.Generic;
using System.Linq;

namespace Photoshop
{
    public partial class Application
    {
        static Layer Styled(Layer layer) => layer.Effects.Count > 0 ? layer : throw Refuse("The layer has no layer style");

        [Handles("copyEffects")]
        static bool CopyEffects(ActionDescriptor descriptor)
        {
            StyleClipboard = new List<string>(Styled(ActiveDocumentOrRefuse.ActiveLayer).Effects);
            return true;
        }

        [Handles("pasteEffects")]
        static bool PasteEffects(ActionDescriptor descriptor)
        {
            if (StyleClipboard == null)
                throw Refuse("There is no layer style to paste");
            foreach (var layer in ActiveDocumentOrRefuse.Selected.ToList().DefaultIfEmpty(ActiveDocumentOrRefuse.ActiveLayer))
            {
                layer.Effects = new List<string>(StyleClipboard);
                layer.EffectsVisible = true;
            }
            return true;
        }

        /// <summary>Layer › Layer Style › Clear Layer Style.</summary>
        [Handles("disableLayerStyle")]
        static bool ClearEffects(ActionDescriptor descriptor)
        {
            Styled(LayerOf(descriptor)).Effects.Clear();
            return true;
        }

        /// <summary>Hides the effects of the layers whose layerEffects the listed references name.</summary>
        [Handles("hide")]
        static bool HideEffects(ActionDescriptor descriptor)
        {
            if (!Has(descriptor, "null") || descriptor.GetType(SID("null")) != DescValueType.ListType)
                return false;
            var list = descriptor.GetList(SID("null"));
            var references = Enumerable.Range(0, list.Count).Select(list.GetReference).ToList();
            if (!references.All(reference => reference.Parts[0].Is("layerEffects")))
                return false;
            foreach (var reference in references)
                Styled(OwnerOf(reference)).EffectsVisible = false;
            return true;
        }
    }
}
