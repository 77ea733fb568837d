/*
 * Keeps a row of per-layer height sliders in step with one general displacement slider, and pushes
 * the same weighting into the active document through a generated script. Dragging the general
 * slider only recomputes the row through UpdateSliders. The script runs and the previewer
 * refreshes on mouse release, and only if the value differs from the one recorded at mouse down. A
 * curve selection change does all three at once, using the stored TweakingCurve setting. The curve
 * tables and the shift-and-blend arithmetic exist both here and inside the script, so the two
 * copies must be edited together.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NDO.Properties;
using UILibrary;
using CommonFunctions = UILibrary.CommonFunctions;

namespace NDO;

public partial class DisplacementView : UserControl
{
	/// <summary>
	/// Slider value captured at mouse down, so that a release at the same value skips the costly
	/// script run.
	/// </summary>
	private double m_GeneralValue;

	public DisplacementView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Generates a script for the active document. For each layer in the HEIGHT layer set, in
	/// order, it sets the fill opacity from the chosen curve table, shifted and blended by the same
	/// arithmetic as UpdateSliders. It then sets the levels adjustment layer 'Overall Contrast' to
	/// auto.
	/// </summary>
	private void EnhanceDetail(double value, string curve)
	{
		// The value is formatted with the invariant culture so the script always sees a point as
		// the decimal separator, for example 12.5 rather than 12,5.
		string script = "\r\nenhanceDetail(" + value.ToString(CultureInfo.InvariantCulture) + ", '" + curve + "');\r\nfunction enhanceDetail(value, curve)\r\n{\r\n\tvar layers = activeDocument.layerSets['HEIGHT'].layers;\r\n\tvar numOfElements = layers.length;\r\n    \r\n    var heightElementOpacity;\r\n\r\n    switch(curve)\r\n    {\r\n        case 'Gaussian':\r\n            heightElementOpacity = [2, 5, 18, 49, 72, 90, 97, 99, 100];\r\n            break;\r\n        case 'Slope':\r\n            heightElementOpacity = [1, 2, 4, 8, 16, 32, 48, 64, 100];\r\n            break;\r\n    }\r\n\r\n\tvar heightElementName = ['Very Fine Height', 'Fine Height', 'Medium Fine Height', 'Medium Height', 'Medium Large Height', 'Large Height', 'Very Large Height', 'Extreme Height', 'Ultra Extreme Height'];\r\n\r\n\tvar position = value/(100/numOfElements);\r\n\tvar index = Math.floor(position);\r\n\tvar remainder =  position-index;\r\n\r\n\tfor(var i = 0; i < numOfElements; i++)\r\n\t{\r\n\t\tif(i + index < numOfElements)\r\n\t\t{\r\n\t\t\theightElementOpacity[i] = heightElementOpacity[i + index];\r\n\t\t\t\r\n\t\t\tif(i + index + 1 < numOfElements) \r\n\t\t\t{\r\n\t\t\t\theightElementOpacity[i] -= (heightElementOpacity[i + index] - heightElementOpacity[i + index + 1])*(remainder); \r\n\t\t\t}\r\n\t\t}\r\n\t\telse\r\n\t\t{\r\n\t\t\theightElementOpacity[i] = 0;\r\n\t\t}\r\n\t\r\n\t\tsetFillOpacity(heightElementOpacity[i], heightElementName[i]);\r\n\t}\r\n\r\n    var idx = numOfElements - index - 1;\r\n\tvar opacity = heightElementOpacity[idx]*(1 - remainder);\r\n\tif(idx != 0) setFillOpacity(opacity, heightElementName[idx]);\r\n\r\n    setLevelsToAuto('Overall Contrast');\r\n}\r\n\r\nfunction setFillOpacity(fillOpacity, name) {\r\n\tvar dsc1 = new ActionDescriptor();\r\n\tvar ref1 = new ActionReference();\r\n\tref1.putName( stringIDToTypeID( 'layer' ), name );\r\n\tdsc1.putReference( stringIDToTypeID( 'null' ), ref1 );\r\n\tvar dsc2 = new ActionDescriptor();\r\n\tdsc2.putUnitDouble( stringIDToTypeID( 'fillOpacity' ), stringIDToTypeID( 'percentUnit' ), fillOpacity );\r\n\tdsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );\r\n\t\r\n\ttry {\r\n\t\texecuteAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );\r\n\t\treturn true;\r\n\t} catch(e) {\r\n\t\treturn false;\r\n\t}\r\n}\r\n\r\nfunction setLevelsToAuto(name) {\r\n\tvar m_Dsc1 = new ActionDescriptor();\r\n\tvar m_Ref1 = new ActionReference();\r\n\tm_Ref1.putName( stringIDToTypeID( 'adjustmentLayer' ), name );\r\n\tm_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );\r\n\tvar m_Dsc2 = new ActionDescriptor();\r\n\tvar m_Lst1 = new ActionList();\r\n\tvar m_Dsc3 = new ActionDescriptor();\r\n\tvar m_Ref2 = new ActionReference();\r\n\tm_Ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'composite' ) );\r\n\tm_Dsc3.putReference( stringIDToTypeID( 'channel' ), m_Ref2 );\r\n\tm_Dsc3.putBoolean( stringIDToTypeID( 'auto' ), true );\r\n\tm_Lst1.putObject( stringIDToTypeID( 'levelsAdjustment' ), m_Dsc3 );\r\n\tm_Dsc2.putList( stringIDToTypeID( 'adjustment' ), m_Lst1 );\r\n\tm_Dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'levels' ), m_Dsc2 );\r\n\t\r\n\ttry {\r\n\t\texecuteAction( stringIDToTypeID( 'set' ), m_Dsc1, DialogModes.NO );\r\n\t\treturn true;\r\n\t} catch(e) {\r\n\t\talert(e.toString());\r\n\t\treturn false;\r\n\t}\r\n}\r\n            ";
		// The script uses only single quotes, so it can sit inside double quotes without escaping.
		// Flattening newlines and tabs to spaces turns it into a one-line string argument, and
		// suspendHistory groups all its edits into one named history step.
		string txt = "activeDocument.suspendHistory(\"Enhance Displacement Detail\",\"" + Regex.Replace(script, "[\n\r\t]", " ") + "\");";
		CommonFunctions.RunInvisibleJSXInstruction("", txt, true, false, false, "Enhance Displacement", 30);
	}

	/// <summary>
	/// Runs on release rather than on every ValueChanged, so the document is edited once per drag.
	/// </summary>
	private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
	{
		double num = (sender as Slider).Value;
		if (num != m_GeneralValue)
		{
			EnhanceDetail(num, Settings.Default.TweakingCurve);
			CommonFunctions.UpdatePreviewerFromActiveDocument("height", parallax: false);
		}
	}

	/// <summary>
	/// Shifts the curve table left by the slider position and blends toward the next entry.
	/// Example: value 50 with 9 items gives 100/9 ≈ 11.11 (fractional division), so position 4.5, index
	/// 4, remainder 0.5. Gaussian slot 0 becomes 72 - (72 - 90) × 0.5 = 81. The list must be
	/// non-empty (zero throws) and hold at most 9 items. Only the two listed curve names produce a
	/// table.
	/// </summary>
	private void UpdateSliders(double value)
	{
		ListBox layoutRoot = CWindowFunctions.mainWindow.DisplacementView.LayoutRoot;
		int count = layoutRoot.Items.Count;
		double[] array = null;
		switch (Settings.Default.TweakingCurve)
		{
		case "Gaussian":
			array = new double[]
			{
				2.0, 5.0, 18.0, 49.0, 72.0, 90.0, 97.0, 99.0, 100.0
			};
			break;
		case "Slope":
			array = new double[]
			{
				1.0, 2.0, 4.0, 8.0, 16.0, 32.0, 48.0, 64.0, 100.0
			};
			break;
		}
		double num = value / (100.0 / count);
		// Floors the position to the number of whole table slots to shift. For value 100 with 9
		// items, the position is 9, the index is 9 and the remainder is 0.
		int num2 = int.Parse(Math.Floor(num).ToString());
		double num3 = num - (double)num2;
		// The shift is done in place. This is safe because slot i only reads entries at i or
		// above, which the loop has not yet overwritten.
		for (int i = 0; i < count; i++)
		{
			ListBoxItem container = layoutRoot.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
			Slider slider = FindFirstElementInVisualTree<Slider>(container);
			// Slots shifted past the end of the table become 0. For value 100, every slot is
			// zeroed here.
			if (i + num2 < count)
			{
				array[i] = array[i + num2];
				if (i + num2 + 1 < count)
				{
					array[i] -= (array[i + num2] - array[i + num2 + 1]) * num3;
				}
			}
			else
			{
				array[i] = 0.0;
			}
			// If no slider is found, for example because a container is not generated, the
			// exception is swallowed and that slider keeps its old value.
			try
			{
				slider.Value = Math.Round(array[i]);
			}
			catch (Exception)
			{
			}
		}
		// The slot at count - index - 1 is scaled by (1 - remainder). For 9 items and value 50,
		// index 4 gives slot 4, which holds the unblended 100 taken from entry 8, so it is set to
		// 50.
		int num4 = count - num2 - 1;
		if (num4 >= 0)
		{
			ListBoxItem container2 = layoutRoot.ItemContainerGenerator.ContainerFromIndex(num4) as ListBoxItem;
			Slider slider2 = FindFirstElementInVisualTree<Slider>(container2);
			// Slot 0 is left unscaled when index is count - 1. For value 95 with 9 items, slot 0
			// stays at 100.
			if (num4 != 0)
			{
				slider2.Value = Math.Round(array[num4] * (1.0 - num3));
			}
		}
		else
		{
			// This branch is reached only when index ≥ count, that is value ≥ 100. The loop has
			// zeroed every slot, so slot 0 is forced to 100.
			ListBoxItem container3 = layoutRoot.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
			FindFirstElementInVisualTree<Slider>(container3).Value = 100.0;
		}
	}

	/// <summary>
	/// Fires on every change, including during a drag. It only moves the on-screen sliders and
	/// never touches the document.
	/// </summary>
	private void DisplacementSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	{
		double generalValue = (sender as Slider).Value;
		UpdateSliders(generalValue);
	}

	/// <summary>
	/// Depth-first search in child order that tests each child before descending into it. Returns
	/// null when nothing matches, including when the element has no visual children.
	/// </summary>
	private T FindFirstElementInVisualTree<T>(DependencyObject parentElement) where T : DependencyObject
	{
		int childrenCount = VisualTreeHelper.GetChildrenCount(parentElement);
		if (childrenCount == 0)
		{
			return null;
		}
		for (int i = 0; i < childrenCount; i++)
		{
			DependencyObject child = VisualTreeHelper.GetChild(parentElement, i);
			if (child != null && child is T)
			{
				return (T)child;
			}
			T val = FindFirstElementInVisualTree<T>(child);
			if (val != null)
			{
				return val;
			}
		}
		return null;
	}

	/// <summary>
	/// Records the starting value that Slider_PreviewMouseUp compares against.
	/// </summary>
	private void DisplacementSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
	{
		Slider slider = sender as Slider;
		m_GeneralValue = slider.Value;
	}

	private void Curve_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		try
		{
			// Covers calls made before DisplacementSlider has been assigned. Any exception from
			// the script or the refresh is swallowed.
			if (DisplacementSlider != null)
			{
				double value = DisplacementSlider.Value;
				EnhanceDetail(value, Settings.Default.TweakingCurve);
				UpdateSliders(value);
				CommonFunctions.UpdatePreviewerFromActiveDocument("height", parallax: false);
			}
		}
		catch (Exception)
		{
		}
	}
}
