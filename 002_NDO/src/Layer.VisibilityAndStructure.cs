/*
 * Holds a layer's cached state; only the Visible setter talks to the host application, sending a
 * show or hide action for the layer.
 */
using System;
using System.Windows;
using UILibrary;


namespace NDO
{
  public partial class Layer
  {
    public bool Visible
    {
      // Returns the cached flag without querying the host.
      get { return this.m_Visible;}
      set
      {
        dynamic application = EvvezoPSWrapper.App;
        dynamic actionType = EvvezoPSWrapper.GetActionDescriptor();
        dynamic actionList = EvvezoPSWrapper.GetActionList();

        // The action targets the layer reference placed in a list under the "null" key.
        try
        {
          (actionList).PutReference(this.m_LayerReference);
          (actionType).PutList((int)application.StringIDToTypeID("null"), actionList);
          application.ExecuteAction((int)application.StringIDToTypeID(value ? "show" : "hide"), actionType, (int)EPsDialogModes.psDisplayNoDialogs);
          // Set only after ExecuteAction returns; a COMException is swallowed, leaving the cached
          // value unchanged and the caller unaware.
          this.m_Visible = value;
        }
        catch (System.Runtime.InteropServices.COMException)
        {}
      }
    }

    public string LayerType
    {
      get { return this.m_LayerType; }
    }

    /// <summary>
    /// Index, ID and Length setters only store the value; nothing is sent to the host.
    /// </summary>
    public int Index
    {
      get { return this.m_Index; }
      set { this.m_Index = value; }
    }

    public int ID
    {
      get { return this.m_ID; }
      set { this.m_ID = value; }
    }

    public int Length
    {
      get { return this.m_Length; }
      set { this.m_Length = value; }
    }

    public string LastLayerName
    {
      get { return this.m_LastLayerName; }
      set { this.m_LastLayerName = value; }
    }

    public string LastLayerOfLastLayerSetName
    {
      get { return this.m_LastLayerOfLastLayerSetName; }
      set { this.m_LastLayerOfLastLayerSetName = value; }
    }

    public string RootTypeImagePath
    {
      get { return this.m_RootTypeImagePath; }
    }

    public ERootType RootType
    {
      get { return this.m_RootType; }
    }
  }
}
