// Stand-in for Photoshop, the host program, which is not rebuilt: the action events that make and
// set fill and adjustment layers.
namespace Photoshop
{
    public partial class Application
    {
        static double[] RGB(ActionDescriptor color) =>
            new[] { color.GetDouble(SID("red")), color.GetDouble(SID("green")), color.GetDouble(SID("blue")) };

        /// <summary>Makes a solid colour fill layer above the target.</summary>
        [Handles("make")]
        static bool MakeContentLayer(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (part == null || !part.Is("contentLayer") || part.Form != ReferenceFormType.Class)
                return false;
            var document = ActiveDocumentOrRefuse;
            var type = descriptor.GetObjectValue(SID("using")).GetObjectValue(SID("type"));
            document.Insert(InsertionPoint(document), new Layer
            {
                Name = "Color Fill " + document.NextNumber("Color Fill"),
                Kind = Layer.SolidColor,
                Color = RGB(type.GetObjectValue(SID("color"))),
                Bounds = new[] { 0, 0, document.Width, document.Height },
            });
            return true;
        }

        /// <summary>Sets the colour of a solid colour fill layer.</summary>
        [Handles("set")]
        static bool SetContentLayer(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (part == null || !part.Is("contentLayer"))
                return false;
            var layer = LayerOf(descriptor);
            if (layer.Kind != Layer.SolidColor)
                throw Refuse("The layer is not a solid colour layer");
            layer.Color = RGB(descriptor.GetObjectValue(SID("to")).GetObjectValue(SID("color")));
            return true;
        }

        /// <summary>Makes an adjustment layer above the target; its kind is the adjustment's class (channelMixer, …).</summary>
        [Handles("make")]
        static bool MakeAdjustmentLayer(ActionDescriptor descriptor)
        {
            var part = First(descriptor);
            if (part == null || !part.Is("adjustmentLayer") || part.Form != ReferenceFormType.Class)
                return false;
            var document = ActiveDocumentOrRefuse;
            var settings = descriptor.GetObjectValue(SID("using"));
            string kind = Str(settings.GetObjectType(SID("type")));
            document.Insert(InsertionPoint(document), new Layer
            {
                Name = Has(settings, "name") ? settings.GetString(SID("name")) : kind + " " + document.NextNumber(kind),
                Kind = kind,
                Adjustment = settings.GetObjectValue(SID("type")),
                Bounds = new[] { 0, 0, document.Width, document.Height },
            });
            return true;
        }
    }
}
