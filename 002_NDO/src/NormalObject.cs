/*
 * Keeps the settings of one layer group in the host application's document and links them to that
 * group through late-bound COM objects. The constructors either adopt a given group and read its
 * properties, look up the group for a root type and create one if settings allow, or build a new
 * group from default settings. SetDefaultProperties or a Get*Properties call fills the fields
 * before any Generate call uses them. Render writes the stored fields back through the matching
 * Apply method and then reloads the UI.
 */
using System;
using System.Linq;
using System.Windows;
using UILibrary;
using NDO.Normal;
using NDO;
using NDO.Properties;
using System.Windows.Ink;
using System.Xml.XPath;

namespace NDO
{
    public partial class NormalObject
    {
        private dynamic m_App;
        public static MainWindow mainWindow;

        private dynamic crv;

        private dynamic m_Normal;
        private ERootType m_RootType;
        private dynamic m_RootLayer;

        private ShortGuid m_GUID;
        private String m_Name;
        private EEditMode m_EditMode;
        private dynamic m_Blend;
        private Double m_Opacity, m_Scale, m_Depth, m_Contrast, m_Size, m_Softness, m_Falloff, m_PlaneFill, m_ZFactor, m_AntiAlias;
        private EShape m_Shape;
        private EBevel m_Bevel;
        private ESlant m_Slant;
        private String m_BevelCurveType, m_Curve;
        private Boolean m_bAntiAliasGloss, m_bUseContour, m_bUseBump, m_IsMultiNormal;
        
        public dynamic App
        {
            get
            {
                // The application object is fetched from the wrapper on the first read and cached
                // in m_App for later reads.
                if ((dynamic)m_App == null)
                {
                    m_App = UILibrary.EvvezoPSWrapper.App;
                }
                return (dynamic)this.m_App;
            }
        }

        public NormalObject()
        {
            SetDefaultProperties();
            // SetDefaultProperties has to run first because Generate reads m_EditMode and m_GUID.
            m_Normal = CMultiNormalGroup.Generate(m_EditMode, m_GUID);
            m_IsMultiNormal = true;
            ApplyMultiNormalProperties();
        }

        public NormalObject(dynamic _layerSet, Boolean _isMultiNormal)
        {
            m_Normal = _layerSet;
            m_IsMultiNormal = _isMultiNormal;

            try
            {
                if (_isMultiNormal) { GetMultiNormalProperties(); }
                else { GetNormalProperties(); }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // If a COM exception occurs, m_Normal is set to null, which marks the adoption as
                // failed. Any fields read before the exception keep their values.
                m_Normal = null;
            }
        }

        public NormalObject(ERootType _rootType)
        {
            this.m_RootType = _rootType;
            Initialize();
        }

        public NormalObject(ERootType _rootType, Boolean _createNormal, Boolean _reallyCreateNormal)
        {
            this.m_RootType = _rootType;

            // Builds a new group for the given root type through CreateNormal, which resets all
            // settings to their defaults first.
            CreateNormal();
        }

        public NormalObject(dynamic _layerSet)
        {
            m_Normal = _layerSet;

            try
            {
                // The layer at index Count of the group's Layers collection is taken as the root
                // layer.
                m_RootLayer = (dynamic)m_Normal.Layers[m_Normal.Layers.Count];

                GetNormalProperties();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                m_Normal = null;
            }
        }

        public NormalObject(Boolean _initialize)
        {
            if (_initialize)
            {
                // The root type comes from the main window's DataContext. If that is not a Layer,
                // the as cast gives null and reading RootType throws.
                this.m_RootType = (CWindowFunctions.mainWindow.DataContext as Layer).RootType;
                Initialize();
            }
            else
            {
                SetDefaultProperties();
            }
        }

        private void Initialize()
        {
            m_Normal = null;
            // Any failure during the lookup is swallowed and m_Normal stays null, so the create
            // branch below can run instead.
            try { m_Normal = CNormalIdentifier.GetNormal(this.m_RootType, mainWindow.DataContext as Layer); }
            catch (Exception) { }

            if ((dynamic)m_Normal != null)
            {
                m_RootLayer = (dynamic)m_Normal.Layers[m_Normal.Layers.Count];

                // selecting a child layer in the NDO group forces Evvezo Suite to select the NDO group instead for an indeterminate amount of time.
                // ideally, we would select the child layer to be able to apply the UI to if the Sculpt layer was selected.
                // however, this bug was introduced and ignoring it is the only (and stable) solution.
                // this issue is made less of an issue by advising users to select the NDO group (or one of its children non-subgroup layers) when using the UI.
                if (m_EditMode == EEditMode.Sculpt && Properties.Settings.Default.AutoSelectSculptLayers)
                {
                    App.ActiveDocument.ActiveLayer = m_Normal.Layers[1];
                }

                GetNormalProperties();
            }
            else if (Properties.Settings.Default.AutoCreateNormal)
            {
                // init NDO data
                SetDefaultProperties();

                if (Properties.Settings.Default.CreateInSculptMode)
                {
                    // Sculpt mode is set after the defaults and before the layers are generated,
                    // so the new layers are created in that mode.
                    m_EditMode = EEditMode.Sculpt;
                }

                // create NDO & Root Layers
                m_RootLayer = CNormalRoot.GenerateRootLayer(m_RootType, m_EditMode, m_GUID);
                // The root layer is generated first. The group then gets the blend mode converted
                // to a string ID, plus the same GUID and edit mode.
                m_Normal = CNormalGroup.Generate(m_RootType, m_EditMode, m_Opacity,
                    PhotoshopCustomFunctions.BlendModeEnumToStringID(m_Blend), m_GUID, m_Name, true);

                // Writes the remaining stored settings, such as shape and bevel, to the newly
                // created group.
                ApplyNormalProperties();
            }
        }
        public void CreateNormal()
        {
            SetDefaultProperties();

            m_RootLayer = CNormalRoot.GenerateRootLayer(m_RootType, m_EditMode, m_GUID);
            m_Normal = CNormalGroup.Generate(m_RootType, m_EditMode, m_Opacity, PhotoshopCustomFunctions.BlendModeEnumToStringID(m_Blend), m_GUID, m_Name, true);

            ApplyNormalProperties();
        }
        public void Render()
        {
            // Zip mode is exited before the properties are applied.
            if (m_EditMode == EEditMode.Zip)
            {
                ExitZipMode();
            }

            if (m_IsMultiNormal)
            {
                ApplyMultiNormalProperties();
            }
            else
            {
                ApplyNormalProperties();
            }
            // The UI is reloaded after the settings are applied, so it shows the updated group.
            CWindowFunctions.ReloadUI();
        }
    }
}
