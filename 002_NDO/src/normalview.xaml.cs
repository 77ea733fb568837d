/*
 * Code-behind for a WPF user control that edits the NormalObject held in its DataContext and keeps
 * the main window and previewer in step with it. Each handler gets the NormalObject from the
 * control's DataContext or the sender's, changes its edit mode (sculpt or zip) or its properties,
 * then calls CWindowFunctions.ReloadUI, a previewer update, or both. Zip mode is left before
 * presets are applied, and sculpt mode is left before new layers are made. Settings copied from
 * the right-click menu stay in a field on the control until they are pasted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using UILibrary;
using NDO.Normal;

namespace NDO
{
	public partial class NormalView : UserControl
	{
		/// <summary>
		/// Stays null until CopyLook runs, so PasteLook does nothing before a copy. Each control
		/// instance keeps its own copy.
		/// </summary>
		private List<object> m_SettingsObject;

		#region Initialize
		public NormalView()
		{
			NormalObject nO = new NormalObject(false);
			DataContext = nO;
			
			InitializeComponent();
		}

		public NormalView(NormalObject _normalObject)
		{
			DataContext = _normalObject;
			InitializeComponent();
		}
		#endregion

		#region Properties and UI Handling
		private void ComboBox_SourceUpdated(object sender, DataTransferEventArgs e)
		{
			// When the NormalViewVisibility setting is off, the bound value still changes but
			// nothing is rendered or previewed.
			if (Properties.Settings.Default.NormalViewVisibility)
			{
				ComboBox cb = sender as ComboBox;
				// The combo box named "Blend" skips Render but still refreshes the previewer.
				if (cb.Name != "Blend")
				{
					// dynamic means Render is looked up at run time on whatever object the combo
					// box is bound to.
					dynamic d = cb.DataContext;
					d.Render();
				}
				CNormalCommon.UpdatePreviewerFromActiveDocument("Normal");
			}
		}
		#endregion

		#region Context Menu (right-click)
		private void CopyLook(object sender, RoutedEventArgs e)
		{
			NormalObject nO = DataContext as NormalObject;
			m_SettingsObject = nO.CopySettings();
		}

		private void PasteLook(object sender, RoutedEventArgs e)
		{
			NormalObject nO = DataContext as NormalObject;
			if (m_SettingsObject != null)
			{
				nO.PasteSettings(m_SettingsObject);
				nO.Render();
				CWindowFunctions.ReloadUI();
				CNormalCommon.UpdatePreviewerFromActiveDocument("Normal", true);
			}
		}

		private void MakeDefault(object sender, RoutedEventArgs e)
		{
			NormalObject nO = DataContext as NormalObject;
			nO.OverwriteDefaultProperties();
		}

		private void SetFactoryDefault(object sender, RoutedEventArgs e)
		{
			NormalObject nO = DataContext as NormalObject;
			// Zip mode is left before the preset is applied. The soft and hard-surface handlers
			// below do the same.
			if (nO.NormalEditMode == EEditMode.Zip)
				nO.ExitZipMode();
			nO.SetFactoryDefaultProperties();
			CWindowFunctions.ReloadUI();
		}

		private void SetSoftNormal(object sender, RoutedEventArgs e)
		{
			NormalObject nO = DataContext as NormalObject;
			if (nO.NormalEditMode == EEditMode.Zip)
				nO.ExitZipMode();
			nO.SetSoftNormal();
			CWindowFunctions.ReloadUI();
		}

		private void SetHardSurfaceNormal(object sender, RoutedEventArgs e)
		{
			NormalObject nO = DataContext as NormalObject;
			if (nO.NormalEditMode == EEditMode.Zip)
				nO.ExitZipMode();
			nO.SetHardSurfaceNormal();
			CWindowFunctions.ReloadUI();
		}
		#endregion

		private void NormalSlider_Up(object sender, MouseButtonEventArgs e)
		{
			CNormalCommon.UpdatePreviewerFromActiveDocument("Normal");
		}

		private void ButtonCheckBoxClick(object sender, RoutedEventArgs e)
		{
			CheckBox cb = sender as CheckBox;
			NormalObject n = cb.DataContext as NormalObject;
			// Checking Sculpt leaves zip mode, enters sculpt mode, starts the editor executable
			// and selects the paintbrush tool. Unchecking it leaves sculpt mode, re-enters zip
			// mode if AutoZip is set, then replaces the main window's DataContext with a new
			// Layer.
			if (cb.Name == "Sculpt")
			{
				// IsChecked.Value throws if the checkbox is in its indeterminate (null) state.
				if (cb.IsChecked.Value)
				{
					if (n.NormalEditMode == EEditMode.Zip)
						n.ExitZipMode();
					n.EnterSculptMode();
					Process.Start(EvvezoPSWrapper.App.Path + "/Photoshop.exe");
					PhotoshopCustomFunctions.SelectTool("paintbrushTool");
				}
				else
				{
					n.ExitSculptMode();
					if (Properties.Settings.Default.AutoZip)
					{
						n.EnterZipMode();
						CWindowFunctions.ReloadUI();
					}
					// Swap to basic layer view
					CWindowFunctions.mainWindow.DataContext = new Layer(false);
					CommonFunctions.UpdatePreviewerFromActiveDocument("Normal", true);
				}
			}
			else if (cb.Name == "Zip")
			{
				if (cb.IsChecked.Value)
					n.EnterZipMode();
				else
					n.ExitZipMode();
			}
		}

		private void NewSculptLayer_Click(object sender, RoutedEventArgs e)
		{
			NormalObject n = (sender as Button).DataContext as NormalObject;
			if (n.NormalEditMode == EEditMode.Sculpt)
				n.ExitSculptMode();
			// Zip mode is entered here only when AutoZip is on and zip mode is not already active.
			if (n.NormalEditMode != EEditMode.Zip && Properties.Settings.Default.AutoZip)
				n.EnterZipMode();
			// Passes false only when Shift is the sole modifier held. No modifier, or Shift with
			// Ctrl, passes true, because Modifiers must equal Shift exactly.
			CWindowFunctions.NewSculptLayer(!(Keyboard.Modifiers == ModifierKeys.Shift));
			CWindowFunctions.ReloadUI();
		}

		private void Refresh_Click(object sender, RoutedEventArgs e)
		{
			CNormalCommon.ForceUpdatePreviewerFromActiveDocument("Normal", false, true);
		}

		private void NewMultiNormal_Click(object sender, RoutedEventArgs e)
		{
			// Versions before CS6 (major version 13) get an alert instead.
			if (EvvezoPSWrapper.Version >= 13)
			{
				NormalObject n = (sender as Button).DataContext as NormalObject;
				if (n.NormalEditMode == EEditMode.Sculpt)
					n.ExitSculptMode();
				if (n.NormalEditMode != EEditMode.Zip && Properties.Settings.Default.AutoZip)
					n.EnterZipMode();
				NormalObject newNormalObject = new NormalObject();
				CWindowFunctions.ReloadUI();

				PhotoshopCustomFunctions.SelectTool("paintbrushTool");
				Process.Start(EvvezoPSWrapper.App.Path + "/Photoshop.exe");
			}
			else
				CommonFunctions.Alert("Not supported", "This feature requires CS6 or up!");
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Multi-normal objects hide the plane fill controls, give the bevel column zero width
			// and show the 3D paint toggle. Single normals get the reverse.
			bool isMultiNormal = (DataContext as NormalObject).IsMultiNormal;
			Visibility v = isMultiNormal ? Visibility.Collapsed : Visibility.Visible;
			PlaneFillLabel.Visibility = PlaneFillTextBox.Visibility = PlaneFill.Visibility = v;

			BevelColumn.Width = isMultiNormal ? new GridLength(0, GridUnitType.Pixel) : new GridLength(1, GridUnitType.Star);

			PaintButtonSeparator.Visibility = Toggle3DPaintModeCheckBox.Visibility = isMultiNormal ? Visibility.Visible : Visibility.Collapsed;
		}

		private void Toggle3DPaintModeCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			// m_nDo is read dynamically from the main window. If it is null or not visible,
			// Is3DPaintMode is reset to false instead of entering paint mode.
			dynamic nDo = ((dynamic)Application.Current.MainWindow).m_nDo;
			if (nDo != null && (bool)nDo.IsVisible)
				CNormalCommon.EnterNDOPaintMode();
			else
				Properties.Settings.Default.Is3DPaintMode = false;
		}

		private void Toggle3DPaintModeCheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			dynamic nDo = ((dynamic)Application.Current.MainWindow).m_nDo;
			// Leaving paint mode also requires the previewer to be visible.
			if (nDo != null && (bool)nDo.IsVisible && UILibrary.Properties.Settings.Default.PreviewerIsVisible)
				CNormalCommon.ExitNDOPaintMode();
		}

		private void DeleteLayer_Click(object sender, RoutedEventArgs e)
		{
			MessageBoxButton b = MessageBoxButton.YesNoCancel;
			MessageBoxImage i = MessageBoxImage.Warning;

			// Only Yes deletes the layer and reloads the UI. No, Cancel or closing the dialog
			// leave everything as it was.
			switch (MessageBox.Show("Delete layer?", "Delete layer", b, i))
			{
				case MessageBoxResult.Yes:
					((sender as Button).DataContext as NormalObject).Delete();
					CWindowFunctions.ReloadUI();
					break;
				case MessageBoxResult.Cancel:
					break;
				default:
					break;
			}
		}
	}
}
