namespace UILibrary
{
    // Moved from 002_NDO/src/enums.cs: mirrors of Photoshop's type-library enums that UILibrary needs too.
    public enum EPsResampleMethod
    {
        psNoResampling = 1,
        psNearestNeighbor = 2,
        psBilinear = 3,
        psBicubic = 4,
        psBicubicSharper = 5,
        psBicubicSmoother = 6
    }

    public enum EPsDialogModes
    {
        psDisplayAllDialogs = 1,
        psDisplayErrorDialogs = 2,
        psDisplayNoDialogs = 3
    }

    /// <summary>
    /// Must match EBlend value for value.
    /// </summary>
    public enum EPsBlendMode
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
        psHardMix = 26,
        psLighterColor = 27,
        psDarkerColor = 28,
        psSubtract = 29,
        psDivide = 30
    }
}
