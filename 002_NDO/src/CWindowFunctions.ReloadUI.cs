/*
 * Picks which panel of the main window to show for the active document in the host application,
 * which it reaches through EvvezoPSWrapper.App. If the active layer sits in a group whose name
 * starts with a digit, the code climbs that many Parent links and hands the result to
 * ReloadMultiNormalUI, then returns. Otherwise it settles on an ERootType, either from
 * GetAbstractRootType or from a newly built Layer, and hides every view. A switch then turns on
 * one or two visibility flags in Properties.Settings.Default and sometimes sets a view's
 * DataContext. COM failures are only logged.
 */
using NDO.Normal;
using UILibrary;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using NDO.AmbientOcclusion;

namespace NDO
{
 internal partial class CWindowFunctions
 {

  public static void ReloadUI()
  {
   Window _mainWindow = mainWindow;
   // While the window is minimized nothing runs, so the visible views stay as they were.
   if(_mainWindow.WindowState != System.Windows.WindowState.Minimized)
   {
    CommonFunctions.Log("Trying to initialize PS application");
    ERootType _type = ERootType.none;
    try
    {
     // With no open documents the else branch shows only the create-document view.
     if(EvvezoPSWrapper.App.Documents.Count > 0)
     {
      dynamic tDoc = null;
      tDoc = EvvezoPSWrapper.App.ActiveDocument;
      ERootType tOriginalType;

      // Any exception in this probe, such as a missing property on the dynamic layer, is swallowed
      // by the empty catch, and resolution continues below.
      try
      {
       dynamic tLayerObject = tDoc.activeLayer;
       if(tLayerObject.LayerType == (int)EPsLayerType.psLayerSet)
       {
        if(tLayerObject.LayerSets.Count > 0)
        {
         // The first character of the first child's name sets how many Parent hops to take. For
         // example, '2' passes the group's grandparent. Case '0' hands off only when
         // GetAbstractRootType returns none; otherwise break keeps that type for later. Other
         // characters fall through.
         char tID = tLayerObject.LayerSets[1].Name[0];
         switch(tID)
         {
          case '0':
           _type = GetAbstractRootType(tDoc);
           if(_type == ERootType.none)
           {
            ReloadMultiNormalUI(tLayerObject);
            return;
           }
           break;
          case '1':
           ReloadMultiNormalUI(tLayerObject.Parent);
           return;
          case '2':
           ReloadMultiNormalUI(tLayerObject.Parent.Parent);
           return;
          case '3':
           ReloadMultiNormalUI(tLayerObject.Parent.Parent.Parent);
           return;
          case '4':
           ReloadMultiNormalUI(tLayerObject.Parent.Parent.Parent.Parent);
           return;
         }
        }
       }
       else
       {
        // For an ordinary layer, the parent group's name decides, and climbing starts from that
        // parent. So each digit passes an object one level higher than in the group case: '0'
        // passes the layer's grandparent.
        dynamic tParentObject = tLayerObject.Parent;
        if(tParentObject.LayerType == (int)EPsLayerType.psLayerSet)
        {
         char tID = tParentObject.Name[0];
         switch(tID)
         {
          case '4':
           ReloadMultiNormalUI(tParentObject.Parent.Parent.Parent.Parent.Parent);
           return;
          case '3':
           ReloadMultiNormalUI(tParentObject.Parent.Parent.Parent.Parent);
           return;
          case '2':
           ReloadMultiNormalUI(tParentObject.Parent.Parent.Parent);
           return;
          case '1':
           ReloadMultiNormalUI(tParentObject.Parent.Parent);
           return;
          case '0':
           ReloadMultiNormalUI(tParentObject.Parent);
           return;
         }
        }
       }
      }
      catch { }
      // This is reached when the probe threw, when no case matched, or after case '0' broke out.
      // The type found in case '0' is reused, so the document is not queried twice.
      if(_type == ERootType.none)
      {
       _type = GetAbstractRootType(tDoc);
      }
      // tOriginalType keeps the type from before any Uncontained override, so the Uncontained
      // branch can still choose photograph or bevel options.
      tOriginalType = _type;
      CommonFunctions.Log("Successfully got Abstract Root Type");
      try
      {

       Layer layer = null;
       Layer l = null;
       l = mainWindow.DataContext as Layer;
       CommonFunctions.Log("Got layer data context");

       if(_type == ERootType.none)
       {
        try
        {
         // If the Layer cannot be built, the code falls back to the create-document view, as when
         // no document is open.
         layer = new Layer(true);
        }
        catch(System.Exception)
        {
         HideAllViews();
         Properties.Settings.Default.CreateDocumentViewVisibility = true;
         return;
        }

        CommonFunctions.Log("Successfully constructed new Layer object");
        ERootType tIndex = layer.RootType;
        CommonFunctions.Log("Got layer root type");
        tOriginalType = tIndex;

        // The names HEIGHT, DIFFUSE and SPECULAR take precedence over the root type, and each also
        // replaces the window DataContext with a freshly built Layer.
        if(layer.Name == "HEIGHT")
        {
         _type = ERootType.Height;
         mainWindow.DataContext = new Layer(ERootType.HeightModifier, "Displacement");
        }
        else if(layer.Name == "DIFFUSE")
        {
         _type = ERootType.Diffuse;
         mainWindow.DataContext = new Layer(ERootType.DiffuseModifier, "Diffuse");
        }
        else if(layer.Name == "SPECULAR")
        {
         _type = ERootType.Specular;
         mainWindow.DataContext = new Layer(ERootType.DiffuseModifier, "Specular");
        }
        else if(tIndex == ERootType.DiffuseModifier || tIndex == ERootType.SpecularModifier)
         _type = tIndex;
        else if(!NDO.Normal.CNormalCommon.IsContainedWithinNormalGroup())
         _type = ERootType.Uncontained;
        else if(layer.IsNormal)
         _type = ERootType.NormalGroup;
        else
         _type = tIndex;
        CommonFunctions.Log("Resolved root type");
       }
       else
       {

        layer = new Layer(_type, true);

        // When a type is already known, the containment check is the only thing that can change
        // _type here.
        if(!NDO.Normal.CNormalCommon.IsContainedWithinNormalGroup())
         _type = ERootType.Uncontained;
        CommonFunctions.Log("Got uncontained root type");
       }

       // Every view is hidden first, so each case only switches views on. A type not listed in the
       // switch leaves the window blank.
       HideAllViews();
       CommonFunctions.Log("Hid all views, preparing to construct normal from root type");
       switch(_type)
       {
        case ERootType.Height:
        case ERootType.HeightModifier:
        {
         Properties.Settings.Default.DisplacementViewVisibility = true;
         break;
        }
        case ERootType.Diffuse:
        {
         Properties.Settings.Default.DiffuseViewVisibility = true;
         break;
        }
        case ERootType.Specular:
        {
         Properties.Settings.Default.DiffuseViewVisibility = true;
         break;
        }
        case ERootType.Albedo:
        case ERootType.Normal:
        case ERootType.Metallic:
        case ERootType.Roughness:
        case ERootType.MicroNormal:
        case ERootType.MicroRoughness:
        case ERootType.MicroNormalMask:
        case ERootType.MicroColorMask:
        case ERootType.NormalGroup:
        case ERootType.BevelWeight:
        case ERootType.BevelWeightModifier:
        {
         // A NormalObject with a LayerSet is bound to NormalView; otherwise the manual-creation
         // view is shown.
         NormalObject l2 = new NormalObject(_type);
         if(l2.LayerSet != null)
         {
          (_mainWindow.FindName("NormalView") as NormalView).DataContext = l2;
          Properties.Settings.Default.NormalViewVisibility = true;
         }
         else
          Properties.Settings.Default.ManualNormalCreationViewVisibility = true;
         // This holds only in the manual-creation case. There Normal adds the photograph options,
         // and the bevel weight types add the no-bevel options.
         if(!Properties.Settings.Default.NormalViewVisibility)
         {
          if(_type == ERootType.Normal)
           Properties.Settings.Default.PhotographOptionsViewVisibility = true;
          else if(_type == ERootType.BevelWeight || _type == ERootType.BevelWeightModifier)
           Properties.Settings.Default.NoBevelOptionsViewVisibility = true;
         }
         break;
        }
        case ERootType.DiffuseModifier:
        case ERootType.SpecularModifier:
        {
         Properties.Settings.Default.LayerSetViewVisibility = true;
         break;
        }
        case ERootType.DisplacementModifier:
        {
         Properties.Settings.Default.LayerSetViewVisibility = true;
         break;
        }
        case ERootType.AmbientOcclusionModifier:
        {
         Properties.Settings.Default.LayerSetViewVisibility = true;
         break;
        }
        case ERootType.CurvatureModifier:
        {
         Properties.Settings.Default.LayerSetViewVisibility = true;
         break;
        }
        case ERootType.MicroNormalMaskModifier:
        {
         Properties.Settings.Default.LayerSetViewVisibility = true;
         break;
        }
        case ERootType.Uncontained:
        {
         Properties.Settings.Default.UncontainedViewVisibility = true;
         // _type is Uncontained by now, so the earlier type decides the extra panel. For example,
         // a Normal layer outside a normal group shows the uncontained view together with the
         // photograph options.
         if(tOriginalType == ERootType.Normal)
         {
          Properties.Settings.Default.PhotographOptionsViewVisibility = true;
          break;
         }
         if(tOriginalType == ERootType.BevelWeight || tOriginalType == ERootType.BevelWeightModifier)
         {
          Properties.Settings.Default.NoBevelOptionsViewVisibility = true;
          break;
         }
         break;
        }
        case ERootType.LayerSet:
        {
         (_mainWindow.FindName("NormalView") as NormalView).DataContext = new NormalObject(ERootType.NormalGroup);

         Properties.Settings.Default.NormalViewVisibility = true;
         break;
        }
        case ERootType.AO:
        {
         AmbientOcclusionView view = _mainWindow.FindName("AmbientOcclusionView") as AmbientOcclusionView;
         // The ambient-occlusion object is built from whichever layer is active at this moment.
         view.DataContext = new AmbientOcclusionObject(EvvezoPSWrapper.App.ActiveDocument.ActiveLayer);
         Properties.Settings.Default.AmbientOcclusionViewVisibility = true;
         break;
        }
       }
       CommonFunctions.Log("Successfully constructed normal");
      }
      catch(COMException e)
      {
       // A COM failure partway through leaves the views hidden except for any flags already set.
       CommonFunctions.Log("Failed to construct normal" + e.ToString());
      }
     }
     else
     {
      HideAllViews();
      Properties.Settings.Default.CreateDocumentViewVisibility = true;
      CommonFunctions.Log("Toggled new document view");
     }
    }
    catch(COMException e)
    {
     // Catches COM errors from the document queries; exceptions of other types propagate to the
     // caller.
     CommonFunctions.Log("Photoshop seems busy: " + e.ToString());
    }
   }

  }


 };
};
