// Stand-in for BraveTo's back-end API, which is not in this repository: it loads seed.json at start,
// keeps the data in memory and computes every answer from it and from what the pages send.
using System.Text.Json;
using BraveTo.Models;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("http://localhost:7071");
builder.Services.AddCors();
// The pages deserialize case-sensitively, so the models' property names are written as declared.
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
app.UseCors(cors => cors.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());

var data = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!;
IEnumerable<EmergencyDetailModel> Active() => data.incidents.Where(incident => incident.endTime == null);
T Student<T>(StudentStatusInfoModel student, T model) where T : StudentModel
{
    model.studentId = student.studentId;
    model.firstName = student.firstName;
    model.lastName = student.lastName;
    model.gradeLevel = student.grade;
    model.buildingId = student.studentBuildingId;
    return model;
}

app.MapGet("api/GetActiveEmergenciesDetails", () => Active());

app.MapGet("api/GetStudents", () => data.students.Select(student => Student(student, new StudentModel())));

app.MapPost("api/UpdateStudentStatus", (StudentStatusNoteModel note) =>
{
    var building = data.students.FirstOrDefault(student => student.studentId == note.studentId)?.studentBuildingId;
    var incident = note.incidentId == null
        ? Active().FirstOrDefault(active => active.buildingId == building)
        : data.incidents.FirstOrDefault(any => any.incidentId == note.incidentId);
    if (incident == null)
        return Results.BadRequest("No incident for this note.");
    note.incidentId = incident.incidentId;
    note.noteId = data.notes.Select(other => other.noteId).DefaultIfEmpty().Max() + 1;
    data.notes.Add(note);
    if (!string.IsNullOrEmpty(note.bus) && !data.buses.Any(bus => bus.incidentId == incident.incidentId && bus.bus == note.bus))
        data.buses.Add(new BusInfoModel
        {
            busId = data.buses.Select(bus => bus.busId).DefaultIfEmpty().Max() + 1,
            incidentId = incident.incidentId,
            bus = note.bus,
            emergency = incident.name,
            campus = incident.campus
        });
    return Results.Ok();
});

app.MapGet("api/GetStudentsByCheckIn", (int incidentId, string? bus, string? username) =>
    from note in data.notes
    where note.incidentId == incidentId && note.bus == bus && note.username == username
    join student in data.students on note.studentId equals student.studentId
    select Student(student, new StudentCheckedInModel { noteId = note.noteId }));

app.MapDelete("api/DeleteReunificationEntry", (int noteId) => data.notes.RemoveAll(note => note.noteId == noteId));

app.MapGet("api/GetStudentStatusDetails", () =>
    from incident in Active()
    from student in data.students
    where student.studentBuildingId == incident.buildingId
    let notes = data.notes.Where(note => note.incidentId == incident.incidentId && note.studentId == student.studentId)
        .OrderBy(note => note.lastUpdated).ThenBy(note => note.noteId).ToList()
    let latest = notes.LastOrDefault(note => !string.IsNullOrEmpty(note.studentStatus))
    let option = data.statuses.FirstOrDefault(status => status.name == latest?.studentStatus)
    let bus = notes.LastOrDefault(note => !string.IsNullOrEmpty(note.bus))?.bus
    select new StudentStatusInfoModel
    {
        studentId = student.studentId,
        firstName = student.firstName,
        middleName = student.middleName,
        lastName = student.lastName,
        grade = student.grade,
        gender = student.gender,
        studentBuildingId = student.studentBuildingId,
        studentCampus = student.studentCampus,
        studentCampusName = student.studentCampusName,
        studentStatus = latest?.studentStatus,
        statusUpdatedBy = latest?.username,
        statusUpdateDate = latest?.lastUpdated?.UtcDateTime,
        statusDesc = option?.description,
        statusColor = option?.color,
        statusTextColor = option?.textColor,
        statusImage = option?.image,
        statusID = option?.id!,
        bus = bus,
        pickupPerson = notes.LastOrDefault(note => !string.IsNullOrEmpty(note.pickupPerson))?.pickupPerson,
        statusNotes = notes.LastOrDefault(note => !string.IsNullOrEmpty(note.notes))?.notes,
        destination = data.buses.FirstOrDefault(row => row.incidentId == incident.incidentId && row.bus == bus)?.destination,
        incidentId = incident.incidentId,
        incidentBuildingId = incident.buildingId,
        incidentCampusName = incident.campus,
        incidentStatus = incident.status
    });

app.MapGet("api/GetStudentStatusNotes", (int incidentId, int studentId) =>
    data.notes.Where(note => note.incidentId == incidentId && note.studentId == studentId)
        .OrderByDescending(note => note.lastUpdated).ThenByDescending(note => note.noteId));

app.MapGet("api/GetStudentPickupList", (int studentId) =>
    from pair in data.pairs
    where pair.studentId == studentId
    join parent in data.parents on pair.parentId equals parent.parentId
    select parent);

app.MapGet("api/GetStatuses", () => data.statuses);

app.MapGet("api/GetBusInfo", () => data.buses.Where(bus => Active().Any(incident => incident.incidentId == bus.incidentId)));

app.MapGet("api/GetDestinations", () => data.destinations);

app.MapPut("api/EditBusDestination", (BusInfoModel edited) =>
{
    var row = data.buses.FirstOrDefault(bus => bus.busId == edited.busId);
    if (row == null)
        return Results.NotFound();
    var destination = data.destinations.FirstOrDefault(known => known.destination == edited.destination);
    if (destination == null)
        data.destinations.Add(destination = new DestinationModel
        {
            id = data.destinations.Select(known => known.id).DefaultIfEmpty().Max() + 1,
            destination = edited.destination
        });
    row.destination = destination.destination;
    row.destinationId = destination.id;
    return Results.Ok();
});

app.Run();

public partial class Program;

class Seed
{
    public List<EmergencyDetailModel> incidents { get; set; } = new();
    public List<StudentStatusInfoModel> students { get; set; } = new();
    public List<ParentModel> parents { get; set; } = new();
    public List<StudentParentModel> pairs { get; set; } = new();
    public List<StatusOption> statuses { get; set; } = new();
    public List<DestinationModel> destinations { get; set; } = new();
    public List<BusInfoModel> buses { get; set; } = new();
    public List<StudentStatusNoteModel> notes { get; set; } = new();
}

record StatusOption(string id, string name, string description, string color, string textColor, string image);
