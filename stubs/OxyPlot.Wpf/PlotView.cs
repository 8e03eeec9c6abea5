// Stand-in for OxyPlot.Wpf (PlotView control): holds its PlotModel and attaches to it as its IPlotView; draws nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView),
            new PropertyMetadata(null, (d, e) => ((PlotView)d).OnModelChanged((IPlotModel)e.OldValue, (IPlotModel)e.NewValue)));

        private IController _controller;

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public PlotModel ActualModel => Model;

        Model IView.ActualModel => Model;

        public IController ActualController => _controller ?? (_controller = new PlotController());

        public OxyRect ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);

        /// <summary>Updates the model as a render pass would (axes, series data); nothing is drawn.</summary>
        public void InvalidatePlot(bool updateData = true)
        {
            IPlotModel model = ActualModel;
            if (model != null)
            {
                lock (ActualModel.SyncRoot)
                {
                    model.Update(updateData);
                }
            }
        }

        public void SetClipboardText(string text) => Clipboard.SetText(text);

        // Tracker, zoom rectangle and cursor are drawn by a renderer; this one draws nothing.
        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void HideTracker()
        {
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }

        public void HideZoomRectangle()
        {
        }

        public void SetCursorType(CursorType cursorType)
        {
        }

        // A model serves one view at a time: the old model is released and the new one attached
        // (OxyPlot refuses a model already attached to another view).
        private void OnModelChanged(IPlotModel oldModel, IPlotModel newModel)
        {
            oldModel?.AttachPlotView(null);
            newModel?.AttachPlotView(this);
            InvalidatePlot();
        }
    }
}
