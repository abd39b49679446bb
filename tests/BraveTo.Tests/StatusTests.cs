/*
 * Tests the status board against the in-test API. RenderLoaded signs in as Amy and waits for the
 * board. Choose ticks the radio whose trimmed label is the given status inside the dialog, and
 * Save presses the dialog's primary button. The tests put notes in through the API before
 * rendering, then check the board's content and header filter, what a save writes, and the rule
 * that Reunification needs a parent or a named pickup person.
 */
using System.Net.Http.Json;
using BraveTo.Models;
using BraveTo.Pages;
using Bunit;

namespace BraveTo.Tests;

public class StatusTests : PageTest
{
    private IRenderedComponent<Status> RenderLoaded()
    {
        SignIn();
        var page = Render<Status>();
        Loaded(page);
        return page;
    }

    private static Task Choose(IRenderedComponent<Status> page, string status) =>
        page.FindAll("[role=dialog] label").Single(label => label.TextContent.Trim() == status).QuerySelector("input").ChangeAsync(true);

    private static Task Save(IRenderedComponent<Status> page) => page.Find("[role=dialog] button.btn-primary").ClickAsync(new());

    [Fact]
    public async Task The_board_shows_each_student_with_the_latest_status_and_filters()
    {
        await PostCheckInOfAna();
        // busId 1 is taken as the row the check-in just made; setting its destination gives the
        // board's Destination line.
        await ApiService.UpdateResourceAsync("api/EditBusDestination", JsonContent.Create(new BusInfoModel { busId = 1, destination = "City Hall" }));
        // This note has no incidentId, so the API files it under the active incident of Ana's
        // building. It has no bus either, so the board still takes bus 12 from the earlier note.
        await Post("api/UpdateStudentStatus", new StudentStatusNoteModel { studentId = 1001, studentStatus = "Reunification", pickupPerson = "Maria Lee", username = "Amy" });
        var page = RenderLoaded();

        Assert.Equal(8, page.FindAll("tbody tr").Count);
        var ana = page.Find("tbody td");
        // The first cell's colours come from the status option of the latest note, here
        // Reunification.
        Assert.StartsWith("background-color: #d1e7dd; color: #0f5132", ana.GetAttribute("style"));
        foreach (var text in new[] { "Lee, Ana", "Reunification", "Bus/Loc: 12", "Destination: City Hall", "Picked up by: Maria Lee" })
            Assert.Contains(text, ana.TextContent);

        // The header filter finds a student by id, and by name regardless of case, as "ortiz"
        // finding "Ortiz, Ben" shows.
        await page.Find("thead input").InputAsync("1001");
        Assert.Single(page.FindAll("tbody tr"));
        await page.Find("thead input").InputAsync("ortiz");
        Assert.Equal("Ortiz, Ben", page.Find("tbody h5").TextContent);
    }

    [Fact]
    public async Task Save_records_the_chosen_status_and_note()
    {
        await PostCheckInOfAna();
        var page = RenderLoaded();
        await page.Find("tbody td").ClickAsync(new());
        Assert.Contains("Bus # or Location: 12", page.Find("[role=dialog]").TextContent);

        await Choose(page, "Missing");
        await page.Find("[role=dialog] textarea").ChangeAsync("Seen near the gym");
        await Save(page);

        Assert.Empty(page.FindAll("[role=dialog]"));
        Assert.Contains("Missing", page.Find("tbody td").TextContent);
        // Index 0 is the newest note, because the API orders notes by lastUpdated, then noteId,
        // both descending.
        var note = (await Get<List<StudentStatusNoteModel>>("api/GetStudentStatusNotes?incidentId=1&studentId=1001"))[0];
        Assert.Equal(("Missing", "Seen near the gym"), (note.studentStatus, note.notes));
    }

    [Fact]
    public async Task Reunification_needs_a_parent_or_a_named_pickup_person()
    {
        var page = RenderLoaded();
        await page.Find("tbody td").ClickAsync(new());
        await Choose(page, "Reunification");
        Assert.Equal(new[] { "Select parent...", "Maria Lee", "John Lee", "Other " }, page.FindAll("[role=dialog] option").Select(option => option.TextContent));

        await page.Find("[role=dialog] select").ChangeAsync("0");
        await page.Find("[role=dialog] select").ChangeAsync("-1");
        await Save(page);
        Assert.Contains("Please select a parent.", page.Markup);

        // Value "2" takes the named-pickup path: Save now asks for a name instead of a parent.
        await page.Find("[role=dialog] select").ChangeAsync("2");
        await Save(page);
        Assert.Contains("Please enter a name for the person picking up the student.", page.Markup);

        await page.Find("input[placeholder='Enter name of person picking up student']").ChangeAsync("Aunt Sue");
        await Save(page);
        Assert.Contains("Picked up by: Aunt Sue", page.Find("tbody td").TextContent);

        // Reopening after that save and adding only a note must still save, which the closed
        // dialog shows.
        await page.Find("tbody td").ClickAsync(new());
        await page.Find("[role=dialog] textarea").ChangeAsync("Left by car");
        await Save(page);
        Assert.Empty(page.FindAll("[role=dialog]"));
    }
}
