// Stand-in for OxyPlot.Wpf, which no registry here serves for this framework. PlotView is a
// plain control that holds the model (the WPF renderer is not rebuilt); the exporters hand on
// to OxyPlot.SkiaSharp (PNG) and OxyPlot.Core (SVG).
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public void ResetAllAxes()
        {
            Model?.ResetAllAxes();
            Model?.InvalidatePlot(false);
        }
    }

    public class PngExporter
    {
        public int Width { get; set; } = 600;
        public int Height { get; set; } = 400;
        /// <summary>Dots per inch.</summary>
        public double Resolution { get; set; } = 96;

        public void Export(IPlotModel model, Stream stream)
        {
            var exporter = new OxyPlot.SkiaSharp.PngExporter
            {
                Width = Width, Height = Height, Dpi = (float)Resolution, UseTextShaping = false
            };
            exporter.Export(model, stream);
        }
    }

    public class SvgExporter
    {
        public double Width { get; set; } = 600;
        public double Height { get; set; } = 400;

        public void Export(IPlotModel model, Stream stream)
        {
            new OxyPlot.SvgExporter { Width = Width, Height = Height }.Export(model, stream);
        }
    }
}
