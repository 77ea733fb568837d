/*
 * Event handlers for the controls styled by this resource dictionary: sliders, text boxes, check
 * boxes and layer buttons in list boxes. Slider and text box edits are pushed to their bound
 * objects through UpdateBindingSource, which reads the source property by reflection, writes only
 * when the value differs, and then asks the source object to Render. Check boxes switch modes on
 * the NormalObject in their DataContext or refresh the "Normal" preview. Layer buttons make their
 * Layer active, and their context menus embed an editor view chosen by the layer's RootType.
 */
using Microsoft.CSharp.RuntimeBinder;
using NDO.AmbientOcclusion;
using NDO.Normal;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using UILibrary;

namespace NDO
{
    public partial class CustomStyles : ResourceDictionary
    {
        void SliderClicked(object sender, MouseButtonEventArgs e)
        {
            // Clicking the slider commits its current Value to the binding source, which
            // re-renders the source object if the value changed.
            UpdateBindingSource(sender as Slider, Slider.ValueProperty);
        }

        void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;

            // With Ctrl held, the step is chosen from the slider's range; for example, a range of
            // 999 fails the modulo-16 test, giving 10, then is multiplied to 100.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                double max = slider.Maximum;
                double min = slider.Minimum;
                double range = max - min;

                // A range of 250 gets 10 here but is then set to 8; a range of 16 gets 8 here but
                // is then set to 4.
                if (range % 16 == 0)
                {
                    slider.TickFrequency = 8;
                }
                else
                {
                    slider.TickFrequency = 10;
                }

                if (range == 999)
                {
                    slider.TickFrequency = slider.TickFrequency * 10;
                }
                else if (range == 250)
                {
                    slider.TickFrequency = 8;
                }
                else if (range == 16)
                {
                    slider.TickFrequency = 4;
                }
                else if (range == 10)
                {
                    slider.TickFrequency = .5;
                }

