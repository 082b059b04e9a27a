// Stand-in for the service's gateway: it answers the liveness check that
// ConfigCacheHelper.CheckServiceStatus sends. Start it with --urls https://localhost:PORT.
var app = WebApplication.Create(args);
app.MapGet("/api/Alive", () => "OK");
app.Run();
