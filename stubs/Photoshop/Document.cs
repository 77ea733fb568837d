// Stand-in for Photoshop, the host program, which is not rebuilt: a document, its layers, paths,
// channels and selection. Tests build it with AddLayer/AddGroup and read it back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Photoshop
{
    /// <summary>A 1-based collection, as Photoshop's DOM collections are.</summary>
    public class Collection<T> : Dispatch
    {
        public readonly List<T> Items;
        public Collection(List<T> items) { Items = items; }
        public int Count => Items.Count;
        public T this[int index] => index >= 1 && index <= Items.Count ? Items[index - 1] : throw Application.Refuse("No such element: " + index);
        public void Add(T item) => Items.Add(item);
    }

    public partial class PathItem : Dispatch
    {
        public const int NormalPath = 1, ClippingPath = 2, WorkPath = 3, VectorMask = 4, TextMask = 5;
        public string Name { get; set; }
        public int Kind { get; set; }
    }

    public partial class Channel : Dispatch
    {
        public const int Component = 1, MaskedAreaAlpha = 2, SelectedAreaAlpha = 3, Spot = 4;
        public string Name { get; set; }
        public int Kind { get; set; }
    }

    public partial class Document : Dispatch
    {
        public Document(int id, string name, double width, double height)
        {
            Id = id;
            Name = name;
            Width = width;
            Height = height;
            Selection = new Selection(this);
            foreach (var component in new[] { "Red", "Green", "Blue" })
                Channels.Add(new Channel { Name = component, Kind = Channel.Component });
        }

        public int Id { get; }
        public string Name { get; set; }
        /// <summary>The file it was opened from or saved to; null while it was never saved.</summary>
        public string FullName { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Resolution { get; set; } = 72;
        public double Zoom { get; set; } = 100;
        /// <summary>Every layer, group start and group end, from the bottom up, as Photoshop indexes them.</summary>
        public List<Layer> Items { get; } = new List<Layer>();
        /// <summary>The selected layers; the last one is the target (ActiveLayer).</summary>
        public List<Layer> Selected { get; } = new List<Layer>();
        /// <summary>The part of the target layer being edited: null (its pixels), "mask" or "vectorMask".</summary>
        public string TargetPart { get; set; }
        public Selection Selection { get; }
        public Collection<PathItem> PathItems { get; } = new Collection<PathItem>(new List<PathItem>());
        public Collection<Channel> Channels { get; } = new Collection<Channel>(new List<Channel>());
        int lastLayerID;

        public Layer ActiveLayer
        {
            get => Selected.LastOrDefault() ?? throw Application.Refuse("There is no target layer");
            set { Selected.Clear(); Selected.Add(value); TargetPart = null; }
        }

        public bool HasBackground => Items.Count > 0 && Items[0].IsBackgroundLayer;

        /// <summary>Photoshop's layer count: every item but the background, group ends included.</summary>
        public int NumberOfLayers => Items.Count(layer => !layer.IsBackgroundLayer);

        /// <summary>Adds a layer on top; it becomes the target.</summary>
        public Layer AddLayer(string name, string kind = Layer.Pixel) => Insert(Items.Count, new Layer { Name = name, Kind = kind, Bounds = new[] { 0, 0, Width, Height } });

        /// <summary>Adds a group on top, with what <paramref name="contents"/> adds inside it; the group becomes the target.</summary>
        public Layer AddGroup(string name, Action contents = null)
        {
            Insert(Items.Count, new Layer { Name = "</Layer group>", Kind = Layer.GroupEnd, Visible = false });
            contents?.Invoke();
            return Insert(Items.Count, new Layer { Name = name, Kind = Layer.Group });
        }

        internal Layer Insert(int position, Layer layer)
        {
            layer.Document = this;
            layer.Id = ++lastLayerID;
            Items.Insert(position, layer);
            if (layer.Kind != Layer.GroupEnd)
                ActiveLayer = layer;
            return layer;
        }

        /// <summary>The number a new layer gets in its default name ("Layer 3").</summary>
        internal int NextNumber(string prefix) => Items.Select(layer => layer.Name.StartsWith(prefix + " ") && int.TryParse(layer.Name.Substring(prefix.Length + 1), out int n) ? n : 0).DefaultIfEmpty().Max() + 1;

        /// <summary>Photoshop's layer index: from 0 at the background when there is one, else from 1 at the bottom.</summary>
        internal Layer ByIndex(int index)
        {
            int position = HasBackground ? index : index - 1;
            return position >= 0 && position < Items.Count ? Items[position] : throw Application.Refuse("No layer at index " + index);
        }

        internal Layer ByName(string name) => Items.LastOrDefault(layer => layer.Kind != Layer.GroupEnd && layer.Name == name) ?? throw Application.Refuse("No layer named " + name);

        internal Layer ByID(int id) => Items.FirstOrDefault(layer => layer.Id == id) ?? throw Application.Refuse("No layer with ID " + id);

        /// <summary>The items a layer spans: a group from its end marker up to itself, else the layer alone.</summary>
        internal List<Layer> Span(Layer layer)
        {
            int top = Items.IndexOf(layer), bottom = top;
            if (layer.Kind == Layer.Group)
                for (int depth = 0; ; )
                {
                    var item = Items[--bottom];
                    if (item.Kind == Layer.Group) depth++;
                    else if (item.Kind == Layer.GroupEnd && depth-- == 0) break;
                }
            return Items.GetRange(bottom, top - bottom + 1);
        }

        public void ResizeImage(object width, object height, object resolution, object resampleMethod)
        {
            // Only resizing without resampling (1), which keeps the pixels, is modelled.
            if (Convert.ToInt32(resampleMethod) != 1 || width != null || height != null)
                throw Application.Refuse("Resampling is not modelled by the stand-in");
            if (resolution != null)
                Resolution = Convert.ToDouble(resolution);
        }
    }

    /// <summary>The pixel selection of a document.</summary>
    public partial class Selection : Dispatch
    {
        readonly Document document;
        internal Selection(Document document) { this.document = document; }

        /// <summary>The selected area's left, top, right, bottom; null while nothing is selected.</summary>
        public double[] Area { get; set; }
        /// <summary>What the selection was made from, in words.</summary>
        public string Source { get; set; }

        public double[] Bounds => Area ?? throw Application.Refuse("There is no selection");

        public void SelectAll()
        {
            Area = new[] { 0, 0, document.Width, document.Height };
            Source = "all";
        }

        public void Deselect()
        {
            Area = null;
            Source = null;
        }

        /// <summary>Erases the selected pixels of the target layer (a background is filled with the background colour).</summary>
        public void Clear()
        {
            var layer = document.ActiveLayer;
            if (Area == null || layer.Kind != Layer.Pixel)
                throw Application.Refuse("Could not clear: no selection or no pixels");
            if (layer.IsBackgroundLayer)
                layer.Pixels = "background colour";
            else if (Area[0] <= layer.Bounds[0] && Area[1] <= layer.Bounds[1] && Area[2] >= layer.Bounds[2] && Area[3] >= layer.Bounds[3])
            {
                layer.Pixels = "";
                layer.Bounds = new double[4];
            }
        }
    }
}
