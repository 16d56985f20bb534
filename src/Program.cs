using CalsaLor.Admin.Components;
using CalsaLor.Admin.Config;
using MudBlazor.Services;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddRazorComponents()
    .AddInteractiveServerComponents();

builder.Services.AddMudServices();

// ApiUrl in appsettings.json is the one address every service request goes to.
builder.Services.AddServicosDaApi(new Uri(builder.Configuration["ApiUrl"]!));

var app = builder.Build();

app.UseAntiforgery();

app.MapStaticAssets();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode();

app.Run();
