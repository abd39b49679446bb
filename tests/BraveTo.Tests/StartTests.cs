/*
 * Covers what comes before a page's work: the home menu, asking for and storing the user's name
 * through the browser-storage calls that bUnit plans, and sending the user home when the API lists
 * no active emergency. The name tests render CheckIn or Status by type from a render fragment, so
 * one test body serves both pages.
 */
using BraveTo.Pages;
using BraveTo.Services;
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace BraveTo.Tests;

public class StartTests : PageTest
{
    [Fact]
    public void Home_links_to_the_three_pages()
    {
        var app = Render<App>();

        Assert.Equal(new[] { "reunification", "status", "buslocations" }, app.FindAll("nav a").Select(link => link.GetAttribute("href")));
        Assert.Contains("BraveTo Reunification", app.Markup);
    }

    [Theory]
    [InlineData(typeof(CheckIn))]
    [InlineData(typeof(Status))]
    public async Task A_blank_name_is_refused_and_a_name_is_stored(Type page)
    {
        // getItem first answers null so that the page asks for a name; setItem is planned only for
        // "Amy", the name entered below.
        var getItem = JSInterop.Setup<string>("localStorage.getItem", "username").SetResult(null);
        var setItem = JSInterop.SetupVoid("localStorage.setItem", "username", "Amy");
        var cut = Render(builder => { builder.OpenComponent(0, page); builder.CloseComponent(); });
        Loaded(cut);
        await cut.Find("form").SubmitAsync(new());
        Assert.Contains("Name is required", cut.Markup);

        await cut.Find("input.form-control").ChangeAsync("Amy");
        // Submitted without awaiting, so the test can go on while the planned setItem call stays
        // pending until its result is set below.
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Single(setItem.Invocations));
        // As the browser's storage: once the write is done, a read gives the stored name.
        getItem.SetResult("Amy");
        setItem.SetVoidResult();

        cut.WaitForAssertion(() => Assert.DoesNotContain("Enter your name:", cut.Markup));
    }

    [Fact]
    public async Task A_blank_name_removes_the_stored_one()
    {
        await Services.GetRequiredService<UserService>().SetUsernameAsync("  ");

        // A name of only spaces counts as blank, so the stored name is removed and nothing is
        // written.
        Assert.Equal(new object[] { "username" }, JSInterop.VerifyInvoke("localStorage.removeItem").Arguments);
        Assert.Empty(JSInterop.Invocations["localStorage.setItem"]);
    }
}

public class NoActiveEmergencyTests : PageTest
{
    private class NoEmergencies : HttpMessageHandler
    {
        /// <summary>
        /// Every request, whatever its path or verb, gets status 200 with an empty JSON array, so
        /// no page finds an active emergency.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage { Content = new StringContent("[]") });
    }

    public NoActiveEmergencyTests() : base(new NoEmergencies()) { }

    [Theory]
    [InlineData(typeof(CheckIn))]
    [InlineData(typeof(Status))]
    [InlineData(typeof(BusLocations))]
    public void Each_page_sends_the_user_home(Type page)
    {
        SignIn();
        var navigation = Services.GetRequiredService<BunitNavigationManager>();
        navigation.NavigateTo("/somewhere");

        var cut = Render(builder => { builder.OpenComponent(0, page); builder.CloseComponent(); });

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/", navigation.Uri));
    }
}
