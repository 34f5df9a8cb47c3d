/*
 * Carries a workspace id requested from the welcome screen to the Layouts page, with a flag saying
 * the page must restore that workspace when it loads and a reference to its docking manager.
 * Cleanup clears all three, so a later visit starts with no pending request.
 */
using System.Windows.Threading;
using AvalonDock;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

using Dalveno.EcoConnect3.ECModChartBuilder;
using Dalveno.EcoConnectDesktop.Workspace;

namespace Dalveno.EcoConnectDesktop.ViewModel
{
    /// <summary>
    /// ViewModel for Layouts page.
    /// </summary>
    public class LayoutPageViewModel : NotifyPropertyChanged
    {
        private long _requestedLayoutId;

        private DockingManager _dockManagerRef;

        private bool _requireDeserialization;

        #region RequestedLayoutId

        //For circumstances where the welcome screen leads directly to a workspace;
        //As opposed to where the docking manager already exists

        public long RequestedLayoutId
        {
            get { return _requestedLayoutId; }
            set
            {
                _requestedLayoutId = value;
                OnPropertyChanged("RequestedLayoutId");
            }
        }
        public DockingManager DockManagerRef
        {
            get { return _dockManagerRef; }
            set { _dockManagerRef = value; OnPropertyChanged("DockManagerRef"); }
        }
        /// <summary>
        /// Unlike the other properties, changes here raise no notification, so bindings do not see
        /// updates.
        /// </summary>
        public bool RequireDeserialization
        {
            get => _requireDeserialization;
            set => _requireDeserialization = value;
        }

        #endregion

        public void Cleanup()
        {
            // Fields are reset directly, so no change notifications fire.
            _requestedLayoutId = 0;
            _requireDeserialization = false;
            _dockManagerRef = null;
        }


    }
}
