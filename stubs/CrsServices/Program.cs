// Stand-in for the web services the Crash Recovery System calls: subscription (licence) service, config service,
// update service API, update (DrasaZo) server, file storage, VRS, vehicle data access service, graphic service,
// document service, OCR service, bearer-token service, handover protocol service, Azure App Configuration and
// telemetry intake. One program serves them all, each under its own path prefix (ServiceHosts), on the address
// that --urls names, e.g. `dotnet run --project stubs/CrsServices -- --urls http://127.0.0.1:5080`.
using CrsServices.Hosts;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

app.MapReachability();
app.MapAppConfigHost();
app.MapSubscriptionHost();
app.MapVehicleDataHost();
app.MapTokenHost();
app.MapTelemetryHost();
app.MapGraphicHost();
app.MapDocumentHost();
app.MapVrsHost();
app.MapUpdateApiHost();
app.MapUpdateHost();
app.MapFileStorageHost();
app.MapConfigHost();
app.MapHandoverHost();
app.MapOcrHost();

app.Run();
