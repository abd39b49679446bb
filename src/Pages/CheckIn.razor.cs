/*
 * Blazor page logic for recording students as evacuated during an active emergency. Initialization
 * subscribes to the user service's username-change event, loads the username, then loads active
 * emergencies: with none it navigates home, and with exactly one it selects that one. The chosen
 * incident, the bus id and the username form the query for the grid of checked-in students. That
 * query is re-run after a bus id is saved, the incident is changed, a student is checked in or an
 * entry is deleted. Dispose removes the handler that initialization added.
 */
using BraveTo.Models;
using BraveTo.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.Json;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;
using Telerik.SvgIcons;

namespace BraveTo.Pages
{
    public partial class CheckIn : ComponentBase, IDisposable
    {  
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private UserService userService { get; set; }

        [Inject]
        private AzureApiService ApiService { get; set; }

        /// <summary>
        /// Cache for the combo box, filled on the first read. An empty list counts as "not
        /// fetched", so an empty server reply is fetched again on every read.
        /// </summary>
        List<StudentModel> students = new List<StudentModel>();
        StudentStatusNoteModel studentStatusNote = new StudentStatusNoteModel();

        bool isLoading;
        IEnumerable<EmergencyDetailModel> _activeIncidents;
        private int? _selectedIncident { get; set; }

        /// <summary>
        /// Holds busId from when editing starts, so CancelEdit can restore it.
        /// </summary>
        string originalBusId = "";
        private string? username = "";
        string busId = "";
        int? selectedStudent { get; set; }

        ObservableCollection<StudentCheckedInModel> _checkedInStudents;

        bool isEditingBusId = false;
        bool isEditingIncident = false;
        /// <summary>
        /// Holds the incident from when editing starts, for CancelEditIncident.
        /// </summary>
        int? _originalIncident = null!;
        int _totalStudents = 0;

        /// <summary>
        /// Kept in a field so Dispose removes the same delegate instance; a new lambda there would
        /// not match and would leave the subscription in place.
        /// </summary>
        Action? usernameChangedHandler;

        protected override async Task OnInitializedAsync()
        {
            isLoading = true;

            usernameChangedHandler = async () => await UpdateUsername();
            userService.OnUsernameChanged += usernameChangedHandler;

            await UpdateUsername();
            await GetActiveEmergencies();

            isLoading = false;
        }

      

        private async Task UpdateUsername()
        {
            username = await userService.GetUsernameAsync();
            // Needed when this runs from the service event, since Blazor re-renders on its own
            // only after its lifecycle methods and UI event handlers.
            StateHasChanged();
        }

        private async Task GetRemoteData(ComboBoxReadEventArgs args)
        {
            // The student list is fetched on the first read only; each read then gets the students
            // that match the typed filter, one page of them.
            if (students.Count == 0)
            {
                var response = await ApiService.GetResourceAsync("api/GetStudents");
                students = JsonSerializer.Deserialize<List<StudentModel>>(response);
            }

            // Applies the request's filter, sort and paging to the cached list. Total is the count
            // after filtering, which the combo box uses for paging.
            var result = students.ToDataSourceResult(args.Request);
            args.Data = result.Data;
            args.Total = result.Total;
        }

        private async Task GetActiveEmergencies()
        {
            try
            {
                var response = await ApiService.GetResourceAsync("api/GetActiveEmergenciesDetails");

                _activeIncidents = JsonSerializer.Deserialize<IEnumerable<EmergencyDetailModel>>(response);

                if(!_activeIncidents.Any())
                {
                    // With no active emergency there is nothing to check in against; the return
                    // skips the selection step.
                    NavigationManager.NavigateTo("/", false);
                    return;
                }
                else if(_activeIncidents.Count() == 1)
                {
                    // With several incidents, _selectedIncident stays null until the user picks
                    // one.
                    _selectedIncident = _activeIncidents.FirstOrDefault().incidentId;
                }
            }
            catch (Exception e)
            {
                // Rethrows with the original stack trace.
                throw;
            }
        }

        private async Task CheckInStudent(object input)
        {
            if (selectedStudent.HasValue)
            {
                studentStatusNote = new StudentStatusNoteModel();

                // If username is null, set it as "Anonymous"
                studentStatusNote.username = username == null ? "Anonymous" : username;
                
                studentStatusNote.studentStatus = "Evacuated";
                // HasValue was checked above, so this takes selectedStudent.Value. The check below
                // skips the request when the id is 0.
                studentStatusNote.studentId = selectedStudent == null ? 0 : selectedStudent.Value;
                studentStatusNote.bus = busId;
                // Requires an incident to be selected; .Value on a null int? throws
                // InvalidOperationException.
                studentStatusNote.incidentId = _selectedIncident.Value;
                //Set current time for dotnet backend to receive
                studentStatusNote.lastUpdated = DateTime.Now.ToUniversalTime();
 

                var jsonString = JsonSerializer.Serialize(studentStatusNote);
                StringContent httpContent = new StringContent(jsonString, Encoding.UTF8, "application/json");

                if(studentStatusNote.studentId != 0)
                {
                    await ApiService.CreateResourceAsync("api/UpdateStudentStatus", httpContent);

                    // The grid and _totalStudents are refreshed before the selection is cleared.
                    await GetStudentsByCheckIn();

                    // Clear after check in
                    selectedStudent = null;
                    StateHasChanged();
                }
            }
        }

