/*
 * Exposes a layer's blend mode, opacity and bevel settings as properties. Blend and Opacity write
 * through to the linked m_Normal object and keep a local copy. The bevel values only store into
 * their fields, and setting ZFactor also calls ApplyZNormalProperties.
 */
using UILibrary;
namespace NDO
{
    public partial class NormalObject
    {
        public EPsBlendMode Blend
        {
            get
            {
                // Reports the live mode from the linked layer; with no link it returns
                // the value that was last set, or normal blend until one is set.
                if (m_Normal != null)
                    return (EPsBlendMode)m_Normal.BlendMode;
                else
                    return m_Blend is EPsBlendMode ? (EPsBlendMode)m_Blend : EPsBlendMode.psNormalBlend;
            }
            set
            {
                // Without a link the mode is only cached, and the getter returns that cached value
                // until m_Normal is set.
                if (m_Normal != null)
                {
                    try
                    {
                        // The write to the layer runs first; if it throws, the exception is
                        // swallowed and m_Blend keeps its previous value, so the cache never holds
                        // a mode the layer refused.
                        m_Blend = m_Normal.BlendMode = value;
                    }
                    catch
                    {
                    }
                }
                else
                    m_Blend = value;
            }
        }
        public double Opacity
        {
            get
            {
                return m_Opacity;
            }
            set
            {
                // The layer is written first and m_Opacity is updated only after that write
                // returns; the getter reads only the cached field, never the layer.
                m_Opacity = m_Normal.Opacity=value;
            }
        }

        /// <summary>
        /// Size through AntiAlias only store the given value, with no range check and nothing sent
        /// to the layer.
        /// </summary>
        public double Size
        {
            get
            {
                return m_Size;
            }
            set
            {
                m_Size = value;
            }
        }
        public double Depth
        {
            get
            {
                return m_Depth;
            }
            set
            {
                m_Depth = value;
            }
        }
        public double Contrast
        {
            get
            {
                return m_Contrast;
            }
            set
            {
                m_Contrast = value;
            }
        }
        public double Softness
        {
            get
            {
                return m_Softness;
            }
            set
            {
                m_Softness = value;
            }
        }
        public double Falloff
        {
            get
            {
                return m_Falloff;
            }
            set
            {
                m_Falloff = value;
            }
        }
        public double PlaneFill
        {
            get
            {
                return m_PlaneFill;
            }
            set
            {
                m_PlaneFill = value;
            }
        }
        public double Scale
        {
            get
            {
                return m_Scale;
            }
            set
            {
                m_Scale = value;
            }
        }
        public double AntiAlias
        {
            get
            {
                return m_AntiAlias;
            }
            set
            {
                m_AntiAlias = value;
            }
        }
        public double ZFactor
        {
            get
            {
                return m_ZFactor;
            }
            set
            {
                // The field is stored before ApplyZNormalProperties runs, so that call sees the
                // new ZFactor if it reads it.
                m_ZFactor = value;
                ApplyZNormalProperties();
            }
        }
    }
}
