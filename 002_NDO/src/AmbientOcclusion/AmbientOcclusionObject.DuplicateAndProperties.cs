/*
 * Duplicates an ambient-occlusion layer group in Photoshop under a fresh id, can turn each of its
 * layers into a directional shadow, and exposes the object's settings as properties. Setters store
 * into backing fields. Blend, Opacity and Name also write to the live layer group, and the shadow
 * settings then call ApplyAOProperties, which runs after the field is stored. Duplicate replaces
 * m_GUID and m_AOLayerSet, so later property writes go to the copy rather than the source group.
 */
using UILibrary;

namespace NDO.AmbientOcclusion
{
    public partial class AmbientOcclusionObject
    {
        public void Duplicate(bool _bSetDirectionalShadow)
        {
            // 選択デフォルト設定
            App.ActiveDocument.ActiveLayer = m_AOLayerSet;

            // IDと複製
            m_GUID = ShortGuid.NewGuid();
            // The new group is named from m_Name plus the new id, which keeps copies of the same
            // object apart until the name is reset below.
            m_AOLayerSet = PhotoshopCustomFunctions.Duplicate(m_Name + (string)m_GUID, 2);

            // シャドウにしたいやつをオフセットしたものを生成
            int layerCount = m_AOLayerSet.Layers.Count;
            // Layers are walked from the last index back to the first while the direction counts
            // up. With 4 layers: i=1 uses direction 0 on Layers[4] named "ao0"+id, and i=4 uses
            // direction 3 on Layers[1].
            for (int i = 1; i <= layerCount; ++i)
            {
                // シャドウにする
                if (_bSetDirectionalShadow)
                {
                    SetDirectionalShadow((EShadowDirection)(i - 1),
                        m_AOLayerSet.Layers[layerCount - (i - 1)].Name,
                        "ao" + (i - 1) + (string)m_GUID);
                }
            }

            // SolidFillはDuplicate時に元の名前が変える
            m_AOLayerSet.Name = m_Name;
        }

        public ShortGuid GUID
        {
            get { return m_GUID; }
            set { m_GUID = value; }
        }

        public EPsBlendMode Blend
        {
            get
            {
                // Without a group this returns the stored m_Blend, or normal blend until one is set.
                return m_AOLayerSet != null ? (EPsBlendMode)m_AOLayerSet.BlendMode : m_Blend is EPsBlendMode ? (EPsBlendMode)m_Blend : EPsBlendMode.psNormalBlend;
            }
            // With a group, the value goes to both the group and m_Blend. Without one, it is only
            // stored.
            set
            {
                if (m_AOLayerSet != null)
                    m_Blend = m_AOLayerSet.BlendMode = value;
                else
                    m_Blend = value;
            }
        }

        public double Scale
        {
            get { return 100; }
            set
            {
                // The value is handed to SetScale rather than stored, and the getter returns a
                // fixed 100.
                SetScale(value);
            }
        }

        public double Opacity
        {
            get { return m_Opacity; }
            set
            {
                m_Opacity = m_AOLayerSet.Opacity = value;
            }
        }

        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = m_AOLayerSet.Name = value;
            }
        }

        public object LayerSet
        {
            get { return m_AOLayerSet; }
            // Only the reference is replaced. m_Name, m_Opacity and m_Blend are not read from the
            // new group.
            set { m_AOLayerSet = value; }
        }
        public bool UseShadow
        {
            get { return m_bUseShadow; }
            set 
            {
                // The field is stored before ApplyAOProperties runs, so that call sees the new
                // value.
                m_bUseShadow = value;
                ApplyAOProperties();
            }
        }
        public double ShadowOpacity
        {
            get { return m_ShadowOpacity; }
            set 
            {
                m_ShadowOpacity = value;
                ApplyAOProperties();
            }
        }
        public double Distance
        {
            get { return m_Distance; }
            set 
            {
                // Only stores the value, with no ApplyAOProperties call, unlike UseShadow,
                // ShadowOpacity, ShadowSpread, ShadowNoise and ShadowAntiAlias.
                m_Distance = value;
            }
        }
        public double ShadowSpread
        {
            get { return m_ShadowSpread; }
            set 
            {
                m_ShadowSpread = value;
                ApplyAOProperties() ;
            }
        }
        public double Blur
        {
            get { return m_Blur; }
            set 
            {
                // Stored only, with no ApplyAOProperties call.
                m_Blur = value;
            }
        }
        public double ShadowNoise
        {
            get { return m_ShadowNoise; }
            set {
                m_ShadowNoise = value;
                ApplyAOProperties();
            }
        }
        public bool ShadowAntiAlias
        {
            get { return m_bShadowAntiAlias; }
            set { 
                m_bShadowAntiAlias = value;
                ApplyAOProperties();
            }
        }
        public string Curve
        {
            get { return m_Curve; }
            set { m_Curve = value; }
        }
    }
}
