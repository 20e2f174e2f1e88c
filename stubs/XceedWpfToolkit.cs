// Stand-in for Xceed.Wpf.Toolkit (Extended WPF Toolkit), which no registry here serves.
// Only the members BusLink2 calls: DoubleUpDown (a text box that holds a nullable double and
// turns text into the value and back through two virtual methods) and WatermarkTextBox.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class DoubleUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(DoubleUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DoubleUpDown)d).OnValueChanged()));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(DoubleUpDown),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DoubleUpDown)d).OnTextChanged((string)e.NewValue)));

        private bool _syncing;
        private readonly TextBox _textBox = new TextBox();

        public DoubleUpDown()
        {
            // With no template only the bare text box shows; the toolkit's DoubleUpDown draws
            // spinner buttons that step the value, and it clamps to a minimum and maximum, none of
            // which this stub does.
            Template = null;
            _textBox.LostFocus += (s, e) => Text = _textBox.Text;
            AddVisualChild(_textBox);
            AddLogicalChild(_textBox);
        }

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>The text the box shows.</summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentCulture;

        protected virtual double? ConvertTextToValue(string text)
        {
            return double.TryParse(text, NumberStyles.Any, CultureInfo, out double v) ? v : (double?)null;
        }

        protected virtual string ConvertValueToText()
        {
            return Value.HasValue ? Value.Value.ToString(CultureInfo) : "";
        }

        private void OnValueChanged()
        {
            if (_syncing) return;
            _syncing = true;
            Text = ConvertValueToText();
            _textBox.Text = Text;
            _syncing = false;
        }

        private void OnTextChanged(string text)
        {
            if (_syncing) return;
            _syncing = true;
            Value = ConvertTextToValue(text);
            _syncing = false;
            OnValueChanged();
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _textBox;

        protected override Size MeasureOverride(Size constraint)
        {
            _textBox.Measure(constraint);
            return _textBox.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _textBox.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }

    /// <summary>A text box with a hint; the stand-in shows the hint as its tool tip.</summary>
    public class WatermarkTextBox : TextBox
    {
        public object Watermark
        {
            get => ToolTip;
            set => ToolTip = value;
        }
    }
}
