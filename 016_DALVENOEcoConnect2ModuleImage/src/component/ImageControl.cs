/*
 * Displays two overlaid images, A and B, whose visibility follows the OpacityA and OpacityB
 * properties and can be cross-faded by storyboards that raise TxFinished when done. A
 * ScaleTransform used as the container's LayoutTransform scales the content by Zoom inside a
 * ScrollViewer. LeftOffset and TopOffset mirror the viewer's scroll position in both directions,
 * and ZoomCenter is the unscaled content point that PerformZoom keeps fixed on screen. A thumbnail
 * shows the image with a rectangle that tracks the visible viewport, and UpdateThumbViewport
 * re-runs after zoom and scroll changes. Container mouse input goes to click and drag handler
 * objects chosen by PanMode, ZoomInMode and ZoomOutMode, while thumbnail input goes to fixed thumb
 * handlers. Many public methods use template part fields without checks, so OnApplyTemplate must
 * have run first.
 */
using DALVENO.EcoConnect2.Module.Image.Helper;
using DALVENO.EcoConnect2.Module.Image.Model2;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace DALVENO.EcoConnect2.Module.Image.component
{
    /// <summary>
    /// PART_Container, PART_ScrollViewer and PART_ThumbGrid are dereferenced right away in
    /// OnApplyTemplate to attach events, so a template lacking them fails there. The other parts
    /// are used later, only by the methods that need them.
    /// </summary>
    [TemplatePart(Name = "PART_Container", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_ImageA", Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = "PART_ImageB", Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_ThumbBorder", Type = typeof(Border))]
    [TemplatePart(Name = "PART_ThumbGrid", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_ThumbImage", Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = "PART_ThumbRect", Type = typeof(Rectangle))]
    [TemplatePart(Name = "PART_OuterGrid", Type = typeof(Grid))]
    public class ImageControl : Control
    {
        /// <summary>
        /// Handler instances for the mouse modes. The mode callbacks copy one of them into
        /// _mouseDragHandler and _mouseClickHandler, so the same instances are reused across mode
        /// switches.
        /// </summary>
        private readonly ZoomInMouseClickHandler _zoomInMouseClickHandler = new ZoomInMouseClickHandler();
        private readonly ZoomOutMouseClickHandler _zoomOutMouseClickHandler = new ZoomOutMouseClickHandler();
        private readonly PanMouseDragHandler _panDragHandler = new PanMouseDragHandler();
        private readonly ZoomInMouseDragHandler _zoomInDragHandler = new ZoomInMouseDragHandler();
        /// <summary>
        /// The current drag handler for the container. It starts as its own pan handler because
        /// OnPanModeChanged does not run for PanMode's default of true. Setting PanMode later
        /// switches it to _panDragHandler, and ZoomOutMode sets it to null, which turns off
        /// dragging.
        /// </summary>
        private IMouseDragHandler _mouseDragHandler = new PanMouseDragHandler();
        /// <summary>
        /// The thumbnail handlers are fixed and do not change with the mouse mode.
        /// </summary>
        private readonly IMouseClickHandler _thumbMouseClickHandler = new ThumbClickHandler();
        private readonly IMouseDragHandler _thumbMouseDragHandler = new ThumbDragHandler();

        private System.Windows.Controls.Image _imageA;
        private System.Windows.Controls.Image _imageB;
        private Grid _container;
        private ScrollViewer _scrollViewer;
        private ScaleTransform _scaleTransform;
        /// <summary>
        /// Start point of the current drag, shared by the container and thumbnail drag paths.
        /// Container drags store it relative to the control, thumbnail drags relative to the thumb
        /// image.
        /// </summary>
        private Point _initialDragPosition;
        private Border _thumbBorder;
        private Grid _thumbGrid;
        private System.Windows.Controls.Image _thumbImage;
        private Rectangle _thumbRect;

        private Grid _outerGrid;


        /// <summary>
        /// Bitmaps decoded from the image models. They are kept here so that a model set before the
        /// template exists can still be shown once UpdateImageState runs in OnApplyTemplate.
        /// </summary>
        private BitmapImage _bmiA;
        private BitmapImage _bmiB;

        /// <summary>
        /// Setting a model decodes its ImageData into a bitmap at once, in the change callback.
        /// </summary>
        public static readonly DependencyProperty ImageModelAProperty = DependencyProperty.Register("ImageModelA", typeof(ImageItemModel),
                                                                                                        typeof(ImageControl),
                                                                                                        new UIPropertyMetadata(null, OnImageModelAChanged));


        public static readonly DependencyProperty ImageModelBProperty = DependencyProperty.Register("ImageModelB", typeof(ImageItemModel),
                                                                                                        typeof(ImageControl),
                                                                                                        new UIPropertyMetadata(null, OnImageModelBChanged));

        /// <summary>
        /// OpacityA defaults to 1 and OpacityB to 0, so image A is shown at first.
        /// </summary>
        public static readonly DependencyProperty OpacityAProperty = DependencyProperty.Register("OpacityA", typeof(double), typeof(ImageControl),
                                                                                                new UIPropertyMetadata(1.0, OnOpacityAChanged));

        public static readonly DependencyProperty OpacityBProperty = DependencyProperty.Register("OpacityB", typeof(double), typeof(ImageControl),
                                                                                                new UIPropertyMetadata(0.0, OnOpacityBChanged));

        /// <summary>
        /// Zoom is the scale factor for the content. The value 0 means auto-fit: OnZoomChanged then
        /// calls FitContent, which replaces 0 with the fitting scale. Negative values are ignored
        /// by the zoom code.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(ImageControl), new FrameworkPropertyMetadata(1.0, OnZoomChanged));

        /// <summary>
        /// A point in unscaled content coordinates that PerformZoom keeps at the same place in the
        /// viewport while the scale changes.
        /// </summary>
        public static readonly DependencyProperty ZoomCenterProperty = DependencyProperty.Register("ZoomCenter", typeof(Point), typeof(ImageControl), new FrameworkPropertyMetadata(new Point(0.0, 0.0)));

        /// <summary>
        /// LeftOffset and TopOffset mirror the scroll viewer's offsets in scaled pixels. Setting
        /// them scrolls the viewer, and the viewer's ScrollChanged writes them back.
        /// </summary>
        public static readonly DependencyProperty LeftOffsetProperty = DependencyProperty.Register("LeftOffset", typeof(double), typeof(ImageControl), new FrameworkPropertyMetadata(0.0, OnLeftOffsetChanged));

        public static readonly DependencyProperty TopOffsetProperty = DependencyProperty.Register("TopOffset", typeof(double), typeof(ImageControl), new FrameworkPropertyMetadata(0.0, OnTopOffsetChanged));

        static ImageControl()
        {
            // Makes the control look up a default style keyed by its own type, and the template
            // with the PART_ elements comes from that style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageControl), new FrameworkPropertyMetadata(typeof(ImageControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _imageA = (System.Windows.Controls.Image)GetTemplateChild("PART_ImageA");
            _imageB = (System.Windows.Controls.Image)GetTemplateChild("PART_ImageB");
            _container = (Grid)GetTemplateChild("PART_Container");
            _scrollViewer = (ScrollViewer)GetTemplateChild("PART_ScrollViewer");
            _thumbBorder = (Border)GetTemplateChild("PART_ThumbBorder");
            _thumbGrid = (Grid)GetTemplateChild("PART_ThumbGrid");
            _thumbImage = (System.Windows.Controls.Image)GetTemplateChild("PART_ThumbImage");
            _thumbRect = (Rectangle)GetTemplateChild("PART_ThumbRect");
            _outerGrid = (Grid)GetTemplateChild("PART_OuterGrid");

            // Preview (tunnelling) handlers let the control act on wheel and button input before
            // the bubbling events that the ScrollViewer and inner elements respond to.
            _container.PreviewMouseWheel += ContainerOnPreviewMouseWheel;
            _scrollViewer.ScrollChanged += OnScrollViewerScrollChanged;
            _container.SizeChanged += ContainerSizeChangedHandler;
            _container.PreviewMouseLeftButtonDown += ContainerOnPreviewMouseLeftButtonDown;
            _container.PreviewMouseLeftButtonUp += ContainerOnPreviewMouseLeftButtonUp;
            _container.PreviewMouseMove += ContainerOnPreviewMouseMove;

            _thumbGrid.PreviewMouseLeftButtonDown += ThumbOnPreviewMouseLeftButtonDown;
            _thumbGrid.PreviewMouseLeftButtonUp += ThumbOnPreviewMouseLeftButtonUp;
            _thumbGrid.PreviewMouseMove += ThumbOnPreviewMouseMove;
            _thumbGrid.PreviewMouseWheel += ThumbOnPreviewMouseWheel;

            // The scale is a LayoutTransform, not a RenderTransform, so a larger Zoom enlarges the
            // container's layout size and with it the ScrollViewer's scrollable extent. Its origin
            // is 0,0, and PerformZoom keeps a point steady through the scroll offsets instead.
            var transformGroup = new TransformGroup();
            _scaleTransform = new ScaleTransform(1.0, 1.0, 0, 0);
            transformGroup.Children.Add(_scaleTransform);
            _container.LayoutTransform = transformGroup;

            // Applies any image models and opacities that were set before the template parts
            // existed.
            UpdateImageState();
        }

        /// <summary>
        /// Pushes the stored bitmaps and the opacity properties into the template images. Each
        /// image is skipped while its part is missing, and Source is reassigned only when it
        /// differs.
        /// </summary>
        private void UpdateImageState()
        {
            if (_imageA is not null)
            {
                if (_imageA.Source != _bmiA)
                {
                    _imageA.Source = _bmiA;
                }

                _imageA.Opacity = OpacityA;
            }

            if (_imageB is not null)
            {
                if (_imageB.Source != _bmiB)
                {
                    _imageB.Source = _bmiB;
                }
                _imageB.Opacity = OpacityB;
            }

        }

        public ImageItemModel ImageModelA
        {
            get { return (ImageItemModel)GetValue(ImageModelAProperty); }
            set { SetValue(ImageModelAProperty, value); }
        }

        private static void OnImageModelAChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ImageControl ic || ic.ImageModelA is null) return;
            // A null model returns early above, so clearing ImageModelA keeps the previous bitmap.
            // The decoded bitmap is stored even before the template exists.
            ic._bmiA = ImageHelper.BitmapImageFromByteArray(ic.ImageModelA.ImageData);

            if (ic._imageA is not null)
            {
                ic._imageA.Source = ic._bmiA;
                // The container is capped at the bitmap's size, so whichever of the two models was
                // set last decides the cap.
                ic._container.MaxHeight = ic._bmiA.Height;
                ic._container.MaxWidth = ic._bmiA.Width;
            }
        }
        public ImageItemModel ImageModelB
        {
            get { return (ImageItemModel)GetValue(ImageModelBProperty); }
            set { SetValue(ImageModelBProperty, value); }
        }

        private static void OnImageModelBChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ImageControl ic || ic.ImageModelB is null) return;
            // Mirrors OnImageModelAChanged for image B, including the container size cap.
            ic._bmiB = ImageHelper.BitmapImageFromByteArray(ic.ImageModelB.ImageData);

            if (ic._imageB is not null)
            {
                ic._imageB.Source = ic._bmiB;
                ic._container.MaxHeight = ic._bmiB.Height;
                ic._container.MaxWidth = ic._bmiB.Width;
            }
        }

        public double OpacityA
        {
            get { return (double)GetValue(OpacityAProperty); }
            set { SetValue(OpacityAProperty, value); }
        }

        /// <summary>
        /// Runs on each frame of a transition storyboard that animates OpacityA, which is how the
        /// fade reaches the image. Before the template exists, the value is applied later by
        /// UpdateImageState.
        /// </summary>
        private static void OnOpacityAChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageControl ic && ic._imageA is not null)
            {
                ic._imageA.Opacity = ic.OpacityA;
            }
        }
        public double OpacityB
        {
            get { return (double)GetValue(OpacityBProperty); }
            set { SetValue(OpacityBProperty, value); }
        }

        private static void OnOpacityBChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageControl ic && ic._imageB is not null)
            {
                ic._imageB.Opacity = ic.OpacityB;
            }
        }

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// The cast is unchecked because the property is registered only on this type. Before the
        /// template is applied there is no transform, so the change is ignored.
        /// </summary>
        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ic = (ImageControl)d;
            if (ic._scaleTransform is null)
                return;

            // Exactly 0 selects auto-fit. FitContent sets a positive Zoom, which re-enters this
            // callback and takes the PerformZoom branch. If the content has no size yet, Zoom
            // stays 0 and ContainerSizeChangedHandler retries later.
            if (ic.Zoom.Equals(0d))
            {
                ic.FitContent();
            }
            else if (ic.Zoom > 0)
            {
                ic.PerformZoom();
            }
            // Runs for every branch, including a negative Zoom that changes nothing else.
            ic.UpdateThumbViewport();
        }

        public Point ZoomCenter
        {
            get { return (Point)GetValue(ZoomCenterProperty); }
            set { SetValue(ZoomCenterProperty, value); }
        }

        public double LeftOffset
        {
            get { return (double)GetValue(LeftOffsetProperty); }
            set { SetValue(LeftOffsetProperty, value); }
        }

        private static void OnLeftOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ic = (ImageControl)d;
            if (ic._scrollViewer is null)
                return;
            // Skipping when the viewer already has this offset stops the loop in which
            // ScrollChanged writes the viewer's offset back into LeftOffset.
            if (ic._scrollViewer.HorizontalOffset.Equals(ic.LeftOffset))
                return;

            ic._scrollViewer.ScrollToHorizontalOffset(ic.LeftOffset);
            ic.UpdateThumbViewport();
        }

        public double TopOffset
        {
            get { return (double)GetValue(TopOffsetProperty); }
            set { SetValue(TopOffsetProperty, value); }
        }

        private static void OnTopOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ic = (ImageControl)d;
            if (ic._scrollViewer is null)
                return;
            // The same loop guard as in OnLeftOffsetChanged, for the vertical axis.
            if (ic._scrollViewer.VerticalOffset.Equals(ic.TopOffset))
                return;

            ic._scrollViewer.ScrollToVerticalOffset(ic.TopOffset);
            ic.UpdateThumbViewport();
        }

        /// <summary>
        /// The container's ActualWidth and ActualHeight exclude its LayoutTransform, so they are
        /// multiplied by Zoom here to get the scaled size.
        /// </summary>
        public Size ContentScaledSize => new(_container.ActualWidth * Zoom, _container.ActualHeight * Zoom);

        public Size ContentUnscaledSize => new(_container.ActualWidth, _container.ActualHeight);

        public double ScrollableWidth => _scrollViewer.ScrollableWidth;
        public double ScrollableHeight => _scrollViewer.ScrollableHeight;

        /// <summary>
        /// True only while Zoom is exactly 0, that is, while auto-fit is requested but has not yet
        /// produced a scale.
        /// </summary>
        public bool IsAutoFit => Zoom.Equals(0.0);

        /// <summary>
        /// Rescales around ZoomCenter. The first step measures how far that point sits from the
        /// viewport's top-left in screen pixels at the old scale, and the new offsets put it at the
        /// same distance at the new scale. Example: ZoomCenter.X 100, old scale 1 and LeftOffset 50
        /// give oldOffsetX 50. At Zoom 2, LeftOffset becomes 200 - 50 = 150, so the point is again
        /// 50 pixels from the left edge.
        /// </summary>
        private void PerformZoom()
        {
            // Returns when the transform already has this scale, so a repeated notification does
            // not move the view.
            if (_scaleTransform.ScaleX.Equals(Zoom))
                return;

            var oldOffsetX = ZoomCenter.X * _scaleTransform.ScaleX - LeftOffset;
            var oldOffsetY = ZoomCenter.Y * _scaleTransform.ScaleY - TopOffset;

            _scaleTransform.ScaleX = Zoom;
            _scaleTransform.ScaleY = Zoom;

            // These assignments run OnLeftOffsetChanged and OnTopOffsetChanged, which scroll the
            // viewer.
            LeftOffset = ZoomCenter.X * Zoom - oldOffsetX;
            TopOffset = ZoomCenter.Y * Zoom - oldOffsetY;

            UpdateThumbViewport();
        }

        /// <summary>
        /// Zooms at the pointer: ZoomCenter is set to the content point under the mouse before Zoom
        /// changes, so PerformZoom keeps that point under the pointer. The step size comes from
        /// ZoomHelper.CalculateZoomOffset for the current Zoom.
        /// </summary>
        private void ContainerOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var offset = ZoomHelper.CalculateZoomOffset(Zoom);
            ZoomCenter = GetUnscaledLocationAtMousePosition(e);

            if (e.Delta > 0)
                Zoom += offset;
            else
            {
                // Zooming out is skipped when the result would be 0 or less, because 0 would
                // switch to auto-fit.
                var newZoom = Zoom - offset;
                if (newZoom > 0)
                    Zoom = newZoom;
            }

            // Marking the wheel event handled keeps the ScrollViewer from also scrolling on it.
            e.Handled = true;
        }
        /// <summary>
        /// Refits only while auto-fit is still pending (Zoom 0), for example after FitContent found
        /// a zero-size container and returned without setting Zoom.
        /// </summary>
        private void ContainerSizeChangedHandler(object sender, SizeChangedEventArgs e)
        {
            if (IsAutoFit)
            {
                FitContent();
            }
        }

        /// <summary>
        /// Copies the viewer's actual offsets back, which may differ from the requested ones, and
        /// refreshes the thumbnail rectangle.
        /// </summary>
        private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            LeftOffset = e.HorizontalOffset;
            TopOffset = e.VerticalOffset;

            UpdateThumbViewport();
        }

        /// <summary>
        /// Converts a point in this control's coordinates to unscaled content coordinates by adding
        /// the scroll offset and dividing the sum by Zoom. Example: Zoom 2, LeftOffset 300 and X
        /// 100 give (100 + 300) / 2 = 200.
        /// </summary>
        public Point GetUnscaledLocationAtMousePosition(Point mousePosition)
        {
            var unscrolledOffsetX = LeftOffset;
            var unscrolledOffsetY = TopOffset;

            //мы можем располагать изображение по центру вьюпорта, если он шире либо выше изображения.
            //Это случается, когда загружено не самое большое изображение (например, когда мы переключаемся между кадрами 
            //и новый кадр имеет меньшие размеры
            //Пример: изображение имеет фиксированный размер 100, загружено 50, вьюпорт - 70

            var scaledSize = ContentScaledSize;
            if (scaledSize.Height < _scrollViewer.ViewportHeight)
            {
                // A viewport height of 70 and a scaled height of 50 give -10, so a pointer at Y 10
                // maps to content row 0.
                unscrolledOffsetY = -(_scrollViewer.ViewportHeight - scaledSize.Height) / 2;
            }

            if (scaledSize.Width < _scrollViewer.ViewportWidth)
            {
                unscrolledOffsetX = -(_scrollViewer.ViewportWidth - scaledSize.Width) / 2;
            }

            return new Point((mousePosition.X + unscrolledOffsetX) / Zoom, (mousePosition.Y + unscrolledOffsetY) / Zoom);
        }

        /// <summary>
        /// Overload for mouse events. The position is taken relative to the control itself, not to
        /// the container.
        /// </summary>
        public Point GetUnscaledLocationAtMousePosition(MouseEventArgs e)
        {
            Point ptContainer = e.GetPosition(this);

            return GetUnscaledLocationAtMousePosition(ptContainer);
        }


        private void ContainerOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// A release counts as a click when a click handler is set and no drag has captured the
        /// mouse. Otherwise it ends the drag: the drag handler gets the start and end points,
        /// capture is released and the handler's released cursor is shown. In pan mode there is no
        /// click handler, so every release goes to the drag handler.
        /// </summary>
        private void ContainerOnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_mouseClickHandler is not null && !_container.IsMouseCaptured)
            {
                _mouseClickHandler.OnClick(this, e);
                e.Handled = true;
                return;
            }

            if (_mouseDragHandler is not null)
            {
                _mouseDragHandler.OnDragRelease(this, _initialDragPosition, e.GetPosition(this));
                _container.ReleaseMouseCapture();
                Cursor = _mouseDragHandler.ReleasedCursor;
            }
        }

        /// <summary>
        /// A drag begins on the first move with a button while the container has no capture: the
        /// start point is recorded, OnDragStart is called, the handler's cursor is shown and the
        /// mouse is captured. Later moves with a button go to OnDrag. A null result from
        /// MouseButtonHelper.GetMouseButton counts as no button pressed.
        /// </summary>
        private void ContainerOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var mouseButton = MouseButtonHelper.GetMouseButton(e);

            if (!_container.IsMouseCaptured && !mouseButton.HasValue)
                return;

            if (_mouseDragHandler is not null && !_container.IsMouseCaptured && mouseButton.HasValue)
            {
                _initialDragPosition = e.GetPosition(this);
                // OnDragStart is always passed MouseButton.Left, whatever button the helper
                // reported, while OnDrag receives the reported one.
                _mouseDragHandler.OnDragStart(this, MouseButton.Left, _initialDragPosition);
                if (_mouseDragHandler.Cursor is not null)
                {
                    Cursor = _mouseDragHandler.Cursor;
                }

                _container.CaptureMouse();
            }
            else
            {
                if (mouseButton.HasValue)
                {
                    _mouseDragHandler?.OnDrag(this, mouseButton.Value, _initialDragPosition, e.GetPosition(this));
                }
            }
        }


        public Size ViewportActualSize => new(_scrollViewer.ViewportWidth, _scrollViewer.ViewportHeight);
        /// <summary>
        /// Based on image A only.
        /// </summary>
        public Size ImageRenderedSize => new(_imageA.ActualWidth * Zoom, _imageA.ActualHeight * Zoom);

        #region Marquee section
        private Rectangle _marquee;
        private Storyboard _marqueeStoryboard;

        /// <summary>
        /// Adds a translucent dashed rectangle to the outer grid and starts an endless animation of
        /// its dash offset, so the border appears to move. MoveMarquee and DestroyMarquee use
        /// _marquee and _marqueeStoryboard without checks, so this must run first.
        /// </summary>
        public void CreateMarquee()
        {
            _marquee = new Rectangle
            {
                Fill = Brushes.AliceBlue,
                Opacity = 0.4,
                StrokeDashArray = new DoubleCollection() { 5 },
                Stroke = Brushes.Blue,
                Width = 1,
                Height = 1,
                StrokeDashOffset = 0,
                StrokeThickness = 2,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(1, 1, 0, 0),
            };

            _outerGrid.Children.Add(_marquee);

            var STROKE_ANIMATION_DURATION = TimeSpan.FromSeconds(0.5);
            // The dash array {5} makes 5-unit dashes with 5-unit gaps, a period of 10. Animating
            // the offset from 0 to 10 every 0.5 s shifts the pattern by exactly one period, so the
            // loop restarts without a visible jump.
            var animation = new DoubleAnimationUsingKeyFrames()
            {
                BeginTime = TimeSpan.FromSeconds(0),
                RepeatBehavior = RepeatBehavior.Forever,
                KeyFrames =
                {
                    new SplineDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))),
                    new SplineDoubleKeyFrame(10, KeyTime.FromTimeSpan(STROKE_ANIMATION_DURATION))
                }
            };

            _marqueeStoryboard = new Storyboard();
            _marqueeStoryboard.Children.Add(animation);
            Storyboard.SetTarget(animation, _marquee);
            Storyboard.SetTargetProperty(animation, new PropertyPath("StrokeDashOffset"));

            _marqueeStoryboard.Begin();
        }

        /// <summary>
        /// Places the marquee by its size and top-left margin in the outer grid's coordinates. This
        /// relies on the top and left alignment set in CreateMarquee.
        /// </summary>
        public void MoveMarquee(Rect newState)
        {
            _marquee.Width = newState.Width;
            _marquee.Height = newState.Height;
            _marquee.Margin = new Thickness(newState.Left, newState.Top, 0, 0);
        }

        /// <summary>
        /// Stops the animation before removing the rectangle, then drops the reference.
        /// </summary>
        public void DestroyMarquee()
        {
            _marqueeStoryboard.Stop();
            _outerGrid.Children.Remove(_marquee);
            _marquee = null;
        }
        #endregion

        #region MouseModeSelector

        private IMouseClickHandler _mouseClickHandler;

        public static readonly DependencyProperty PanModeProperty = DependencyProperty.Register("PanMode", typeof(bool), typeof(ImageControl),
            new FrameworkPropertyMetadata(true, OnPanModeChanged));

        public bool PanMode
        {
            get { return (bool)GetValue(PanModeProperty); }
            set { SetValue(PanModeProperty, value); }
        }

        /// <summary>
        /// The mode callbacks act only when a mode is turned on. They install that mode's handlers
        /// and set the other two modes to false, whose callbacks then return at once. Turning a
        /// mode off by itself leaves the current handlers in place.
        /// </summary>
        static void OnPanModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ImageControl)d;
            if (!control.PanMode) return; //Dont think i really need to do anything here

            control.ZoomInMode = false;
            control.ZoomOutMode = false;

            control._mouseDragHandler = control._panDragHandler;
            // Pan mode has no click handler, so every button release goes to the drag handler.
            control._mouseClickHandler = null;
            control.Cursor = Cursors.Arrow;
        }


        public static readonly DependencyProperty ZoomInModeProperty = DependencyProperty.Register("ZoomInMode", typeof(bool),
            typeof(ImageControl), new FrameworkPropertyMetadata(false, OnZoomInModeChanged));

        public bool ZoomInMode
        {
            get { return (bool)GetValue(ZoomInModeProperty); }
            set { SetValue(ZoomInModeProperty, value); }
        }

        static void OnZoomInModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ImageControl)d;
            if (!control.ZoomInMode) return; //Dont think i really need to do anything here

            // Zoom-in mode uses both a click handler and a drag handler, and the cursor comes from
            // the click handler.
            control._mouseClickHandler = control._zoomInMouseClickHandler;
            control._mouseDragHandler = control._zoomInDragHandler;

            control.PanMode = false;
            control.ZoomOutMode = false;

            control.Cursor = control._mouseClickHandler.Cursor;
        }



        public static readonly DependencyProperty ZoomOutModeProperty = DependencyProperty.Register("ZoomOutMode", typeof(bool),
            typeof(ImageControl), new FrameworkPropertyMetadata(false, OnZoomOutModeChanged));

        public bool ZoomOutMode
        {
            get { return (bool)GetValue(ZoomOutModeProperty); }
            set { SetValue(ZoomOutModeProperty, value); }
        }

        static void OnZoomOutModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ImageControl)d;
            if (!control.ZoomOutMode) return; //Dont think i really need to do anything here

            control._mouseClickHandler = control._zoomOutMouseClickHandler;
            // Zoom-out mode has no drag handler, so moves never capture the mouse and each release
            // is handled as a click.
            control._mouseDragHandler = null;

            control.PanMode = false;
            control.ZoomInMode = false;

            control.Cursor = control._mouseClickHandler.Cursor;
        }

        #endregion

        /// <summary>
        /// The step size comes from ZoomHelper for the current Zoom. ZoomCenter is left unchanged,
        /// so PerformZoom anchors on the last centre used.
        /// </summary>
        public void ZoomIn()
        {
            Zoom += ZoomHelper.CalculateZoomOffset(Zoom);
        }

        public void ZoomOut()
        {
            var zoomOffset = ZoomHelper.CalculateZoomOffset(Zoom);

            // Zooms out only when the result stays above 0, because 0 means auto-fit.
            if (Zoom > zoomOffset)
                Zoom -= zoomOffset;
        }

        /// <summary>
        /// Sets Zoom so the whole unscaled content fits the viewport, using the smaller of the two
        /// axis ratios. Example: a viewport of 800 x 600 and content of 1600 x 900 give 0.5 and
        /// 0.667, so Zoom is 0.5. ZoomCenter is set to the content's middle first so that
        /// PerformZoom scales around it. Zero-size content returns without touching Zoom.
        /// </summary>
        public void FitContent()
        {
            Size contentSize = ContentUnscaledSize;
            if (contentSize.Width.Equals(0) || contentSize.Height.Equals(0))
                return;

            double scaleX = _scrollViewer.ViewportWidth / contentSize.Width;
            double scaleY = _scrollViewer.ViewportHeight / contentSize.Height;

            ZoomCenter = new Point(contentSize.Width / 2, contentSize.Height / 2);
            Zoom = Math.Min(scaleX, scaleY);
        }

        public void UnityZoom()
        {
            Zoom = 1.0;
        }

        /// <summary>
        /// Switches instantly, without animation. While a transition storyboard runs, its animated
        /// values take precedence over these, and its completion handler then overwrites them.
        /// </summary>
        public void ShowA()
        {
            OpacityB = 0;
            OpacityA = 1;
        }

        public void ShowB()
        {
            OpacityA = 0;
            OpacityB = 1;
        }

        /// <summary>
        /// Builds one "name: value" line per value. Numbers use the invariant culture, so the
        /// decimal separator does not depend on the user's locale.
        /// </summary>
        public string GetDebugValues()
        {
            var values = new StringBuilder();
            values.AppendLine(AddDebugVal("TopOffset", TopOffset));
            values.AppendLine(AddDebugVal("LeftOffset", LeftOffset));
            values.AppendLine(AddDebugVal("Zoom", Zoom));
            values.AppendLine(AddDebugVal("ZoomCenter.X", ZoomCenter.X));
            values.AppendLine(AddDebugVal("ZoomCenter.Y", ZoomCenter.Y));
            values.AppendLine(AddDebugVal("ContentScaledSize.X", ContentScaledSize.Width));
            values.AppendLine(AddDebugVal("ContentScaledSize.Y", ContentScaledSize.Height));
            values.AppendLine(AddDebugVal("ContentUnscaledSize.X", ContentUnscaledSize.Width));
            values.AppendLine(AddDebugVal("ContentUnscaledSize.Y", ContentUnscaledSize.Height));
            values.AppendLine(AddDebugVal("scrollViewer.VerticalOffset", _scrollViewer.VerticalOffset));
            values.AppendLine(AddDebugVal("scrollViewer.HorizontalOffset", _scrollViewer.HorizontalOffset));
            values.AppendLine(AddDebugVal("scrollViewer.ViewportHeight", _scrollViewer.ViewportHeight));
            values.AppendLine(AddDebugVal("scrollViewer.ViewportWidth", _scrollViewer.ViewportWidth));
            values.AppendLine(AddDebugVal("scrollViewer.ScrollableWidth", _scrollViewer.ScrollableWidth));
            values.AppendLine(AddDebugVal("scrollViewer.ScrollableHeight", _scrollViewer.ScrollableHeight));
            return values.ToString();
        }

        private string AddDebugVal(string caption, double val)
        {
            return caption + ": " + Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture);
        }








        #region  Thumbnail section

        /// <summary>
        /// Maps the scroll viewer's visible area onto the thumbnail, using thumb size over scaled
        /// content size as the scale for the viewport size and offsets. Example: a thumb width of
        /// 200 and a scaled content width of 2000 give 0.1, so a viewport 800 wide at offset 500
        /// becomes a rectangle 80 wide at left 50. It uses the thumb image's explicit Width and
        /// Height, which SetThumb and ShowThumb assign.
        /// </summary>
        private void UpdateThumbViewport()
        {
            double scaleX = _thumbImage.Width / ContentScaledSize.Width;
            double scaleY = _thumbImage.Height / ContentScaledSize.Height;

            var viewportSize = new Size(_scrollViewer.ViewportWidth * scaleX, _scrollViewer.ViewportHeight * scaleY);

            var left = _scrollViewer.HorizontalOffset * scaleX;
            var top = _scrollViewer.VerticalOffset * scaleY;

            // At offset 0, a viewport wider than the content would overhang the thumbnail, so the
            // rectangle is clamped to the thumb's size.
            if (left.Equals(0) && left + viewportSize.Width > _thumbImage.Width)
            {
                viewportSize.Width = _thumbImage.Width;
            }

            if (top.Equals(0) && top + viewportSize.Height > _thumbImage.Height)
            {
                viewportSize.Height = _thumbImage.Height;
            }

            _thumbRect.Width = viewportSize.Width;
            _thumbRect.Height = viewportSize.Height;
            // The rectangle is placed by its left and top margin inside the thumb grid.
            _thumbRect.Margin = new Thickness(left, top, 0, 0);
        }

        private void ThumbOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Uses the same click-or-drag-release rule as the container, with the fixed thumb
        /// handlers, capture on the thumb grid and points relative to the thumb image.
        /// </summary>
        private void ThumbOnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_thumbMouseClickHandler is not null && !_thumbGrid.IsMouseCaptured)
            {
                _thumbMouseClickHandler.OnClick(this, e);
                e.Handled = true;
                return;
            }

            if (_thumbMouseDragHandler is not null)
            {
                _thumbMouseDragHandler.OnDragRelease(this, _initialDragPosition, e.GetPosition(_thumbImage));
                _thumbGrid.ReleaseMouseCapture();
                Cursor = _thumbMouseDragHandler.ReleasedCursor;
            }
        }

        /// <summary>
        /// Drag start and drag steps follow the container logic, with positions relative to the
        /// thumb image and the thumb grid holding the capture.
        /// </summary>
        private void ThumbOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var mouseButton = MouseButtonHelper.GetMouseButton(e);

            if (!_thumbGrid.IsMouseCaptured && !mouseButton.HasValue)
                return;

            if (_thumbMouseDragHandler is not null && !_thumbGrid.IsMouseCaptured && mouseButton.HasValue)
            {
                _initialDragPosition = e.GetPosition(_thumbImage);
                _thumbMouseDragHandler.OnDragStart(this, MouseButton.Left, _initialDragPosition);
                if (_thumbMouseDragHandler.Cursor is not null)
                {
                    Cursor = _thumbMouseDragHandler.Cursor;
                }
                _thumbGrid.CaptureMouse();
            }
            else
            {
                if (mouseButton.HasValue)
                    _thumbMouseDragHandler?.OnDrag(this, mouseButton.Value, _initialDragPosition, e.GetPosition(_thumbImage));
            }
        }

        /// <summary>
        /// Handles the wheel over the thumbnail. The viewport is first centred on the pointed spot.
        /// That spot, scaled into content pixels, then goes through
        /// GetUnscaledLocationAtMousePosition to set ZoomCenter before the zoom step, which follows
        /// the same rules as the container wheel.
        /// </summary>
        private void ThumbOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var offset = ZoomHelper.CalculateZoomOffset(Zoom);

            var ptThumb = e.GetPosition(_thumbImage);

            var viewportLocation = GetViewportOffsetFromThumbCentre(ptThumb);

            LeftOffset = viewportLocation.X;
            TopOffset = viewportLocation.Y;

            // The width ratio is used for both axes.
            var scale = ContentScaledSize.Width / _thumbImage.ActualWidth;
            ptThumb.X *= scale;
            ptThumb.Y *= scale;

            ZoomCenter = GetUnscaledLocationAtMousePosition(ptThumb);

            if (e.Delta > 0)
                Zoom += offset;
            else
            {
                var newZoom = Zoom - offset;
                if (newZoom > 0)
                    Zoom = newZoom;
            }

            e.Handled = true;
        }

        public Point GetThumbClickPoint(MouseButtonEventArgs e)
        {
            return e.GetPosition(_thumbImage);
        }

        /// <summary>
        /// Turns a thumbnail point into scroll offsets that put it in the middle of the viewport.
        /// The point is scaled into content pixels by scaled width over thumb width, then half the
        /// viewport is subtracted. Example: a thumb 200 wide and scaled content 2000 wide give
        /// scale 10, so point (50, 30) becomes (500, 300), and an 800 x 600 viewport gives offsets
        /// (100, 0).
        /// </summary>
        public Point GetViewportOffsetFromThumbCentre(Point thumbCentre)
        {
            Point viewportOrigin = thumbCentre;

            double scale = ContentScaledSize.Width / _thumbImage.ActualWidth;
            viewportOrigin.X *= scale;
            viewportOrigin.Y *= scale;

            viewportOrigin.X = viewportOrigin.X - Math.Max(0, ViewportActualSize.Width / 2);
            viewportOrigin.Y = viewportOrigin.Y - Math.Max(0, ViewportActualSize.Height / 2);

            return viewportOrigin;
        }


        public static readonly DependencyProperty MaxThumbSizeProperty = DependencyProperty.Register("MaxThumbSize", typeof(double), typeof(ImageControl),
            new UIPropertyMetadata(200d, OnMaxThumbSizePropertyChanged));

        public double MaxThumbSize
        {
            get { return (double)GetValue(MaxThumbSizeProperty); }

            set { SetValue(MaxThumbSizeProperty, value); }
        }

        private static void OnMaxThumbSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shows the given bitmap as the thumbnail and sizes the image to it, with the border 4
        /// larger in each dimension. The rectangle is removed and re-added so it is the grid's last
        /// child and drawn above the thumb image. Its size and margin here are fixed values, not
        /// derived from the viewport.
        /// </summary>
        public void SetThumb(BitmapImage bmiT1)
        {
            _thumbImage.Source = bmiT1;

            _thumbGrid.Children.Remove(_thumbRect);
            _thumbRect.Height = 18;
            _thumbRect.Width = 13;
            _thumbRect.Margin = new Thickness(7, 9, 0, 0);
            _thumbGrid.Children.Add(_thumbRect);

            _thumbImage.Height = bmiT1.Height;
            _thumbImage.Width = bmiT1.Width;
            _thumbBorder.Height = bmiT1.Height + 4;
            _thumbBorder.Width = bmiT1.Width + 4;
        }

        /// <summary>
        /// Re-adds the rectangle as the grid's last child, with another fixed size and position.
        /// </summary>
        public void MoveThumbRect()
        {
            _thumbGrid.Children.Remove(_thumbRect);
            _thumbRect.Height = 12;
            _thumbRect.Width = 20;
            _thumbRect.Margin = new Thickness(17, 29, 0, 0);
            _thumbGrid.Children.Add(_thumbRect);
        }

        /// <summary>
        /// Shows image A's thumbnail, sized as in SetThumb, refreshes the viewport rectangle and
        /// makes the border visible through its opacity. ImageModelA and its Thumbnail must be set.
        /// </summary>
        public void ShowThumb()
        {
            _thumbImage.Source = ImageModelA.Thumbnail;
            _thumbImage.Height = ImageModelA.Thumbnail.Height;
            _thumbImage.Width = ImageModelA.Thumbnail.Width;
            _thumbBorder.Height = ImageModelA.Thumbnail.Height + 4;
            _thumbBorder.Width = ImageModelA.Thumbnail.Width + 4;
            UpdateThumbViewport();
            _thumbBorder.Opacity = 1;
        }

        /// <summary>
        /// Swaps only the thumbnail source, and the sizes are left as they were.
        /// </summary>
        public void ShowThumbA()
        {
            _thumbImage.Source = ImageModelA.Thumbnail;
        }

        public void ShowThumbB()
        {
            _thumbImage.Source = ImageModelB.Thumbnail;
        }
        /// <summary>
        /// Hides by opacity, so the border keeps its place in layout. IsThumbVisible reads the same
        /// opacity.
        /// </summary>
        public void HideThumb()
        {
            _thumbBorder.Opacity = 0;
        }

        public bool IsThumbVisible => !_thumbBorder.Opacity.Equals(0);
        #endregion


        /// <summary>
        /// Cross-fades from A to B over timeMillis: doubleAnimation0to1 takes OpacityA from 1 to 0,
        /// and doubleAnimation1to0 takes OpacityB from 0 to 1. FillBehavior.Stop drops the animated
        /// values when the storyboard ends, so OnTransitionCompletedAtoB sets the final values as
        /// plain property values and raises TxFinished. Each call builds a new storyboard.
        /// </summary>
        public void TransitionAtoB(int timeMillis)
        {
            DoubleAnimation doubleAnimation0to1 = new DoubleAnimation()
            {
                From = 1,
                To = 0,
                Duration = new Duration(TimeSpan.FromMilliseconds(timeMillis))
            };

            DoubleAnimation doubleAnimation1to0 = new DoubleAnimation()
            {
                From = 0,
                To = 1,
                Duration = new Duration(TimeSpan.FromMilliseconds(timeMillis))
            };

            var storyboard = new Storyboard();
            storyboard.FillBehavior = FillBehavior.Stop;
            storyboard.Completed += OnTransitionCompletedAtoB;

            storyboard.Children.Add(doubleAnimation0to1);
            Storyboard.SetTarget(doubleAnimation0to1, this);
            Storyboard.SetTargetProperty(doubleAnimation0to1, new PropertyPath("OpacityA"));

            storyboard.Children.Add(doubleAnimation1to0);
            Storyboard.SetTarget(doubleAnimation1to0, this);
            Storyboard.SetTargetProperty(doubleAnimation1to0, new PropertyPath("OpacityB"));

            storyboard.Begin();
        }

        /// <summary>
        /// Mirror of TransitionAtoB: here doubleAnimation0to1 fades OpacityB out and
        /// doubleAnimation1to0 fades OpacityA in, ending in OnTransitionCompletedBtoA.
        /// </summary>
        public void TransitionBtoA(int timeMillis)
        {
            DoubleAnimation doubleAnimation0to1 = new DoubleAnimation()
            {
                From = 1,
                To = 0,
                Duration = new Duration(TimeSpan.FromMilliseconds(timeMillis))
            };

            DoubleAnimation doubleAnimation1to0 = new DoubleAnimation()
            {
                From = 0,
                To = 1,
                Duration = new Duration(TimeSpan.FromMilliseconds(timeMillis))
            };

            var storyboard = new Storyboard();
            storyboard.FillBehavior = FillBehavior.Stop;
            storyboard.Completed += OnTransitionCompletedBtoA;

            storyboard.Children.Add(doubleAnimation0to1);
            Storyboard.SetTarget(doubleAnimation0to1, this);
            Storyboard.SetTargetProperty(doubleAnimation0to1, new PropertyPath("OpacityB"));

            storyboard.Children.Add(doubleAnimation1to0);
            Storyboard.SetTarget(doubleAnimation1to0, this);
            Storyboard.SetTargetProperty(doubleAnimation1to0, new PropertyPath("OpacityA"));

            storyboard.Begin();
        }

        /// <summary>
        /// Sets the final state after the A-to-B fade. Without these assignments, the opacities
        /// would fall back to their pre-animation values when the stopped storyboard releases them.
        /// </summary>
        private void OnTransitionCompletedAtoB(object sender, EventArgs e)
        {
            OpacityB = 1;
            OpacityA = 0;
            RaiseTxFinishedEvent();
        }

        private void OnTransitionCompletedBtoA(object sender, EventArgs e)
        {
            OpacityA = 1;
            OpacityB = 0;
            RaiseTxFinishedEvent();
        }




        /// <summary>
        /// A bubbling event raised when either transition ends, after the final opacities are set.
        /// </summary>
        public static readonly RoutedEvent TxFinishedEvent =
            EventManager.RegisterRoutedEvent("TxFinished", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageControl));

        // Provide C# event wrapper for the event.
        public event RoutedEventHandler TxFinished
        {
            add { AddHandler(TxFinishedEvent, value); }
            remove { RemoveHandler(TxFinishedEvent, value); }
        }

        private void RaiseTxFinishedEvent()
        {
            var evt = new RoutedEventArgs(TxFinishedEvent, this);
            RaiseEvent(evt);
        }

    }
}
