/*
 * Implements a content control with a clickable expander strip that can be docked on any side of
 * its content. Clicking the strip toggles IsExpanded, and that property's change callback animates
 * the content pane between zero and its measured size; when HideExpanderWhenCollapsed is true, the
 * whole dock panel is animated instead. OnApplyTemplate must run first, because it caches the
 * template parts, wires the click handler and positions the strip, and the later callbacks rely on
 * those cached parts. ExpanderDirection decides whether width or height is animated and sets the
 * indicator's open angle, which turns by 180 degrees on collapse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DALVENO.EcoConnect2.Module.Image.component;

/// <summary>
/// Besides these four parts, OnApplyTemplate also reads a RotateTransform named PART_IndicatorAngle
/// from the template.
/// </summary>
[TemplatePart(Name = "PART_Panel", Type = typeof(DockPanel))]
[TemplatePart(Name = "PART_Expander", Type = typeof(Grid))]
[TemplatePart(Name = "PART_ContentPane", Type = typeof(Grid))]
[TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
public class CollapsiblePanel : ContentControl
    {
        static CollapsiblePanel()
        {
            // Points the default style key at this type so the control uses its own theme style,
            // which has to supply the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (CollapsiblePanel),
                new FrameworkPropertyMetadata(typeof (CollapsiblePanel)));
        }

        #region Fields

        /// <summary>
        /// Animated instead of the content pane when HideExpanderWhenCollapsed is true, so the
        /// strip shrinks together with the content.
        /// </summary>
        private DockPanel _dockPanel;

        private Grid _expander;

        /// <summary>
        /// Animated when HideExpanderWhenCollapsed is false, which leaves the strip visible at full
        /// size.
        /// </summary>
        private Grid _contentPane;

        /// <summary>
        /// Read only to get the content whose explicit or measured size becomes the expand target.
        /// </summary>
        private ContentPresenter _contentPresenter;

        /// <summary>
        /// Rotation of the direction indicator: it holds the open angle while expanded and the open
        /// angle plus 180 while collapsed.
        /// </summary>
        private RotateTransform _indicatorAngle;

        /// <summary>
        /// Expanded-state indicator angle, chosen per dock side in SetExpanderPosition: Right 180,
        /// Left 0, Top 90, Bottom 270.
        /// </summary>
        private double _openedIndicatorAngle;

        #endregion Fields

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this._dockPanel = this.GetTemplateChild("PART_Panel") as DockPanel;
            this._expander = this.GetTemplateChild("PART_Expander") as Grid;
            this._contentPane = this.GetTemplateChild("PART_ContentPane") as Grid;
            this._contentPresenter = this.GetTemplateChild("PART_ContentPresenter") as ContentPresenter;
            this._indicatorAngle = this.GetTemplateChild("PART_IndicatorAngle") as RotateTransform;
            this._expander.PreviewMouseLeftButtonUp += this.ExpanderPreviewMouseLeftButtonUp;
            // Positioning has to run here because SetExpanderPosition returns early while
            // _expander is null, so a direction set before the template applied only takes effect
            // at this point.
            this.SetExpanderPosition();
        }

        #region ExpanderDirection

        public Dock ExpanderDirection
        {
            get => (Dock) GetValue(ExpanderDirectionProperty);
            set => SetValue(ExpanderDirectionProperty, value);
        }

        /// <summary>
        /// Defaults to Dock.Right. Any change re-runs positioning through the callback below.
        /// </summary>
        public static readonly DependencyProperty ExpanderDirectionProperty =
            DependencyProperty.Register("ExpanderDirection", typeof (Dock), typeof (CollapsiblePanel),
                new UIPropertyMetadata(Dock.Right, OnExpanderDirectionChanged));

        /// <summary>
        /// Also registered as the ExpanderSize callback, so a new size resizes the strip through
        /// the same path.
        /// </summary>
        private static void OnExpanderDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var collapsiblePanel = d as CollapsiblePanel;
            if (collapsiblePanel == null)
            {
                return;
            }
            collapsiblePanel.SetExpanderPosition();
        }

        #endregion ExpanderDirection

        #region IsExpanded

        public bool IsExpanded
        {
            get => (bool) GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof (bool), typeof (CollapsiblePanel),
                new UIPropertyMetadata(true, OnIsExpandedChanged));

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var collapsiblePanel = d as CollapsiblePanel;
            if (collapsiblePanel == null)
            {
                return;
            }

            // The old value decides the action: true to false collapses and false to true expands.
            // The callback fires only on an actual change, so the control starts expanded (default
            // true) without animating.
            if (Convert.ToBoolean(e.OldValue))
            {
                collapsiblePanel.Collapse();
            }
            else
            {
                collapsiblePanel.Expand();
            }
        }

        #endregion IsExpanded

        #region ExpanderSize

        public double ExpanderSize
        {
            get => (double) GetValue(ExpanderSizeProperty);
            set => SetValue(ExpanderSizeProperty, value);
        }

        /// <summary>
        /// Defaults to 8.0. It is applied as the strip's width for Left/Right and its height for
        /// Top/Bottom, and it is added to the expand target when the strip hides on collapse.
        /// </summary>
        public static readonly DependencyProperty ExpanderSizeProperty =
            DependencyProperty.Register("ExpanderSize", typeof (double), typeof (CollapsiblePanel),
                new UIPropertyMetadata(8.0, OnExpanderDirectionChanged));

        #endregion ExpanderSize

        #region ExpandAnimationDuration

        public double ExpandAnimationDuration
        {
            get => (double) GetValue(ExpandAnimationDurationProperty);
            set => SetValue(ExpandAnimationDurationProperty, value);
        }

        /// <summary>
        /// Milliseconds, default 100. The same duration is used for both the expand and the
        /// collapse animations.
        /// </summary>
        public static readonly DependencyProperty ExpandAnimationDurationProperty =
            DependencyProperty.Register("ExpandAnimationDuration", typeof (double), typeof (CollapsiblePanel),
                new UIPropertyMetadata(100.0));

        #endregion ExpandAnimationDuration

        #region HideExpanderWhenCollapsed

        public bool HideExpanderWhenCollapsed
        {
            get => (bool) GetValue(HideExpanderWhenCollapsedProperty);
            set => SetValue(HideExpanderWhenCollapsedProperty, value);
        }

        /// <summary>
        /// When true, the dock panel including the strip is animated; when false, only the content
        /// pane is animated and the strip stays visible.
        /// </summary>
        public static readonly DependencyProperty HideExpanderWhenCollapsedProperty =
            DependencyProperty.Register("HideExpanderWhenCollapsed", typeof (bool), typeof (CollapsiblePanel),
                new UIPropertyMetadata(false));

        #endregion HideExpanderWhenCollapsed

        /// <summary>
        /// Docks the strip, sizes it and resets the indicator to the open angle whatever the
        /// current IsExpanded value is.
        /// </summary>
        private void SetExpanderPosition()
        {
            if (this._expander == null)
            {
                return;
            }
            if (this.ExpanderDirection == Dock.Right)
            {
                this.PrepareVerticalExpander();
                DockPanel.SetDock(this._expander, Dock.Right);
                this._openedIndicatorAngle = 180;
            }
            else if (this.ExpanderDirection == Dock.Left)
            {
                this.PrepareVerticalExpander();
                DockPanel.SetDock(this._expander, Dock.Left);
                this._openedIndicatorAngle = 0;
            }
            else if (this.ExpanderDirection == Dock.Top)
            {
                this.PrepareHorizontalExpander();
                DockPanel.SetDock(this._expander, Dock.Top);
                this._openedIndicatorAngle = 90;
            }
            else if (this.ExpanderDirection == Dock.Bottom)
            {
                this.PrepareHorizontalExpander();
                DockPanel.SetDock(this._expander, Dock.Bottom);
                this._openedIndicatorAngle = 270;
            }
            this._indicatorAngle.Angle = this._openedIndicatorAngle;
        }

        private void PrepareVerticalExpander()
        {
            // Drops any local Height on the control itself, then gives the side strip a fixed
            // width and lets it stretch vertically.
            this.ClearValue(HeightProperty);
            this._expander.Width = this.ExpanderSize;
            this._expander.VerticalAlignment = VerticalAlignment.Stretch;
            this._expander.HorizontalAlignment = HorizontalAlignment.Left;
        }

        private void PrepareHorizontalExpander()
        {
            // Drops any local Width on the control, then gives the top or bottom strip a fixed
            // height and lets it stretch horizontally.
            this.ClearValue(WidthProperty);
            this._expander.Height = this.ExpanderSize;
            this._expander.VerticalAlignment = VerticalAlignment.Bottom;
            this._expander.HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        private void ExpanderPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.IsExpanded = !this.IsExpanded;
        }

        private void Expand()
        {
            // Top and Bottom strips sit above or below the content, so height is animated; Left
            // and Right strips animate width.
            if(this.ExpanderDirection == Dock.Bottom || this.ExpanderDirection == Dock.Top)
            {
                this.ExpandHeight();
            }
            else
            {
                this.ExpandWidth();
            }
            this._indicatorAngle.Angle = this._openedIndicatorAngle;
        }

        /// <summary>
        /// Uses the content's explicit Height, or measures it with unlimited space when Height is
        /// NaN. Content that is null or not a FrameworkElement counts as 0. Example: content
        /// measuring 120, with the strip hidden and ExpanderSize 8, gives 128.
        /// </summary>
        private double ExpandToHeight
        {
            get
            {
                double height = 0;
                FrameworkElement content = this._contentPresenter.Content as FrameworkElement;
                if (content != null)
                {
                    height = content.Height;
                    if (double.IsNaN(height))
                    {
                        content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        height = content.DesiredSize.Height;
                    }
                }
                if (this.HideExpanderWhenCollapsed)
                {
                    height += this.ExpanderSize;
                }
                return height;
            }
        }

        private void ExpandHeight()
        {
            // FillBehavior.Stop drops the animated value when it finishes, and the completion
            // handler clears the local value, so the target returns to automatic sizing instead of
            // staying fixed at the computed number.
            DoubleAnimation da = new DoubleAnimation
            {
                From = 0,
                To = this.ExpandToHeight,
                Duration = new Duration(TimeSpan.FromMilliseconds(this.ExpandAnimationDuration)),
                FillBehavior = FillBehavior.Stop
            };
            Storyboard sb = new Storyboard();
            sb.Completed += this.OnExpandHeightCompleted;
            sb.Children.Add(da);
            if (this.HideExpanderWhenCollapsed)
            {
                Storyboard.SetTarget(da, this._dockPanel);
                Storyboard.SetTargetProperty(da, new PropertyPath(HeightProperty));
            }
            else
            {
                Storyboard.SetTarget(da, this._contentPane);
                Storyboard.SetTargetProperty(da, new PropertyPath(HeightProperty));
            }
            sb.Begin();
        }

        /// <summary>
        /// Clears the local Height of 0 left by a previous collapse so the element sizes to its
        /// content again.
        /// </summary>
        private void OnExpandHeightCompleted(object sender, EventArgs e)
        {
            if (this.HideExpanderWhenCollapsed)
            {
                this._dockPanel.ClearValue(HeightProperty);
            }
            else
            {
                this._contentPane.ClearValue(HeightProperty);
            }
        }

        /// <summary>
        /// Width counterpart of ExpandToHeight. Example: explicit Width 200 with the strip hidden
        /// on collapse and ExpanderSize 8 gives 208.
        /// </summary>
        private double ExpandToWidth
        {
            get
            {
                double width = 0;
                FrameworkElement content = this._contentPresenter.Content as FrameworkElement;
                if (content != null)
                {
                    width = content.Width;
                    if (double.IsNaN(width))
                    {
                        content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        width = content.DesiredSize.Width;
                    }
                }
                if (this.HideExpanderWhenCollapsed)
                {
                    width += this.ExpanderSize;
                }
                return width;
            }
        }

        /// <summary>
        /// Same sequence as ExpandHeight, but it animates Width from 0 up to ExpandToWidth.
        /// </summary>
        private void ExpandWidth()
        {
            DoubleAnimation da = new DoubleAnimation
            {
                From = 0,
                To = this.ExpandToWidth,
                Duration = new Duration(TimeSpan.FromMilliseconds(this.ExpandAnimationDuration)),
                FillBehavior = FillBehavior.Stop
            };
            Storyboard sb = new Storyboard();
            sb.Completed += this.OnExpandWidthCompleted;
            sb.Children.Add(da);
            if (this.HideExpanderWhenCollapsed)
            {
                Storyboard.SetTarget(da, this._dockPanel);
                Storyboard.SetTargetProperty(da, new PropertyPath(WidthProperty));
            }
            else
            {
                Storyboard.SetTarget(da, this._contentPane);
                Storyboard.SetTargetProperty(da, new PropertyPath(WidthProperty));
            }
            sb.Begin();
        }

        /// <summary>
        /// Clears the local Width of 0 left by a previous collapse so automatic sizing resumes.
        /// </summary>
        private void OnExpandWidthCompleted(object sender, EventArgs e)
        {
            if (this.HideExpanderWhenCollapsed)
            {
                this._dockPanel.ClearValue(WidthProperty);
            }
            else
            {
                this._contentPane.ClearValue(WidthProperty);
            }
        }

        /// <summary>
        /// The indicator turns to the open angle plus 180; for Dock.Right, 180 becomes 360,
        /// pointing the opposite way.
        /// </summary>
        private void Collapse()
        {
            if (this.ExpanderDirection == Dock.Bottom || this.ExpanderDirection == Dock.Top)
            {
                this.CollapseHeight();
            }
            else
            {
                this.CollapseWidth();
            }
            this._indicatorAngle.Angle = this._openedIndicatorAngle + 180;
        }

        /// <summary>
        /// Starts from the control's whole ActualHeight when the strip collapses too, otherwise
        /// from the pane's current height, so the animation begins at the laid-out size.
        /// </summary>
        private double CollapseFromHeight
        {
            get
            {
                if(this.HideExpanderWhenCollapsed)
                {
                    return this.ActualHeight;
                }
                else
                {
                    return this._contentPane.ActualHeight;
                }
            }
        }

        private void CollapseHeight()
        {
            // No FillBehavior is set, so the default holds the final 0; the completion handler
            // also sets a local Height of 0, which the next expand completion clears.
            DoubleAnimation da = new DoubleAnimation
            {
                From = this.CollapseFromHeight,
                To = 0,
                Duration = new Duration(TimeSpan.FromMilliseconds(this.ExpandAnimationDuration))
            };
            Storyboard sb = new Storyboard();
            sb.Completed += this.OnCollapseHeightCompleted;
            sb.Children.Add(da);
            if (this.HideExpanderWhenCollapsed)
            {
                Storyboard.SetTarget(da, this._dockPanel);
                Storyboard.SetTargetProperty(da, new PropertyPath(HeightProperty));
            }
            else
            {
                Storyboard.SetTarget(da, this._contentPane);
                Storyboard.SetTargetProperty(da, new PropertyPath(HeightProperty));
            }
            sb.Begin();
        }

        /// <summary>
        /// Pins the collapsed size as a local value so the element stays at zero height.
        /// </summary>
        private void OnCollapseHeightCompleted(object sender, EventArgs e)
        {
            if (this.HideExpanderWhenCollapsed)
            {
                this._dockPanel.Height = 0;
            }
            else
            {
                this._contentPane.Height = 0;
            }
        }

        /// <summary>
        /// Width counterpart of CollapseFromHeight: the whole control's ActualWidth or the pane's
        /// ActualWidth.
        /// </summary>
        private double CollapseFromWidth
        {
            get
            {
                if (this.HideExpanderWhenCollapsed)
                {
                    return this.ActualWidth;
                }
                else
                {
                    return this._contentPane.ActualWidth;
                }
            }
        }

        /// <summary>
        /// Mirrors CollapseHeight, but animates Width from the current width down to 0.
        /// </summary>
        private void CollapseWidth()
        {
            DoubleAnimation da = new DoubleAnimation
            {
                From = this.CollapseFromWidth,
                To = 0,
                Duration = new Duration(TimeSpan.FromMilliseconds(this.ExpandAnimationDuration))
            };
            Storyboard sb = new Storyboard();
            sb.Completed += this.OnCollapseWidthCompleted;
            sb.Children.Add(da);
            if (this.HideExpanderWhenCollapsed)
            {
                Storyboard.SetTarget(da, this._dockPanel);
                Storyboard.SetTargetProperty(da, new PropertyPath(WidthProperty));
            }
            else
            {
                Storyboard.SetTarget(da, this._contentPane);
                Storyboard.SetTargetProperty(da, new PropertyPath(WidthProperty));
            }
            sb.Begin();
        }

        /// <summary>
        /// Pins the collapsed width at zero as a local value until the next expand clears it.
        /// </summary>
        private void OnCollapseWidthCompleted(object sender, EventArgs e)
        {
            if (this.HideExpanderWhenCollapsed)
            {
                this._dockPanel.Width = 0;
            }
            else
            {
                this._contentPane.Width = 0;
            }
        }
    }
