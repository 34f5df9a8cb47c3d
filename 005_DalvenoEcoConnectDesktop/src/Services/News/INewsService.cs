/*
 * The news shown on the welcome screen; NewsUpdated is raised after each load, successful or not.
 */
using System;
using System.Collections.Generic;
using Dalveno.EcoConnectDesktop.Model.News;

namespace Dalveno.EcoConnectDesktop.Services.News
{
    public interface INewsService
    {
        bool IsInitialised { get; }

        event EventHandler NewsUpdated;

        List<EcoConnectNewsItem> NewsItems { get; }
    }
}
