namespace UILibrary
{
    /// <summary>
    /// The role of a layer or layer group. The names are stored in Photoshop layer names as
    /// "rootType=[Name]", read back with Enum.Parse, and used in icon file names, so each name is
    /// spelled exactly as it is stored.
    /// </summary>
    public enum ERootType
    {
        none,
        NoneRoot,
        InvalidRoot,
        New,
        Data,

        // Groups and layer kinds
        LayerSet,
        EmptyLayerSet,
        Material,
        RootSimple,
        UDIMPicker,
        RNG,
        Uncontained,
        kMainGroup,
        kSubToolMats,
        kSubToolPBRSkin,
        GROUP_PRESET,
        NORMAL_PRESET,

        // Sources a normal is made from
        Selection,
        EdgeSelection,
        PathOpen,
        PathClosed,
        Text,
        Shape,
        Solid,
        Brush,
        EdgeBrush,
        Photograph,
        Sculpt,
        HardSurface,
        ScatterDecal,
        RawTexture,
        HiFreqNormal,
        SO_Mask,
        OpacityMask,
        UVNORMAL,
        MelraNorNormals,

        // Normal groups
        Normal,
        NormalMap,
        NormalGroup,
        NormalConversion,
        MicroNormal,
        MicroNormalMask,
        MicroNormalMaskModifier,
        BevelWeight,
        BevelWeightModifier,
        Uber,
        UberDisp,
        Complex,
        ComplexDisp,

        // Maps
        HEIGHT,
        Height,
        HeightModifier,
        Displacement,
        DisplacementModifier,
        AO,
        AmbientOcclusion,
        Ambientocclusion,
        AmbientOcclusionModifier,
        Curvature,
        CurvatureModifier,
        Albedo,
        AlbedoColor,
        Diffuse,
        DiffuseModifier,
        DiffuseNonPureColor,
        Specular,
        SpecularModifier,
        Metallic,
        Metalness,
        Roughness,
        Rough,
        MicroRoughness,
        MicroColorMask,
        Surface,
        Translucency,
        Scatter,
        SSS,

        // Artist presets
        ART_MATTE,
        ART_PACKED,
        ART_CURVED,
        ART_SURFACE_GENERIC,
        ART_NORMAL_GROUP
    }
}
