/*
 * Builds the web host with one shared DapperContext, report, sale and setting services created per
 * request, and attribute-routed controllers.
 */
using snaps_bk.Data;
using snaps_bk.Services;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddSingleton<DapperContext>();
builder.Services.AddScoped<ISaleService, SaleService>();
builder.Services.AddScoped<IReportsService, ReportService>();
builder.Services.AddScoped<ISettingService, SettingService>();
builder.Services.AddControllers();

var app = builder.Build();

app.MapControllers();

app.Run();
