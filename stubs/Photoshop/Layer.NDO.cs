// Stand-in for Photoshop, the host program, which is not rebuilt: what NDO reaches beyond the
// rest — merging a layer or group (layer.merge()) and Auto Levels (layer.autoLevels()) through
// the DOM, adding and deleting an art layer (document.artLayers.add(), layer.remove()), and a
// document's File Info instructions (document.info.instructions).
using System.Linq;

namespace Photoshop
{
    public partial class Layer
    {
        /// <summary>layer.merge(): a group becomes one pixel layer of its name, holding what its
        /// pixel layers showed; that layer is active and returned.</summary>
        public Layer Merge()
        {
            if (Kind != Group)
                throw Application.Refuse("Only a group can be merged on its own");
            var span = Document.Span(this);
            int position = Document.Items.IndexOf(span[0]);
            string pixels = string.Join(" + ", span.Where(item => item.Kind == Pixel && item.Pixels != "").Select(item => item.Pixels));
            foreach (var item in span)
                Document.Items.Remove(item);
            return Document.Insert(position, new Layer { Name = Name, Pixels = pixels, Bounds = new[] { 0, 0, Document.Width, Document.Height } });
        }

        /// <summary>layer.remove(): the layer (a group with its content) goes; the top item left is active.</summary>
        public void Delete()
        {
            var document = Document;
            foreach (var item in document.Span(this))
                document.Items.Remove(item);
            document.Selected.Clear();
            var top = document.Items.LastOrDefault(item => item.Kind != GroupEnd);
            if (top != null)
                document.ActiveLayer = top;
        }

        /// <summary>layer.autoLevels(): the pixels stretched to the full tonal range.</summary>
        public void AutoLevels()
        {
            if (Kind != Pixel)
                throw Application.Refuse("Auto Levels needs a pixel layer");
            Pixels += " (auto levels)";
        }
    }

    public partial class Document
    {
        /// <summary>document.info: the File Info of the document.</summary>
        public DocumentInfo Info { get; } = new DocumentInfo();

        /// <summary>document.artLayers.</summary>
        public ArtLayerCollection ArtLayers => new ArtLayerCollection(this);
    }

    public partial class ArtLayerCollection : Dispatch
    {
        readonly Document document;
        internal ArtLayerCollection(Document document) { this.document = document; }

        /// <summary>artLayers.add(): a new empty pixel layer on top, which becomes active.</summary>
        public Layer Add() => document.AddLayer("Layer " + document.NextNumber("Layer"));
    }

    public partial class DocumentInfo : Dispatch
    {
        public string Instructions { get; set; } = "";
    }
}
