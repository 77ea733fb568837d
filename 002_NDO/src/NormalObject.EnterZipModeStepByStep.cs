/*
 * Switches the object into Zip edit mode by restructuring its layers in a fixed order: the group's
 * last layer takes over as root, a merged duplicate gets the copied layer style and blend
 * settings, and the root is left styleless and transparent.
 */
using NDO.Normal;
using UILibrary;

namespace NDO {
	public partial class NormalObject {

		/// <summary>
		/// Zipモードに切り替えます。
		/// </summary>
		public void EnterZipMode2() {
			if(CNormalRoot.GetRootProperty(m_RootLayer, "editMode") == "Sculpt") {
				ExitSculptModeSimple();
			}
			m_EditMode = EEditMode.Zip;
			CNormalRoot.SetRootProperty(m_RootLayer, "editMode", m_EditMode.ToString());
			// The last layer takes the old root's name before that root is deleted, and
			// m_RootLayer then points to it.
			App.ActiveDocument.ActiveLayer = m_Normal.Layers[m_Normal.Layers.Count - 1];
			App.ActiveDocument.ActiveLayer.Name = m_RootLayer.Name;
			m_RootLayer.Delete();
			m_RootLayer = App.ActiveDocument.ActiveLayer;
			PhotoshopCustomFunctions.CopyLayerStyle();
			PhotoshopCustomFunctions.Duplicate("Optimizing normal...", 2);
			PhotoshopCustomFunctions.SelectContinuous(0 + (string)m_GUID);
			App.ActiveDocument.ActiveLayer.Merge();
			PhotoshopCustomFunctions.PasteLayerStyle();
			PhotoshopCustomFunctions.BlendIf2("gray", 0, 0, 255, 255, 0, 0, 255, 255);
			App.ActiveDocument.ActiveLayer.FillOpacity = 100;
			PhotoshopCustomFunctions.HideLayerStyle();
			// Replaces the first character of the merged layer's name with "4" and keeps the rest.
			App.ActiveDocument.ActiveLayer.Name = 4 + App.ActiveDocument.ActiveLayer.Name.Substring(1);
			App.ActiveDocument.ActiveLayer = m_RootLayer;
			PhotoshopCustomFunctions.ClearLayerStyle();
			m_RootLayer.Opacity = 0;
			// The group is closed last, after all layer edits, and m_Normal is updated to the
			// group that CloseGroup returns.
			m_Normal = PhotoshopCustomFunctions.CloseGroup(m_Normal);
		}
	}
}
