using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace BusLink2.View
{
    /// <summary>
    /// Slider with a visible default-value
    /// </summary>
    public partial class DefaultSlider : UserControl
    {
        private int m_defaultValue;
        private int m_value;
        private double m_displayedDefaultValue;
        private string m_suffix;

         //event fired when the slider value is changed
        public event Action ValueChanged;

        /// <summary>
        /// Gets or sets the maximum value for the control.
        /// </summary>
        public int Maximum { get => (int)slider.Maximum; set { if (Value > value) { Value = value; } slider.Maximum = value; updateThumb(); updateDefaultThumb(); } }
        /// <summary>
        /// Gets or sets the minimum value for the control.
        /// </summary>
        public int Minimum { get => (int)slider.Minimum; set { if (Value < value) { Value = value; } slider.Minimum = value; updateThumb(); updateDefaultThumb(); } }
        /// <summary>
        /// Gets or sets the value of the slider.
        /// </summary>
        public int Value
        {
            get => m_value;
            set
            {
                
                // Clamping against the slider's current bounds keeps m_value equal to what the WPF
                // slider will hold, since the slider coerces out-of-range values itself.
                if (value > Maximum)
                {
                    value = Maximum;
                }
                else if (value < Minimum)
                {
                    value = Minimum;
                }
                m_value = value;
                
                // Assigning slider.Value raises onValueChanged only when the value actually
                // differs, so an unchanged value fires no ValueChanged event.
                slider.Value = value;

            }
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        public int DefaultValue
        {
            get => m_defaultValue;
            set { m_defaultValue = value; updateDefaultThumb(); }
        }
        /// <summary>
        /// Gets or sets the default value, that is displayed above the slider.
        /// </summary>
        public double DisplayedDefaultValue
        {
            get => m_displayedDefaultValue;
            set
            {
                m_displayedDefaultValue = value;
                // Rounding uses DecimalPlaces as it stands at this moment; changing DecimalPlaces
                // afterwards does not refresh the label until this setter or Suffix runs again.
                label_defaultValue.Content = Math.Round(value, (int)DecimalPlaces).ToString() + " " + Suffix;
            }
        }
        /// <summary>
        /// Gets or sets the decimal places.
        /// </summary>
        public uint DecimalPlaces { get; set; }
        /// <summary>
        /// Gets or sets the suffix.
        /// </summary>
        public string Suffix
        {
            get => m_suffix;
            set
            {
                m_suffix = value;
                // Reassigning the same value re-runs the setter so the label picks up the new
                // suffix.
                DisplayedDefaultValue = DisplayedDefaultValue;
            }
        }
        /// <summary>
        /// Gets or sets the large change.
        /// </summary>
        public int LargeChange { get => (int)slider.LargeChange; set => slider.LargeChange = value; }
        /// <summary>
        /// Gets or sets the small change.
        /// </summary>
        public int SmallChange { get => (int)slider.SmallChange; set => slider.SmallChange = value; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultSlider"/> class.
        /// </summary>
        public DefaultSlider()
        {
            InitializeComponent();
        }

         // Updates the both thumbs, when the control is resized
        private void onSizeChanged(object sender, SizeChangedEventArgs e)
        {
            updateThumb();
            updateDefaultThumb();
        }

        private void onValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Truncates toward zero, so a fractional slider position like 12.7 becomes 12 and -3.4
            // becomes -3.
            m_value = (int)slider.Value;
            updateThumb();
            ValueChanged?.Invoke();
        }

        /// <summary>
        /// Highlights the default-thumb while the mouse hovers above it
        /// </summary>
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            Point pos = e.MouseDevice.GetPosition(this);
            // The hit test excludes the area covered by the main thumb, so when both thumbs
            // overlap the main one wins and the default stays unhighlighted.
            if(isWithin(pos, defaultThumb) && !isWithin(pos, thumb))
            {
                defaultThumb.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#0061A9");
                label_defaultValue.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#0061A9");
            }
            else
            {
                defaultThumb.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFE5E5E5");
                label_defaultValue.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF7C7C7C");
            }
        }
        /// <summary>
        /// reverts the changes to default, if default-thumb is clicked, works similar to double click
        /// </summary>
        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point pos = e.MouseDevice.GetPosition(this);
            if(isWithin(pos, defaultThumb) && !isWithin(pos, thumb))
            {
                Value = DefaultValue;
                // Marking the event handled stops the inner Slider from also processing the click
                // and jumping to the cursor position.
                e.Handled = true;
            }
        }
        /// <summary>
        /// When the control uses the mousewheel to change the Value
        /// </summary>
        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int sign = e.Delta > 0 ? 1 : -1;
            // The wheel moves one LargeChange per notch regardless of Delta magnitude; with
            // LargeChange 0 the wheel does nothing.
            int newValue = this.Value + sign * this.LargeChange;

            if (newValue < Minimum)
            {
                this.Value = Minimum;
            }
            else if (newValue > Maximum)
            {
                this.Value = Maximum;
            }
            else
            {
                this.Value = newValue;
            }
        }

        //updates the default-value thumb to the right position
        private void updateDefaultThumb()
        {
            double defaultValue = m_defaultValue;

            // A default outside the current range hides both thumb and label rather than drawing
            // it off the track.
            if (defaultValue > slider.Maximum || defaultValue < slider.Minimum)
            {
                defaultThumb.Visibility = Visibility.Hidden;
                label_defaultValue.Visibility = Visibility.Hidden;
            }
            else
            {
                defaultThumb.Visibility = Visibility.Visible;
                label_defaultValue.Visibility = Visibility.Visible;

                double max = slider.Maximum;
                double min = slider.Minimum;
                double range = max - min;
                // The 11 subtracted is the thumb height, so the top edge of the thumb travels from
                // 0 to ActualHeight - 11.
                double trackLength = this.ActualHeight - 11;
                double trackPerValue = trackLength / range;
                // Vertical slider, so larger values sit higher: with height 111, range 0..100 and
                // value 25, track is 100 and margin is 75.
                double margin = trackLength - ((defaultValue - min) * trackPerValue);

                // With Maximum equal to Minimum range is 0; trackLength / 0 gives infinity, and 0
                // * infinity yields NaN, so the old margin is kept.
                if (!double.IsNaN(margin)) //NaN when the range is empty
                {
                    defaultThumb.Margin = new Thickness(0, margin, 0, 0);
                }

                // The label is shifted 8 up from the thumb top so its text lines up with the
                // thumb.
                label_defaultValue.Margin = new Thickness(label_defaultValue.Margin.Left, defaultThumb.Margin.Top - 8, 0, -2);
            }
        }

        //updates the primary-value thumb to the right position
        private void updateThumb()
        {
            double value = m_value;
            double max = slider.Maximum;
            double min = slider.Minimum;
            double range = max - min;
            double trackLength = this.ActualHeight - 11;
            double trackPerValue = trackLength / range;
            // Same mapping as the default thumb, so both rectangles share one scale and overlap
            // exactly when values are equal.
            double margin = trackLength - ((value - min) * trackPerValue);

            if (!double.IsNaN(margin)) //NaN when the range is empty
            {
                thumb.Margin = new Thickness(0, margin, 0, 0);
            }
        }

         //returns weather or not the control contains the position
        private bool isWithin(Point pos, FrameworkElement control)
        {
            // Bounds are computed in this control's coordinates to match the mouse position taken
            // relative to this.
            Point topLeft = control.TransformToAncestor(this).Transform(new Point(0, 0));
            Point bottomRight = control.TransformToAncestor(this).Transform(new Point(control.ActualWidth, control.ActualHeight));
            // Strict comparisons make the border pixels count as outside.
            if (pos.X > topLeft.X && pos.Y > topLeft.Y && pos.X < bottomRight.X && pos.Y < bottomRight.Y)
                return true;
            return false;
        }

        /// <summary>
        /// Sets the thumb back to the default colors, when the mouse leaves the control
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            defaultThumb.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFE5E5E5");
            label_defaultValue.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF7C7C7C");
        } 
    }
}
