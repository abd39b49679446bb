/*
 * Drives the check-in page as a signed-in user named Amy. CheckInAna picks the first emergency,
 * bus 12 and a student found by search, and each test goes on from that state. The tests then
 * check three things: the note the page saved, through the API; that a check-in is removed; and
 * that cancelled edits of bus or emergency leave the header as it was, while choosing another
 * emergency changes the count.
 */
using BraveTo.Models;
using BraveTo.Pages;
using Bunit;

namespace BraveTo.Tests;

public class CheckInTests : PageTest
{
    // Fire - North Elementary, bus 12, then "Lee, Ana" picked from what "lee" finds.
    private async Task<IRenderedComponent<CheckIn>> CheckInAna()
    {
        SignIn();
        var page = Render<CheckIn>();
        Loaded(page);
        await page.Find("select").ChangeAsync("0");
        await page.Find("input.form-control").ChangeAsync("12");
        await page.Find("input[placeholder='Add Student...']").InputAsync("lee");
        // "lee" also finds "Leeds, Hana", so the search is not an exact match; "Lee, Ana" comes
        // first and is the one clicked next.
        Assert.Equal(new[] { "Lee, Ana", "Leeds, Hana" }, page.FindAll("li").Select(item => item.TextContent));
        await page.Find("li").ClickAsync(new());
        Assert.Contains("Bus/Location: 12 (Checked in: 1)", page.Markup);
        return page;
    }

    [Fact]
    public async Task A_picked_student_is_checked_in_as_evacuated_on_the_bus()
    {
        var page = await CheckInAna();

        Assert.Equal("Lee, Ana", page.Find("tbody td").TextContent);
        var ana = (await Get<List<StudentStatusInfoModel>>("api/GetStudentStatusDetails")).Single(row => row.incidentId == 1 && row.studentId == 1001);
        Assert.Equal(("Evacuated", "12", "Amy"), (ana.studentStatus, ana.bus, ana.statusUpdatedBy));
    }

    [Fact]
    public async Task Delete_removes_the_check_in()
    {
        var page = await CheckInAna();

        await page.Find("button[title=Delete]").ClickAsync(new());

        Assert.Contains("Checked in: 0", page.Markup);
        Assert.Empty(page.FindAll("tbody tr"));
        // The query gives the same incident, bus and username as the note, because the API matches
        // all three exactly.
        Assert.Empty(await Get<List<StudentCheckedInModel>>("api/GetStudentsByCheckIn?incidentId=1&bus=12&username=Amy"));
    }

    [Fact]
    public async Task Bus_and_emergency_are_edited_cancelled_and_started_over()
    {
        var page = await CheckInAna();

        await page.Find("[title='Edit Bus']").ClickAsync(new());
        await page.Find("input.form-control").ChangeAsync("");
        await page.Find("button.btn-secondary").ClickAsync(new());
        Assert.Contains("Bus/Location: 12 (Checked in: 1)", page.Markup);

        await page.Find("[title='Edit Incident']").ClickAsync(new());
        await page.Find("select").ChangeAsync("-1");
        await page.Find("button.btn-secondary").ClickAsync(new());
        Assert.Contains("Bus/Location: 12 (Checked in: 1)", page.Markup);

        await page.Find("[title='Edit Incident']").ClickAsync(new());
        await page.Find("select").ChangeAsync("1");
        // The other emergency keeps bus 12 but counts only its own check-ins, so the count drops
        // to 0 while Ana's note stays under incident 1.
        Assert.Contains("Bus/Location: 12 (Checked in: 0)", page.Markup);

        await page.Find("button.mt-3").ClickAsync(new());
        Assert.Contains("Select emergency you are assisting with:", page.Markup);
    }
}
