namespace NDO
{
    using NDO.Rendering;
    using System.Windows.Controls;

    public partial class PhotoshopCustomFunctions
    {
    }
}
