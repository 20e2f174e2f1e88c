// Stand-in for OxyPlot.Wpf, which no registry here serves for this framework. PlotView is a
// plain control that holds the model, attaches itself to it and updates it on every
// InvalidatePlot, but draws nothing (the WPF renderer is not rebuilt); the exporters hand on
// to OxyPlot.SkiaSharp (PNG) and OxyPlot.Core (SVG).
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null, ModelChanged));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        // Kept outside the dependency property, which only the window's thread may read, because
        // the chart updater invalidates the plot from its own thread.
        private volatile PlotModel actualModel;

        private static void ModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IPlotModel)e.OldValue)?.AttachPlotView(null);
            ((IPlotModel)e.NewValue)?.AttachPlotView((PlotView)d);
            ((PlotView)d).actualModel = (PlotModel)e.NewValue;
            ((PlotView)d).InvalidatePlot(true);
        }

        /// <summary>Updates the model, as the real view does before it draws.</summary>
        public void InvalidatePlot(bool updateData = true)
        {
            PlotModel model = actualModel;
            if (model == null)
                return;
            lock (model.SyncRoot)
                ((IPlotModel)model).Update(updateData);
        }

        public PlotModel ActualModel => actualModel;
        Model IView.ActualModel => actualModel;
        public IController ActualController => null;
        public OxyRect ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);
        public void SetCursorType(CursorType cursorType) { }
        public void HideZoomRectangle() { }
        public void ShowZoomRectangle(OxyRect rectangle) { }
        public void HideTracker() { }
        public void ShowTracker(TrackerHitResult trackerHitResult) { }
        public void SetClipboardText(string text) { }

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