        private void EditBusId()
        {
            originalBusId = busId;
            isEditingBusId = true;
        }

        private void CancelEdit()
        {
            busId = originalBusId;
            isEditingBusId = false;
        }

        private async Task HandleBusIdChange(ChangeEventArgs e)
        {
            // busId is updated even when blank. SaveBusId then leaves edit mode on only when the
            // value has non-whitespace text.
            busId = e.Value.ToString();
            await SaveBusId();
        }

        private async Task HandleIncidentChange()
        {
            // A selection made while not editing does not reload the grid.
            if (_selectedIncident.HasValue && isEditingIncident)
            {
                isEditingIncident = false;
                await GetStudentsByCheckIn();
            }
        }

        private async Task SaveBusId()
        {
            if (!string.IsNullOrWhiteSpace(busId))
            {
                isEditingBusId = false;
                await GetStudentsByCheckIn();
            }
        }

        private async Task GetStudentsByCheckIn()
        {
            try
            {
                if(username != null)
                {
                    // A null incident interpolates as an empty string. Bus and username are
                    // escaped, so a bus id of "12 A" is sent as "12%20A".
                    var response = await ApiService.GetResourceAsync($"api/GetStudentsByCheckIn?incidentId={_selectedIncident}&bus={Uri.EscapeDataString(busId ?? "")}&username={Uri.EscapeDataString(username)}");

                    _checkedInStudents = JsonSerializer.Deserialize<ObservableCollection<StudentCheckedInModel>>(response);

                    // On a null reply the collection becomes null and _totalStudents keeps its
                    // previous value.
                    if (_checkedInStudents != null)
                        _totalStudents = _checkedInStudents.Count();

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        private void EditIncident()
        {
            _originalIncident = _selectedIncident;
            isEditingIncident = true;
        }

        private void CancelEditIncident()
        {
            _selectedIncident = _originalIncident;
            isEditingIncident = false;
        }

        private void ResetAndStartOver()
        {
            // A single incident stays selected, since it was chosen automatically and there is no
            // other choice.
            if (_activeIncidents?.Count() > 1)
            {
                _selectedIncident = null;
            }

            busId = string.Empty;
            originalBusId = string.Empty;
            isEditingBusId = false;
            isEditingIncident = false;
            selectedStudent = null;
            // The grid is emptied locally; nothing is requested from the server.
            _checkedInStudents = new ObservableCollection<StudentCheckedInModel>();
        }

        private UserModel userModel = new();
        /// <summary>
        /// Blank or whitespace names are ignored; nothing is sent to the service.
        /// </summary>
        private async Task SaveUsername()
        {
            if (!string.IsNullOrWhiteSpace(userModel.Name))
            {
                await userService.SetUsernameAsync(userModel.Name);
            }
        }

        /// <summary>
        /// Form model whose DataAnnotations attributes drive form validation: a required name of at
        /// most 100 characters.
        /// </summary>
        private class UserModel
        {
            [Required(ErrorMessage = "Name is required")]
            [StringLength(100, ErrorMessage = "Name can't be longer than 100 characters")]
            public string Name { get; set; }
        }

        private async Task DeleteHandler(GridCommandEventArgs args)
        {
            isLoading = true;

            try
            {
                // The cast gives null for an item of any other type, and the delete is then
                // skipped.
                StudentCheckedInModel student = args.Item as StudentCheckedInModel;
            
                if(student != null)
                {
                    // The entry is deleted by its note id, then the grid is reloaded from the
                    // server.
                    await ApiService.DeleteResourceAsync($"api/DeleteReunificationEntry?noteId={student.noteId}");
                    await GetStudentsByCheckIn();
                }
            }
            finally
            {
                // Also when a request fails, so the loader does not stay over the grid; a failed
                // handler is not re-rendered by Blazor, so the render is asked for here.
                isLoading = false;
                StateHasChanged();
            }
        }

        public void Dispose()
        {
            // Without this, the service would keep a reference to the disposed page and keep
            // calling its handler.
            userService.OnUsernameChanged -= usernameChangedHandler;
        }
    }
}