                // Shift is tested before Alt, so holding both doubles the step and never halves
                // it.
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    slider.TickFrequency = slider.TickFrequency * 2;
                }
                else if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                {
                    slider.TickFrequency = slider.TickFrequency / 2;
                }
            }
            else
            {
                // Without Ctrl, a maximum of 10 gives a step of 0.1, and the value is rounded to
                // one decimal by formatting and parsing it, so 3.14159 becomes 3.1.
                if (slider.Maximum == 10)
                {
                    slider.TickFrequency = .1;
                    slider.Value = double.Parse(string.Format("{0:0.0}", slider.Value));
                }
                else
                {
                    slider.TickFrequency = 1;
                }
            }
        }

        void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            UIElement obj = e.OriginalSource as UIElement;
            // Return is consumed and focus leaves the text box, which ends editing so that
            // lost-focus handling such as TextBoxLostFocus can commit the typed value.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                obj.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                obj.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
            }
        }

        void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // The text box is bound to a slider; its value is pushed through the slider's own
            // Value binding, and then the preview is refreshed.
            UpdateParentBindingSource(sender as TextBox, TextBox.TextProperty);
            CNormalCommon.UpdatePreviewerFromActiveDocument("Normal", false, false);
        }

        void ButtonCheckBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            NormalObject normalObject = checkBox.DataContext as NormalObject;
            // Check boxes are told apart by Name; any name other than "Sculpt" or "Zip" does
            // nothing.
            if (checkBox.Name == "Sculpt")
            {
                if (checkBox.IsChecked.Value)
                {
                    normalObject.EnterSculptMode();
                    // The executable is started from the application path before the paintbrush
                    // tool is selected.
                    Process.Start(UILibrary.EvvezoPSWrapper.App.Path + "/Photoshop.exe");
                    PhotoshopCustomFunctions.SelectTool("paintbrushTool");
                }
                else
                {
                    normalObject.ExitSculptMode();
                    // Leaving sculpt mode replaces the main window's DataContext with a new Layer;
                    // the preview is refreshed in both branches.
                    CWindowFunctions.mainWindow.DataContext = new Layer(false);
                }
                CommonFunctions.UpdatePreviewerFromActiveDocument("Normal", true);
            }
            else if (checkBox.Name == "Zip")
            {
                if (checkBox.IsChecked.Value)
                {
                    normalObject.EnterZipMode();
                }
                else
                {
                    normalObject.ExitZipMode();
                }
            }
        }

        private void ListBoxItemButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            Layer layer = button.DataContext as Layer;
            // The layer is made active before ReloadUI runs, so the reload reflects the clicked
            // layer.
            layer.MakeActive();
            CWindowFunctions.ReloadUI();
        }

        /// <summary>
        /// Expects the element's binding to have a Slider as its DataItem; if it is not a Slider,
        /// null is passed on.
        /// </summary>
        void UpdateParentBindingSource(dynamic _uiElement, DependencyProperty _property)
        {
            Slider element = _uiElement.GetBindingExpression(_property).DataItem as Slider;
            UpdateBindingSource(element, Slider.ValueProperty);
        }

        /// <summary>
        /// The element must have a binding on the property. Nothing is written if the source value
        /// is null, or if the two values print the same: 0.5 against 0.5 does nothing, while 0.5
        /// against 0.6 updates the source.
        /// </summary>
        void UpdateBindingSource(dynamic _uiElement, DependencyProperty _property)
        {
            BindingExpression bindingExpression = _uiElement.GetBindingExpression(_property);
            object objectValue = GetBindingValue(bindingExpression, out dynamic sourceObject);
            object objectValue2 = _uiElement.GetValue(_property);
            if (objectValue != null && objectValue2.ToString() != objectValue.ToString())
            {
                bindingExpression.UpdateSource();
                string path = bindingExpression.ParentBinding.Path.Path;
                // Opacity, FillOpacity and ZFactor changes are written without calling Render. For
                // other paths, Render is called dynamically, and any exception it throws is
                // ignored.
                if (path != "Opacity" && path != "FillOpacity" && path != "ZFactor")
                {
                    try
                    {
                        sourceObject.Render();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        object GetBindingValue(BindingExpression _bindingExpression, out dynamic _sourceObject)
        {
            _sourceObject = _bindingExpression.DataItem;
            Type type = _sourceObject.GetType();
            string path = _bindingExpression.ParentBinding.Path.Path;
            // Only a single property name resolves here; a dotted path such as "A.B" returns no
            // PropertyInfo, GetValue then throws, and the catch returns null.
            PropertyInfo property = type.GetProperty(path);
            try
            {
                return property.GetValue(_sourceObject, null);
            }
            catch (Exception)
            {
                return null;
            }
        }

        void CheckBoxClick(object sender, RoutedEventArgs e)
        {
            CNormalCommon.UpdatePreviewerFromActiveDocument("Normal", false, false);
            // Marking the event handled stops the click from reaching outer handlers.
            e.Handled = true;
        }

        private void ListBoxButtonContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Button target = sender as Button;
            Layer contextObject = target.DataContext as Layer;

            // The document's active layer is saved so it can be put back after the menu is built.
            dynamic activeDocument = UILibrary.EvvezoPSWrapper.App.ActiveDocument;
            dynamic activeLayer = activeDocument.ActiveLayer;

            // After MakeActive, ActiveLayer is read again below, so each view is built from the
            // layer that is active at that point.
            contextObject.MakeActive();
            ContextMenu contextMenu = target.ContextMenu;
            // The menu is rebuilt from nothing on every opening.
            contextMenu.Items.Clear();
            contextMenu.Visibility = System.Windows.Visibility.Visible;
            MenuItem menuItem = new MenuItem();
            menuItem.StaysOpenOnClick = true;
            menuItem.MaxHeight = 320;
            menuItem.MinWidth = 256;
            switch (contextObject.RootType)
            {
                default:
                    // Root types with no editor hide the menu instead of showing it empty.
                    contextMenu.Visibility = System.Windows.Visibility.Hidden;
                    break;

                case ERootType.Normal:
                case ERootType.Surface:
                case ERootType.Rough:
                case ERootType.Metalness:
                case ERootType.Height:
                case ERootType.Displacement:
                case ERootType.Translucency:
                case ERootType.Scatter:
                case ERootType.Data:
                    {
                        NormalView normalView = new NormalView(new NormalObject(activeDocument.ActiveLayer));
                        normalView.Dropdowns.Visibility = System.Windows.Visibility.Collapsed;
                        normalView.ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        menuItem.Header = normalView;
                        menuItem.Margin = new Thickness(0, 8, 8, 0);
                        contextMenu.Items.Add(menuItem);
                    }
                    break;

                case ERootType.AO:
                    {
                        AmbientOcclusionView ambientOcclusionView = new AmbientOcclusionView(new AmbientOcclusionObject(activeDocument.ActiveLayer));
                        menuItem.Header = ambientOcclusionView;
                        contextMenu.Items.Add(menuItem);
                    }
                    break;

                case ERootType.Uber:
                case ERootType.UberDisp:
                case ERootType.Complex:
                case ERootType.ComplexDisp:
                case ERootType.SSS:
                    {
                        // Layer-set types show a fresh ObservableLayerSet styled by the window
                        // resource "LayerListBoxItemFixedHeight"; FindResource throws if that key
                        // cannot be found.
                        LayerSetView layerSetView = new LayerSetView();
                        (layerSetView.LayoutRoot as ItemsControl).ItemsSource = new ObservableLayerSet();
                        Window window = Window.GetWindow(target);
                        (layerSetView.LayoutRoot as ItemsControl).ItemContainerStyle = (System.Windows.Style)window.FindResource("LayerListBoxItemFixedHeight");
                        menuItem.Header = layerSetView;
                        menuItem.Margin = new Thickness(0, 8, 0, 8);
                        contextMenu.Items.Add(menuItem);
                    }
                    break;
            }

            // Restoring the saved layer keeps opening a context menu from changing which layer the
            // user had active.
            activeDocument.ActiveLayer = activeLayer;
        }
    }
}
