/*
 * Tests the bus-location page against the in-test API. Each test first checks Ana in on bus 12,
 * which makes the API add a bus row, then renders the page and waits for its loader to go. One
 * test picks a listed destination. The other picks the option that asks for a typed destination.
 * Both read GetBusInfo back to see what was stored.
 */
using BraveTo.Models;
using BraveTo.Pages;
using Bunit;

namespace BraveTo.Tests;

public class BusLocationsTests : PageTest
{
    private async Task<IRenderedComponent<BusLocations>> RenderWithBus12()
    {
        await PostCheckInOfAna();
        var page = Render<BusLocations>();
        Loaded(page);
        return page;
    }

    [Fact]
    public async Task A_chosen_destination_is_saved()
    {
        var page = await RenderWithBus12();
        Assert.Equal("12", page.Find("tbody td").TextContent);

        await page.Find("td select").ChangeAsync("2");

        Assert.Equal("City Hall", (await Get<List<BusInfoModel>>("api/GetBusInfo")).Single().destination);
    }

    [Fact]
    public async Task Other_asks_for_a_destination_that_is_not_empty()
    {
        var page = await RenderWithBus12();

        await page.Find("td select").ChangeAsync("3");
        Assert.Contains("Enter Destination", page.Find("[role=dialog]").TextContent);
        await page.Find("[role=dialog] form").SubmitAsync(new());
        Assert.Contains("Destination can not be empty.", page.Markup);

        await page.Find("#destination").ChangeAsync("Library");
        await page.Find("[role=dialog] form").SubmitAsync(new());

        Assert.Empty(page.FindAll("[role=dialog]"));
        // A typed name becomes a new option as well as the stored destination, because the API
        // adds a destination it does not know to its list.
        Assert.Contains("Library", page.FindAll("td option").Select(option => option.TextContent));
        Assert.Equal("Library", (await Get<List<BusInfoModel>>("api/GetBusInfo")).Single().destination);
    }
}
