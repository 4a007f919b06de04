// Stand-in for Video Box's licence server (islicensevalid, createbonuscode, issaleopen, registerbonus):
// it answers every POST under /api/ with false, so it always refuses. It listens on ASPNETCORE_URLS.
var app = WebApplication.Create(args);
app.MapPost("/api/{call}", () => "false");
app.Run();
