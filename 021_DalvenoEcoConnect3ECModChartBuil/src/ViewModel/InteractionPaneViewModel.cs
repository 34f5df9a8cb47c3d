/*
 * Provides the hover, click and selection behaviour that the band, axis and plot overlays derive
 * from. The view calls MouseEnter, MouseLeave and MouseClick. These set CurrentOpacity (0 hidden,
 * 0.6 hover, 1.0 selected) and IsSelected. The IsSelected setter raises ItemSelected or
 * ItemDeselected in Select mode, or TargetDesignated in any other mode, before the opacity is
 * updated. The virtual Handle…Actions hooks then let subclasses react. A static field records the
 * latest selected instance across all overlays, and the tool button opens the host pane's popup
 * menu, suspending clicks until it closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect3.ECModChartBuilder.Components;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class InteractionPaneViewModel : NotifyPropertyChanged
    {
        ObservableCollection<MenuItem> _menuItemList = new ObservableCollection<MenuItem>();
        /// <summary>
        /// Shared by every instance: it is set to whichever instance was most recently selected and
        /// cleared only when that same instance is deselected.
        /// </summary>
        static InteractionPaneViewModel _selectedModel = null;

        /// <summary>
        /// Defaults to Select, so clicks toggle selection until a caller switches to another mode.
        /// </summary>
        private MouseMode _mouseMode = MouseMode.Select;
        /// <summary>
        /// Starting at 0 also keeps IsToolButtonEnabled false until hover or selection raises the
        /// opacity.
        /// </summary>
        private double _currentOpacity = 0.0;
        private bool _showToolButton = false;
        private bool _isHoverEnabled = false;
        private bool _isClickEnabled = false;
        private bool _isSelected = false;

        public UIElement InteractionElement { get; set; }
        public UIElement ProxyElement { get; set; }
        /// <summary>
        /// Untyped; subclasses cast it to their own model type, for example PlotBand for a band.
        /// </summary>
        public Object Definition { get; set; }

        public EditorViewModel EditorVM { get; set; }

        public virtual Object GetDefinitionObject()
        {
            return Definition;
        }

        public MouseMode MouseMode
        {
            get { return _mouseMode; }
            set
            {
                _mouseMode = value;
                OnPropertyChanged("MouseMode");
            }
        }

        public double CurrentOpacity
        {
            get { return _currentOpacity;}
            set
            {
                _currentOpacity = value;
                OnPropertyChanged("CurrentOpacity");
                // IsToolButtonEnabled is computed from opacity, so its change notice must be
                // raised here for bindings on it to refresh.
                OnPropertyChanged("IsToolButtonEnabled");
            }
        }

        public bool ShowToolButton
        {
            get { return _showToolButton; }
            set
            {
                _showToolButton = value;
                OnPropertyChanged("ShowToolButton");
                OnPropertyChanged("IsToolButtonEnabled");
            }
        }

        public bool IsToolButtonEnabled
        {
            // Example: with ShowToolButton true, hover sets opacity 0.6 and this gives true;
            // MouseLeave sets 0 and it becomes false again.
            get { return _showToolButton && CurrentOpacity > 0;  }
        }

        public bool IsHoverEnabled
        {
            get { return _isHoverEnabled; }
            set
            {
                _isHoverEnabled = value;
                OnPropertyChanged("IsHoverEnabled");
            }
        }

        public bool IsClickEnabled
        {
            get { return _isClickEnabled; }
            set
            {
                _isClickEnabled = value;
                OnPropertyChanged("IsClickEnabled");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Returning on an unchanged value stops repeated events; clicking an already
                // selected item in targeting mode sets true again and raises no TargetDesignated.
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                OnPropertyChanged("IsSelected");

                //
                // Test for 'one at a time'
                //
                if ( _isSelected )
                { 
                    _selectedModel = this;
                }

                // A deselect clears the shared record only when this instance holds it, so
                // deselecting an older item leaves a newer selection recorded.
                if ( _selectedModel == this && _isSelected == false )
                {
                    _selectedModel = null;
                }

                //
                // if in select mode, notify listeners
                //
                if ( this.MouseMode == MouseMode.Select )
                {
                    if ( IsSelected )
                    {
                        NotifyItemSelected();
                    }
                    else
                    {
                        NotifyItemDeselected();
                    }
                }
                else // we are in targeting mode.
                { 
                    NotifyTargetDesignated();
                }

                
            }
        }

        public event EventHandler TargetDesignated;
        private void NotifyTargetDesignated()
        {
            TargetDesignated?.Invoke(this, new EventArgs());
        }

        public event EventHandler ItemSelected;
        private void NotifyItemSelected()
        {
            ItemSelected?.Invoke(this, new EventArgs());
        }

        public event EventHandler ItemDeselected;
        private void NotifyItemDeselected()
        {
            ItemDeselected?.Invoke(this, new EventArgs());
        }

        public event EventHandler ItemMouseEnter;
        private void NotifyItemMouseEnter()
        {
            ItemMouseEnter?.Invoke(this, new EventArgs());
        }

        public event EventHandler ItemMouseLeave;
        private void NotifyItemMouseLeave()
        {
            ItemMouseLeave?.Invoke(this, new EventArgs());
        }

        public ObservableCollection<MenuItem> MenuItemList
        {
            get { return _menuItemList; }
            set
            {
                _menuItemList = value;
                OnPropertyChanged("MenuItemList");
            }
        }

        public void MouseEnter()
        {
            if (IsHoverEnabled == false)
            {
                return;
            }

            // we cannot push an object around the canvas by hovering over it.
            if ( IsSelected == true )
            {
                return;
            }

            // A value of 0.6 gives a partial highlight and also enables the tool button; the
            // subclass hook runs after listeners are told.
            CurrentOpacity = 0.6;
            NotifyItemMouseEnter();
            HandleMouseEnterActions();

        }

        public void MouseLeave()
        {
            if (IsHoverEnabled == false)
            {
                return;
            }
            // we cannot push an object around the canvas by hovering over it.
            if (IsSelected == true)
            {
                return;
            }

            CurrentOpacity = 0.0;
            NotifyItemMouseLeave();
            HandleMouseLeaveActions();
        }

        public void MouseClick()
        {
            if ( IsClickEnabled == false )
            {
                return;
            }

            // Otherwise, toggle selection or initiate target addressing
            if (this.MouseMode == MouseMode.Select)
            {
                IsSelected = !IsSelected;
            }
            else // targeting mode
            {
                IsSelected = true;
            }

            // Opacity follows the resulting selection, after the setter's events have already
            // fired.
            if (IsSelected == true)
            {
                CurrentOpacity = 1.0;
            }
            else
            {
                CurrentOpacity = 0.0;
            }

            HandleMouseClickActions();
        }

        /// <summary>
        /// Programmatic counterpart of a click. It applies the state regardless of IsClickEnabled
        /// and sets opacity the same way, but never calls HandleMouseClickActions.
        /// </summary>
        public void SetSelection(bool state)
        {
            IsSelected = state;
            if ( IsSelected == true )
            {
                CurrentOpacity = 1.0;
            }
            else
            {
                CurrentOpacity = 0.0;
            }
        }

        /// <summary>
        /// Changes only opacity, leaving IsSelected and events untouched; a later MouseLeave on an
        /// unselected item resets it to 0.
        /// </summary>
        public void Highlight(bool state)
        {
            if (state == true)
            {
                CurrentOpacity = 1.0;
            }
            else
            {
                CurrentOpacity = 0.0;
            }
        }

        public virtual void ToolsClick()
        {
            // Nothing happens unless InteractionElement is an InteractionPane. Clicks are disabled
            // while the menu is open, and the Closed handler attached here restores them.
            var hostCanvas = InteractionElement as InteractionPane;
            if (hostCanvas == null)
            {
                return;
            }

            hostCanvas.PopupMenu.IsOpen = true;
            hostCanvas.PopupMenu.Closed += PopupMenuClosed;
            IsClickEnabled = false;
        }

        private void PopupMenuClosed(object sender, RoutedEventArgs e)
        {
            var hostCanvas = InteractionElement as InteractionPane;
            if (hostCanvas == null)
            {
                return;
            }

            // Detaching the handler means each open adds one subscription and each close removes
            // one, so handlers do not pile up over repeated opens.
            hostCanvas.PopupMenu.Closed -= PopupMenuClosed;
            IsClickEnabled = true;
        }

        /// <summary>
        /// Actions to take when the object (eg chart band) owning this InteractionPane has the mouse
        /// enter the area bounded by the band on the canvas.
        /// </summary>
        public virtual void HandleMouseEnterActions()
        {           
        }

        /// <summary>
        /// Actions to take when the object (eg chart band) owning this InteractionPane has the mouse
        /// leave the area bounded by the band on the canvas.
        /// </summary>
        public virtual void HandleMouseLeaveActions()
        {            
        }

        /// <summary>
        /// Actions to take when this object (eg Chart band or axis) has a mouse click detected over it
        /// on the canvas.
        /// </summary>
        public virtual void HandleMouseClickActions()
        {           
        }

       

        /// <summary>
        /// Called when a user selects the Delete menu item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void DeleteItemClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
