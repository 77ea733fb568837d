/*
 * Enums shared across NDO: directions, edit modes, bevel and shape codes, and sets of ps-prefixed
 * constants for blend modes, layer kinds and types, path kinds, rasterize targets and tools. Every
 * member has an explicit value, so changing a number changes which member a stored integer maps
 * to, while renaming a member does not.
 */
namespace NDO
{
    /// <summary>
    /// Top is 0, so default(ENormalDirection) is Top.
    /// </summary>
    public enum ENormalDirection
    {
        Top = 0,
        Bottom = 1,
        Right = 2,
        Left = 3,
        Front = 4
    }

    public enum EEditMode
    {
        /// <summary>
        /// Numbering starts at 1, so default(EEditMode), which is 0, matches no named member; the
        /// same holds for every ps-prefixed enum here.
        /// </summary>
        Normal = 1,
        Sculpt = 2,
        Zip = 3
    }

    public enum EBevel
    {
        /// <summary>
        /// These large codes are the members' identities and are shared with EBevelType; they must
        /// match wherever they are compared.
        /// </summary>
        Inner = 1231974978,
        Outer = 1333031490,
        Emboss = 1164796531,
        Groove = 1349272930,
        StrokeInner = 1231975238,
        StrokeOuter = 1333097542,
        StrokeEmboss = 1131704902
    }

    public enum EBlend
    {
        psPassThrough = 1,
        psNormalBlend = 2,
        psDissolve = 3,
        psDarken = 4,
        psMultiply = 5,
        psColorBurn = 6,
        psLinearBurn = 7,
        psLighten = 8,
        psScreen = 9,
        psColorDodge = 10,
        psLinearDodge = 11,
        psOverlay = 12,
        psSoftLight = 13,
        psHardLight = 14,
        psVividLight = 15,
        psLinearLight = 16,
        psPinLight = 17,
        psDifference = 18,
        psExclusion = 19,
        psHue = 20,
        psSaturationBlend = 21,
        psColorBlend = 22,
        psLuminosity = 23,
        /// <summary>
        /// Values 24 and 25 are skipped, so casting either of them to EBlend gives an unnamed
        /// value.
        /// </summary>
        psHardMix = 26,
        psLighterColor = 27,
        psDarkerColor = 28,
        psSubtract = 29,
        psDivide = 30
    }

    public enum EShape
    {
        Smooth = 1399210572,
        Chiseled = 1399614836,
        ChiseledShallow = 1349665356
    }

    public enum ESlant
    {
        Up = 1231953952,
        Down = 1333097504
    }

    public enum EPsLayerKind
    {
        psNormalLayer = 1,
        psTextLayer = 2,
        psSolidFillLayer = 3,
        psGradientFillLayer = 4,
        psPatternFillLayer = 5,
        psLevelsLayer = 6,
        psCurvesLayer = 7,
        psColorBalanceLayer = 8,
        psBrightnessContrastLayer = 9,
        psHueSaturationLayer = 10,
        psSelectiveColorLayer = 11,
        psChannelMixerLayer = 12,
        psGradientMapLayer = 13,
        psInversionLayer = 14,
        psThresholdLayer = 15,
        psPosterizeLayer = 16,
        psSmartObjectLayer = 17,
        psPhotoFilterLayer = 18,
        psExposureLayer = 19,
        psLayer3D = 20,
        psVideoLayer = 21,
        psBlackAndWhiteLayer = 22,
        psVibrance = 23
    }

    public enum EPsLayerType
    {
        psArtLayer = 1,
        psLayerSet = 2
    }

    public enum EPsPathKind
    {
        psNormalPath = 1,
        psClippingPath = 2,
        psWorkPath = 3,
        psVectorMask = 4,
        psTextMask = 5
    }

    public enum EPsRasterizeType
    {
        psTextContents = 1,
        psShape = 2,
        psFillContent = 3,
        psLayerClippingPath = 4,
        psEntireLayer = 5,
        psLinkedLayers = 6
    }

    public enum EPsToolType
    {
        psPencil = 1,
        psBrush = 2,
        psEraser = 3,
        psBackgroundEraser = 4,
        psCloneStamp = 5,
        psPatternStamp = 6,
        psHealingBrush = 7,
        psHistoryBrush = 8,
        psArtHistoryBrush = 9,
        psSmudge = 10,
        psBlur = 11,
        psSharpen = 12,
        psDodge = 13,
        psBurn = 14,
        psSponge = 15,
        psColorReplacementTool = 16
    }

    /// <summary>
    /// The stroke bevel styles, by the same codes as their EBevel members, so a stored m_Bevel
    /// compares equal to them.
    /// </summary>
    public enum EBevelType
    {
        /// <summary>
        /// Casting between EBevel and EBevelType keeps the meaning for the three stroke styles;
        /// Inner, Outer, Emboss and Groove have no counterpart here.
        /// </summary>
        BevelInnerStroke = EBevel.StrokeInner,
        BevelOuterStroke = EBevel.StrokeOuter,
        BevelCenterStroke = EBevel.StrokeEmboss
    }

}
