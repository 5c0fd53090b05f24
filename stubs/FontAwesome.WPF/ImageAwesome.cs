// Stand-in for the FontAwesome.WPF package, which this machine's NuGet does not serve. It holds only what
// UpdateLib's UpdateProgress.xaml uses: an ImageAwesome that draws a plain spinner and turns it while Spin is true.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    /// <summary>
    /// Only Spinner exists in this stub, while the FontAwesome.WPF enum names many icons.
    /// </summary>
    public enum FontAwesomeIcon
    {
        Spinner
    }

    public class ImageAwesome : Viewbox
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(FontAwesomeIcon), typeof(ImageAwesome));

        public static readonly DependencyProperty SpinProperty =
            DependencyProperty.Register(nameof(Spin), typeof(bool), typeof(ImageAwesome), new PropertyMetadata(false, OnSpinChanged));

        public ImageAwesome()
        {
            // A gray dashed ring is drawn whatever Icon holds, whereas FontAwesome.WPF draws the
            // glyph of the chosen icon.
            Child = new Ellipse
            {
                Width = 32,
                Height = 32,
                Stroke = Brushes.Gray,
                StrokeThickness = 4,
                StrokeDashArray = new DoubleCollection { 3, 2 }
            };
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = new RotateTransform();
        }

        public FontAwesomeIcon Icon
        {
            get => (FontAwesomeIcon)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public bool Spin
        {
            get => (bool)GetValue(SpinProperty);
            set => SetValue(SpinProperty, value);
        }

        private static void OnSpinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var turn = (bool)e.NewValue
                ? new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever }
                : null;
            ((ImageAwesome)d).RenderTransform.BeginAnimation(RotateTransform.AngleProperty, turn);
        }
    }
}
