/*
 * Starts the Blazor WebAssembly app by mounting App and HeadOutlet, then registers an HttpClient
 * rooted at the ApiBaseUrl setting, the API service built on it, browser local storage and the
 * user service.
 */
using Blazored.LocalStorage;
using BraveTo;
using BraveTo.Services;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.Configuration["ApiBaseUrl"]!) });
builder.Services.AddScoped<AzureApiService>();
builder.Services.AddBlazoredLocalStorageAsSingleton();
builder.Services.AddSingleton<UserService>();

await builder.Build().RunAsync();
