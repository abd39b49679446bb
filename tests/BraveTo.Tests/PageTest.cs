using System.Net.Http.Json;
using System.Text.Json;
using Blazored.LocalStorage;
using BraveTo.Services;
using Bunit;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace BraveTo.Tests;

/// <summary>
/// Renders the pages with the services that Program.cs registers, the API being the stand-in hosted
/// in the test with its seed data.
/// </summary>
public abstract class PageTest : BunitContext
{
    private readonly WebApplicationFactory<Program> api = new();
    protected readonly AzureApiService ApiService;

    protected PageTest(HttpMessageHandler handler = null)
    {
        ApiService = new AzureApiService(handler == null ? api.CreateClient() : new HttpClient(handler) { BaseAddress = new Uri("http://localhost/") });
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddSingleton(ApiService);
        Services.AddBlazoredLocalStorageAsSingleton();
        Services.AddSingleton<UserService>();
    }

    // A page is loaded once its loader is gone; after that it renders only from what the test does.
    protected static void Loaded<T>(IRenderedComponent<T> page) where T : Microsoft.AspNetCore.Components.IComponent =>
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("[title=Loading]")));

    protected void SignIn() => JSInterop.Setup<string>("localStorage.getItem", "username").SetResult("Amy");

    protected async Task<T> Get<T>(string path) => JsonSerializer.Deserialize<T>(await ApiService.GetResourceAsync(path));

    protected Task Post(string path, object body) => ApiService.CreateResourceAsync(path, JsonContent.Create(body));

    // Ana Lee checked in on bus 12 of the Fire incident, as the check-in page sends it.
    protected Task PostCheckInOfAna() =>
        Post("api/UpdateStudentStatus", new BraveTo.Models.StudentStatusNoteModel { incidentId = 1, studentId = 1001, studentStatus = "Evacuated", bus = "12", username = "Amy" });

    protected override void Dispose(bool disposing)
    {
        api.Dispose();
        base.Dispose(disposing);
    }
}
