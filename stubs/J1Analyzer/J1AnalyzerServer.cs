// Stand-in for the J1 analyzer on its network (a device): an in-process gRPC server (HTTP/2 without
// TLS, as VComGrpc connects) on 127.0.0.1 at the port the program's link uses, serving
// J1AnalyzerService, J1PrinterService and J1DbService over one J1AnalyzerState.
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace J1Analyzer
{
    public sealed class J1AnalyzerServer : IAsyncDisposable
    {
        /// <summary>The port VComGrpc connects to.</summary>
        public const int PORT = 50051;

        /// <summary>The address to give the program as the analyzer's connection id.</summary>
        public const string ADDRESS = "127.0.0.1";

        readonly WebApplication _App;

        public J1AnalyzerState State { get; }

        public J1AnalyzerServer(J1AnalyzerState state)
        {
            State = state;
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Parse(ADDRESS), PORT, o => o.Protocols = HttpProtocols.Http2));
            builder.Services.AddGrpc();
            builder.Services.AddSingleton(state);
            _App = builder.Build();
            _App.MapGrpcService<J1AnalyzerService>();
            _App.MapGrpcService<J1PrinterService>();
            _App.MapGrpcService<J1DbService>();
        }

        public Task StartAsync() => _App.StartAsync();

        public async ValueTask DisposeAsync()
        {
            await _App.StopAsync();
            await _App.DisposeAsync();
        }
    }
}
