// Stand-in for the ESRI ArcGIS client map service tasks (ESRI.ArcGIS.Client.Tasks). There are no
// map services in this build: an identify reports failure, and a find completes with no results.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client.Tasks
{
    public enum LayerOption
    {
        all
    }

    public class TaskFailedEventArgs : EventArgs
    {
        public TaskFailedEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; }
    }

    public class IdentifyParameters
    {
        public LayerOption LayerOption { get; set; }
        public Envelope MapExtent { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Geometry.Geometry Geometry { get; set; }
        public SpatialReference SpatialReference { get; set; }
        public int Tolerance { get; set; }
    }

    public class IdentifyResult
    {
        public Graphic Feature { get; set; }

        public object Value { get; set; }
    }

    public class IdentifyEventArgs : EventArgs
    {
        public List<IdentifyResult> IdentifyResults { get; } = new List<IdentifyResult>();
    }

    public class IdentifyTask
    {
        private readonly string _url;

        public IdentifyTask()
        {
        }

        public IdentifyTask(string url)
        {
            _url = url;
        }

        public string Token { get; set; }

#pragma warning disable CS0067 // with no map service an identify only fails
        public event EventHandler<IdentifyEventArgs> ExecuteCompleted;
#pragma warning restore CS0067

        public event EventHandler<TaskFailedEventArgs> Failed;

        public void ExecuteAsync(IdentifyParameters parameters, object userToken = null)
        {
            // Failed is raised at once, before ExecuteAsync returns, and ExecuteCompleted never
            // is; the ArcGIS task queries the service and reports later.
            Failed?.Invoke(this, new TaskFailedEventArgs(new NotSupportedException($"No map service to identify features at '{_url}'.")));
        }
    }

    public class FindParameters
    {
        public List<int> LayerIds { get; } = new List<int>();
        public List<string> SearchFields { get; } = new List<string>();
        public string SearchText { get; set; }
        public SpatialReference SpatialReference { get; set; }
    }

    public class FindResult
    {
        public Graphic Feature { get; set; }
    }

    public class FindEventArgs : EventArgs
    {
        public List<FindResult> FindResults { get; } = new List<FindResult>();
    }

    public class FindTask
    {
        public FindTask(string url)
        {
        }

        public event EventHandler<FindEventArgs> ExecuteCompleted;

        public void ExecuteAsync(FindParameters parameters)
        {
            // Parameters and url are ignored, and ExecuteCompleted fires at once with an empty
            // FindResults list, before ExecuteAsync returns.
            ExecuteCompleted?.Invoke(this, new FindEventArgs());
        }
    }
}
