/*
 * Names four shadow directions with fixed integer codes zero through three.
 */
namespace NDO.AmbientOcclusion
{
    public enum EShadowDirection
    {
        Up = 0,
        Down = 1,
        Right = 2,
        Left = 3
    }
}
