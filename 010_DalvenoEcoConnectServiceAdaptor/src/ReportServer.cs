/*
 * The report server: reads its settings, signs in through EcoConnectAdaptor with the report service
 * account and answers report requests on a TCP port of this machine. A request is a ReportModel
 * (its template id) ending in <EOF>; the reply is the completed ReportModel (the PDF in base64, or
 * "Error", and the error messages), also ending in <EOF>. Reports are made one at a time.
 * Start: dotnet run --project 010_DalvenoEcoConnectServiceAdaptor
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dalveno.EcoConnect.ReportServiceCommon;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECIdentityManager;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect.ServiceAdaptor;

public static class ReportServer
{
    public static async Task Main()
    {
        ServiceLocator.SetLocatorProvider(() => new SimpleIocServiceLocator());
        SimpleIoc.Default.Register<ILoggingService>(() => new LoggingServiceDefaultImpl());
        SimpleIoc.Default.Register<ICredentialManager>(() => new CredentialManager());
        SimpleIoc.Default.Register(() => new WebServiceModuleLocator());

        var adaptor = EcoConnectAdaptor.GetInstance();
        await adaptor.Login();
        var host = new ReportServerHost(adaptor);
        host.Start(int.Parse(ConfigurationManager.AppSettings["ReportServerPort"] ?? "5190"));
        Console.WriteLine($"Report server listening on 127.0.0.1:{host.Port}");
        await host.Completion;
    }
}

public class ReportServerHost
{
    private const string EndOfMessage = "<EOF>";
    private readonly EcoConnectAdaptor _adaptor;
    private readonly SemaphoreSlim _oneReportAtATime = new(1, 1);
    private TcpListener _listener;
    private TaskCompletionSource<ReportModel> _pending;

    public ReportServerHost(EcoConnectAdaptor adaptor)
    {
        _adaptor = adaptor;
        _adaptor.OnReportCompleted += (_, e) => _pending?.TrySetResult(e.ReportModel);
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public Task Completion { get; private set; }

    /// <summary>Listens on 127.0.0.1 (port 0 = a free port) and serves each connection.</summary>
    public void Start(int port)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        Completion = Task.Run(async () =>
        {
            while (true)
            {
                var socket = await _listener.AcceptSocketAsync();
                _ = Task.Run(() => Serve(socket));
            }
        });
    }

    private async Task Serve(Socket socket)
    {
        using (socket)
        {
            var state = new StateObject { WorkSocket = socket };
            int read;
            while (!state.ContentBuilder.ToString().Contains(EndOfMessage)
                   && (read = await socket.ReceiveAsync(state.Buffer, SocketFlags.None)) > 0)
            {
                state.ContentBuilder.Append(Encoding.UTF8.GetString(state.Buffer, 0, read));
            }
            state.ReportModel.Parser(state.ContentBuilder.ToString());

            var report = await Generate(state.ReportModel.TemplateId);
            await socket.SendAsync(Encoding.UTF8.GetBytes(report.ToString()), SocketFlags.None);
            socket.Shutdown(SocketShutdown.Both);
        }
    }

    private async Task<ReportModel> Generate(long templateId)
    {
        await _oneReportAtATime.WaitAsync();
        try
        {
            _pending = new TaskCompletionSource<ReportModel>(TaskCreationOptions.RunContinuationsAsynchronously);
            await Task.Run(() => _adaptor.GenerateReport(templateId));
            return await _pending.Task;
        }
        finally
        {
            _oneReportAtATime.Release();
        }
    }
}
