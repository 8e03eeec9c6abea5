// Stand-in for OxyPlot.Wpf (PlotView control): holds its PlotModel and attaches to it as its IPlotView; draws nothing.
// It lays the model out at the control's size through a render context that measures and draws nothing (so the
// axes get their screen transforms), and hands the control's mouse and key input to its controller.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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

                Render();
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Render();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (!e.Handled)
            {
                Focus();
                CaptureMouse();
                e.Handled = ActualController.HandleMouseDown(this, new OxyMouseDownEventArgs
                {
                    ChangedButton = (OxyMouseButton)Enum.Parse(typeof(OxyMouseButton), e.ChangedButton.ToString()),
                    ClickCount = e.ClickCount,
                    Position = Position(e),
                    ModifierKeys = Modifiers()
                });
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!e.Handled)
            {
                e.Handled = ActualController.HandleMouseMove(this, new OxyMouseEventArgs { Position = Position(e), ModifierKeys = Modifiers() });
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (!e.Handled)
            {
                ReleaseMouseCapture();
                e.Handled = ActualController.HandleMouseUp(this, new OxyMouseEventArgs { Position = Position(e), ModifierKeys = Modifiers() });
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled)
            {
                e.Handled = ActualController.HandleKeyDown(this, new OxyKeyEventArgs
                {
                    Key = Enum.TryParse(e.Key.ToString(), out OxyKey key) ? key : OxyKey.Unknown,
                    ModifierKeys = Modifiers()
                });
            }
        }

        private static OxyModifierKeys Modifiers() => (OxyModifierKeys)Enum.Parse(typeof(OxyModifierKeys), Keyboard.Modifiers.ToString());

        private ScreenPoint Position(MouseEventArgs e)
        {
            var point = e.GetPosition(this);
            return new ScreenPoint(point.X, point.Y);
        }

        // Lays the model out at the control's size, as a render pass does; nothing is drawn.
        private void Render()
        {
            IPlotModel model = ActualModel;
            if (model != null && ActualWidth > 0 && ActualHeight > 0)
            {
                lock (ActualModel.SyncRoot)
                {
                    model.Render(new NothingRenderContext(), ActualWidth, ActualHeight);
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

        private sealed class NothingRenderContext : RenderContextBase
        {
            public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
            {
            }

            public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
            {
            }

            public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotation,
                OxyPlot.HorizontalAlignment halign, OxyPlot.VerticalAlignment valign, OxySize? maxSize)
            {
            }

            public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight) => OxySize.Empty;
        }
    }
}
