/*
 * Fades a UI element's opacity from one value to another over a number of milliseconds, with a
 * storyboard started on the given window. When the global switch is off, it sets the final opacity
 * at once.
 */
namespace NDO
{
    using System;
    using System.Windows;
    using System.Windows.Media.Animation;

    public class FadeObject
    {
        /// <summary>
        /// Public and static, so one setting applies to every caller; false makes every fade
        /// instantaneous.
        /// </summary>
        public static bool m_AnimateTransparency = true;
        public static void Fade(Window Window, UIElement UIElement, double From, double To, int Time)
        {
            if (m_AnimateTransparency)
            {
                Storyboard target = new Storyboard();
                // Time is in milliseconds; 500 gives a half-second fade.
                TimeSpan duration = new TimeSpan(0, 0, 0, 0, Time);
                DoubleAnimation animation = new DoubleAnimation();
                animation.From = new double?(From);
                animation.To = new double?(To);
                animation.Duration = new Duration(duration);
                Storyboard.SetTarget(animation, UIElement);
                Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
                target.Children.Add(animation);
                // With the default fill behaviour, the animation holds Opacity at To when it ends,
                // overriding later local values of that property.
                target.Begin(Window);
            }
            else
            {
                UIElement.Opacity = To;
            }
        }
    }
}
