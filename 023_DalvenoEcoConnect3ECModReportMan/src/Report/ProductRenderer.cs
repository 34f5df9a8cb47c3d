/*
 * Renders a product component for the report engine: builds a fresh viewer of the product on a UI
 * thread, waits for it to load (or fail, or time out), lays it out at the component's size and
 * encodes it as PNG. The report server has no application, so it gets one UI thread of its own.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Dalveno.EcoConnect3.ECModReportManager.Model;

namespace Dalveno.EcoConnect3.ECModReportManager.Report;

/// <summary>
/// Renders one product component to PNG bytes. RenderAsync picks a UI dispatcher, builds the viewer
/// there, and waits for the first of three outcomes: load, load error or timeout. Render lays out
/// the loaded element and encodes it. ServerDispatcher lazily starts a single dedicated STA thread
/// that every server-mode call shares.
/// </summary>
internal static class ProductRenderer
{
    /// <summary>
    /// Sets both the pixel count and the DPI of the bitmap, so the image keeps the element's layout
    /// size at double resolution. For example, a 300×200 element becomes a 600×400 PNG at 192 dpi.
    /// </summary>
    private const double Scale = 2;
    /// <summary>
    /// RenderAsync returns null if neither LoadCompleted nor ErrorOnLoad fires within this time.
    /// </summary>
    private static readonly TimeSpan LoadTimeout = TimeSpan.FromMinutes(2);
    /// <summary>
    /// Guards the lazy start of the render thread, so concurrent server renders cannot start two
    /// threads.
    /// </summary>
    private static readonly object ServerDispatcherLock = new();
    private static Dispatcher _serverDispatcher;

    public static async Task<byte[]> RenderAsync(ProductModel product, double width, double height, bool runAsServer)
    {
        // Server mode, or a process without a WPF Application, uses the dedicated thread; the
        // desktop uses its own UI dispatcher.
        var dispatcher = runAsServer || Application.Current == null ? ServerDispatcher() : Application.Current.Dispatcher;
        // The handlers below complete this on the UI thread; asynchronous continuations keep the
        // awaiting code from running inline on that thread.
        var rendered = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The await covers only creating the viewer and starting its load; the bitmap arrives
        // later through rendered.
        await dispatcher.InvokeAsync(() =>
        {
            try
            {
                var viewer = product.CreateProductViewer();
                if (viewer == null)
                {
                    rendered.TrySetResult(null);
                    return;
                }
                // TrySetResult lets whichever comes first (load, error or exception) decide, and
                // later attempts are ignored. If the event carries no viewer, the viewer object's
                // own Viewer is used instead.
                viewer.LoadCompleted += (_, e) =>
                {
                    rendered.TrySetResult(Render(e.Viewer ?? viewer.Viewer as FrameworkElement, width, height));
                    viewer.Dispose();
                };
                viewer.ErrorOnLoad += (_, _) =>
                {
                    rendered.TrySetResult(null);
                    viewer.Dispose();
                };
                // The handlers are attached before the load starts, so a load that completes at
                // once is still seen.
                viewer.OnLoad();
            }
            catch (Exception e)
            {
                product.LogError($"Rendering {product.Name} failed: {e}");
                rendered.TrySetResult(null);
            }
        });
        // If the delay finishes first, the result is null and any later completion is dropped.
        var finished = await Task.WhenAny(rendered.Task, Task.Delay(LoadTimeout));
        return finished == rendered.Task ? rendered.Task.Result : null;
    }

    private static byte[] Render(FrameworkElement element, double width, double height)
    {
        if (element == null) return null;
        // The element is not hosted in a window, so it needs an explicit measure, arrange and
        // layout pass at the requested size before it can be drawn.
        element.Measure(new Size(width, height));
        element.Arrange(new Rect(0, 0, width, height));
        element.UpdateLayout();
        var bitmap = new RenderTargetBitmap((int)(width * Scale), (int)(height * Scale), 96 * Scale, 96 * Scale, PixelFormats.Pbgra32);
        bitmap.Render(element);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using var stream = new MemoryStream();
        encoder.Save(stream);
        return stream.ToArray();
    }

    private static Dispatcher ServerDispatcher()
    {
        lock (ServerDispatcherLock)
        {
            if (_serverDispatcher != null) return _serverDispatcher;
            // Blocks the caller until the new thread has stored its dispatcher, so the return
            // below never sees null.
            using var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                _serverDispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                // Pumps messages for the rest of the process; IsBackground keeps the thread from
                // holding the process open.
                Dispatcher.Run();
            }) { IsBackground = true, Name = "Report rendering" };
            // WPF elements need an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return _serverDispatcher;
        }
    }
}
