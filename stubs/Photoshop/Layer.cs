// Stand-in for Photoshop, the host program, which is not rebuilt: a layer, group start or group end.
using System.Collections.Generic;

namespace Photoshop
{
    public partial class Layer : Dispatch
    {
        public const string Pixel = "pixel", Group = "group", GroupEnd = "groupEnd", SolidColor = "solidColor";

        public Document Document { get; internal set; }
        public int Id { get; internal set; }
        public string Name { get; set; }
        /// <summary>Pixel, Group (a group's start), GroupEnd (the hidden marker below a group's content), SolidColor, or an adjustment layer's class (channelMixer, …).</summary>
        public string Kind { get; set; } = Pixel;
        public bool IsBackgroundLayer { get; set; }
        public bool Visible { get; set; } = true;
        /// <summary>Percent.</summary>
        public double Opacity { get; set; } = 100;
        /// <summary>Left, top, right, bottom in pixels; all 0 for an empty layer.</summary>
        public double[] Bounds { get; set; } = new double[4];
        /// <summary>What the layer's pixels show, in words ("" for none).</summary>
        public string Pixels { get; set; } = "";
        /// <summary>A solid colour layer's red, green and blue.</summary>
        public double[] Color { get; set; }
        /// <summary>An adjustment layer's settings as they were made (its "type" descriptor).</summary>
        public ActionDescriptor Adjustment { get; set; }
        /// <summary>The layer mask: null (none), "revealAll" or "hideAll".</summary>
        public string Mask { get; set; }
        public bool HasVectorMask { get; set; }
        /// <summary>The layer style's effects (their string IDs).</summary>
        public List<string> Effects { get; set; } = new List<string>();
        public bool EffectsVisible { get; set; } = true;
        /// <summary>Blend If ranges by channel string ID: srcBlackMin, srcBlackMax, srcWhiteMin, srcWhiteMax,
        /// destBlackMin, destBlackMax, destWhiteMin, destWhiteMax.</summary>
        public Dictionary<string, int[]> BlendRanges { get; set; } = new Dictionary<string, int[]>();

        public string Section => Kind == Group ? "layerSectionStart" : Kind == GroupEnd ? "layerSectionEnd" : "layerSectionContent";
        /// <summary>Photoshop's itemIndex: from 1 at the bottom item, background included.</summary>
        public int ItemIndex => Document.Items.IndexOf(this) + 1;
    }
}
