/*
 * Returns a normal from sculpt mode to Normal edit mode, either with the scaler hidden and the
 * group closed, or in a lighter form that handles multi-normals separately.
 */
using NDO.Normal;

namespace NDO
{
	public partial class NormalObject
	{
		public void ExitSculptMode2()
		{
			CNormalScaler.Hide();
			App.ActiveDocument.ActiveLayer = m_Normal.Layers[1];
			m_EditMode = EEditMode.Normal;
			CNormalRoot.SetRootProperty(m_RootLayer, "editMode", m_EditMode.ToString());
			CNormalCommon.DuplicateNormalElements(m_GUID);
			// m_Normal takes the returned group, so ApplyNormalProperties works on it.
			m_Normal = PhotoshopCustomFunctions.CloseGroup(m_Normal);
			ApplyNormalProperties();
			CNormalScaler.Show();
		}

		private void ExitSculptModeSimple()
		{
			m_EditMode = EEditMode.Normal;
			// Multi-normals only reapply their properties and skip the layer, root-property and
			// duplicate steps.
			if (m_IsMultiNormal)
			{
				ApplyMultiNormalProperties();
				return;
			}
			App.ActiveDocument.ActiveLayer = m_Normal.Layers[1];
			CNormalRoot.SetRootProperty(m_RootLayer, "editMode", m_EditMode.ToString());
			CNormalCommon.DuplicateNormalElements(m_GUID);
			ApplyNormalProperties();
		}
	}
}
