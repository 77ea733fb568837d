using Photoshop;
using UILibrary;

namespace Tests.UILibrary
{
    /// <summary>Each test starts with Photoshop (the stand-in) as just started, reached afresh
    /// through EvvezoPSWrapper as the program reaches it.</summary>
    public abstract class PhotoshopTest
    {
        protected PhotoshopTest()
        {
            Application.Reset();
            EvvezoPSWrapper.m_App = null;
        }
    }
}
