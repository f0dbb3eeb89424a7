/*
 * Fades an element in or out from XAML through the attached DoFade flag: true calls
 * Utilities.FadeIn and false calls Utilities.FadeOut. The callback runs only when the value
 * changes, so setting the same value again repeats no fade.
 */
namespace WpfMvvmCore.Behaviours
{
    using System.Windows;
    using Common;

    public class FadeBehaviour
    {
        public static readonly DependencyProperty DoFadeProperty =
            DependencyProperty.RegisterAttached(
                "DoFade",
                typeof(bool),
                typeof(FadeBehaviour),
                new PropertyMetadata(new PropertyChangedCallback(DoFadeChanged)));

        public static void SetDoFade(DependencyObject d, bool value)
        {
            d.SetValue(DoFadeProperty, value);
        }

        private static void DoFadeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var result = (bool)e.NewValue;

            if (result)
                Utilities.FadeIn(d as FrameworkElement);
            else
                Utilities.FadeOut(d as FrameworkElement);
        }
    }
}
