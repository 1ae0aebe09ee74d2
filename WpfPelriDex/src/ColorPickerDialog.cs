/*
 * Builds a modal colour picker in code: a preview rectangle, three 0–255 sliders for red, green
 * and blue, and OK and Cancel buttons. Setting StartingColor moves the sliders and the preview.
 * Each slider change rebuilds SelectedColor from all three sliders, keeping the current alpha, and
 * repaints the preview. OK sets DialogResult to true, which closes the modal window; Cancel closes
 * it with false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ColorPickerControl
{
    /// <summary>
    /// Modal dialog with one slider per colour channel and a preview. ShowDialog returns true on OK;
    /// SelectedColor then holds the chosen colour, with the alpha of StartingColor.
    /// </summary>
    public class ColorPickerDialog : Window
    {
        private Slider _redSlider = new Slider();
        private Slider _greenSlider = new Slider();
        private Slider _blueSlider = new Slider();
        private Rectangle _preview = new Rectangle();
        private Color _startingColor = Colors.Black;
        /// <summary>
        /// Alpha comes only from here or from StartingColor, so without StartingColor the result is
        /// opaque.
        /// </summary>
        private Color _selectedColor = Colors.Black;

        public ColorPickerDialog()
        {
            Title = "Color";
            Width = 300;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            StackPanel panel = new StackPanel() { Margin = new Thickness(8) };
            _preview.Height = 40;
            _preview.Margin = new Thickness(0, 0, 0, 8);
            panel.Children.Add(_preview);

            foreach (Slider slider in new Slider[] { _redSlider, _greenSlider, _blueSlider })
            {
                slider.Minimum = 0;
                slider.Maximum = 255;
                slider.SmallChange = 1;
                // A tick frequency of 1 with snapping keeps slider values whole, so the byte casts
                // in Slider_ValueChanged see integers from 0 to 255.
                slider.IsSnapToTickEnabled = true;
                slider.TickFrequency = 1;
                slider.Margin = new Thickness(0, 4, 0, 4);
                slider.ValueChanged += Slider_ValueChanged;
                panel.Children.Add(slider);
            }

            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button okButton = new Button() { Content = "OK", Width = 75, Margin = new Thickness(4), IsDefault = true };
            okButton.Click += (sender, e) => { DialogResult = true; };
            Button cancelButton = new Button() { Content = "Cancel", Width = 75, Margin = new Thickness(4), IsCancel = true };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);
            panel.Children.Add(buttons);

            Content = panel;
        }

        public Color StartingColor
        {
            get { return _startingColor; }
            set
            {
                _startingColor = value;
                // This is set before the sliders because each slider change rebuilds the colour
                // from it. For example, from black to A=128, R=10, G=20, B=30 the colour passes
                // through (128,10,0,0) and ends at (128,10,20,30).
                _selectedColor = value;
                _redSlider.Value = value.R;
                _greenSlider.Value = value.G;
                _blueSlider.Value = value.B;
                _preview.Fill = new SolidColorBrush(value);
            }
        }

        public Color SelectedColor
        {
            get { return _selectedColor; }
        }

        void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Reads all three sliders, not only the sender, so any one change yields the full
            // colour.
            _selectedColor = Color.FromArgb(_selectedColor.A, (byte)_redSlider.Value, (byte)_greenSlider.Value, (byte)_blueSlider.Value);
            _preview.Fill = new SolidColorBrush(_selectedColor);
        }
    }
}
