// Stand-in for Photoshop, the host program, which is not rebuilt: what DDO reaches beyond the
// rest — opening a file through the DOM (app.open), a document's folder, and the blend mode,
// fill opacity and pattern overlay that describe a layer.
using System.IO;
using System.Linq;

namespace Photoshop
{
    public partial class Application
    {
        /// <summary>app.open(file): the document of the file, opened if needed, becomes the active one.</summary>
        public Document Open(string path)
        {
            if (!File.Exists(path))
                throw Refuse("Could not open " + path + " because the file was not found");
            return Current = OpenDocuments.FirstOrDefault(document => document.FullName == path) ?? AddDocument(System.IO.Path.GetFileName(path), path: path);
        }

        [Describes]
        static void DescribeLayerBlending(Layer layer, ActionDescriptor descriptor)
        {
            descriptor.PutEnumerated(SID("mode"), SID("blendMode"), SID(layer.BlendMode));
            descriptor.PutDouble(SID("fillOpacity"), layer.FillOpacity);
            if (!layer.Effects.Contains("patternFill"))
                return;
            var pattern = new ActionDescriptor();
            pattern.PutBoolean(SID("enabled"), layer.EffectsVisible);
            pattern.PutUnitDouble(SID("opacity"), SID("percentUnit"), layer.PatternFillOpacity);
            pattern.PutEnumerated(SID("mode"), SID("blendMode"), SID(layer.PatternFillMode));
            var effects = new ActionDescriptor();
            effects.PutObject(SID("patternFill"), SID("patternFill"), pattern);
            descriptor.PutObject(SID("layerEffects"), SID("layerEffects"), effects);
        }
    }

    public partial class Layer
    {
        /// <summary>The blend mode's string ID.</summary>
        public string BlendMode { get; set; } = "normal";
        /// <summary>Percent.</summary>
        public double FillOpacity { get; set; } = 100;
        /// <summary>The pattern overlay's opacity (percent), while Effects holds "patternFill".</summary>
        public double PatternFillOpacity { get; set; } = 100;
        /// <summary>The pattern overlay's blend mode (string ID).</summary>
        public string PatternFillMode { get; set; } = "normal";
    }

    public partial class Document
    {
        /// <summary>The folder of the document's file, ending with a separator.</summary>
        public string Path => FullName == null ? throw Application.Refuse("The document has not been saved")
            : System.IO.Path.GetDirectoryName(FullName) + System.IO.Path.DirectorySeparatorChar;
    }
}
