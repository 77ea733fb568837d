/*
 * Adds an attached bool property for a Slider: once set to true, moving the mouse with the left
 * button held raises a fresh PreviewMouseLeftButtonDown on the slider at each move, so the slider
 * reacts as if clicked again at the pointer.
 */
namespace NDO
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class SliderTools : DependencyObject
    {
        /// <summary>
        /// The callback casts to Slider, so attaching to any other element throws. Only a change to
        /// true acts; the handler is never removed, and each change to true adds another one.
        /// </summary>
        public static readonly DependencyProperty MoveToPointOnDragProperty = DependencyProperty.RegisterAttached("MoveToPointOnDrag", typeof(bool), typeof(SliderTools), new PropertyMetadata { PropertyChangedCallback = delegate (DependencyObject obj, DependencyPropertyChangedEventArgs changeEvent) {
            Slider dragger = (Slider) obj;
            if ((bool) changeEvent.NewValue)
            {
                dragger.MouseMove += delegate (object obj2, MouseEventArgs mouseEvent) {
                    if (mouseEvent.LeftButton == MouseButtonState.Pressed)
                    {
                        // Copies device, timestamp and source from the move event, so the slider
                        // handles it as a left-button press at the current pointer position.
                        dragger.RaiseEvent(new MouseButtonEventArgs(mouseEvent.MouseDevice, mouseEvent.Timestamp, MouseButton.Left) { 
                            RoutedEvent = UIElement.PreviewMouseLeftButtonDownEvent, 
                            Source = mouseEvent.Source 
                        });
                    }
                };
            }
        } });

        /// <summary>
        /// Standard accessor pair that lets XAML set SliderTools.MoveToPointOnDrag on an element.
        /// </summary>
        public static bool GetMoveToPointOnDrag(DependencyObject obj) =>
         (bool) obj.GetValue(MoveToPointOnDragProperty);
        public static void SetMoveToPointOnDrag(DependencyObject obj, bool value)
        {
            obj.SetValue(MoveToPointOnDragProperty, value);
        }
    }
}
