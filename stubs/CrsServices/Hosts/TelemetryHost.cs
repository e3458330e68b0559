// Stand-in for the telemetry intake: usage metrics taken and dropped.
namespace CrsServices.Hosts;

/// <summary>
/// Telemetry intake: the OTLP/HTTP metric export of the program's usage metrics (TelemetryPipeline, protobuf
/// ExportMetricsServiceRequest) is POSTed to {telemetry}/v1/metrics. The stand-in takes the request and answers 200
/// with an empty ExportMetricsServiceResponse (an empty protobuf message is zero bytes).
/// </summary>
public static class TelemetryHost
{
    public static void MapTelemetryHost(this WebApplication app)
    {
        app.MapPost($"/{ServiceHosts.Telemetry}/v1/metrics", async (HttpRequest request) =>
        {
            await request.Body.CopyToAsync(Stream.Null);
            return Results.Bytes([], "application/x-protobuf");
        });
    }
}
