/*
 * Adds two dependency properties to a standard Button for its default style to display: an icon
 * brush defaulting to DarkSlateBlue and a caption string defaulting to "Caption". The static
 * constructor points the default style key at this type, so the theme style for SmallLaunchButton
 * is used instead of the plain Button one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;



namespace Welbedor.CommonControls
{
    public class SmallLaunchButton : Button
    {
        #region "Dependency Properties"
        public static readonly DependencyProperty ButtonIconProperty = DependencyProperty.Register(
            "ButtonIcon", typeof(Brush), typeof(SmallLaunchButton), new PropertyMetadata(Brushes.DarkSlateBlue));

        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            "Caption", typeof(String), typeof(SmallLaunchButton), new PropertyMetadata("Caption"));

        public Brush ButtonIcon
        {
            get { return (Brush)this.GetValue(SmallLaunchButton.ButtonIconProperty); }
            set { this.SetValue(SmallLaunchButton.ButtonIconProperty, value); }
        }

        public String Caption
        {
            get { return (String)this.GetValue(SmallLaunchButton.CaptionProperty); }
            set { this.SetValue(SmallLaunchButton.CaptionProperty, value); }
        }
        #endregion

        #region ctor
        /// <summary>
        /// Registers the default style of the <see cref="SmallLaunchButton" /> class.  
        /// </summary>
        static SmallLaunchButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SmallLaunchButton), new FrameworkPropertyMetadata(typeof(SmallLaunchButton)));
        }
        #endregion
    }

}
