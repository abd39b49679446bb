/*
 * Serves the status page: once a user name is known, it loads the student status list and the
 * status choices from the API service, then loads the active emergencies and navigates to the root
 * path when none are active. Clicking a student opens a modal window that loads that student's
 * notes. Choosing Reunification loads the pickup list and shows a parent dropdown, with a
 * free-text name field when Other is picked. Save posts one note record and reloads the list;
 * closing the window clears the edit state and also reloads it. All views are built by hand in
 * BuildRenderTree and its helpers from the page's private fields.
 */
using BraveTo.Models;
using BraveTo.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Text;
using System.Text.Json;
using System.Collections.ObjectModel;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace BraveTo.Pages
{
    /// <summary>
    /// Binds the component to the "/status" path; the class builds its render tree in code instead
    /// of a markup template.
    /// </summary>
    [Route("/status")]
    public class Status : ComponentBase, IDisposable
    {

        /// <summary>
        /// Services filled in by dependency injection: navigation for leaving the page, the user
        /// service that holds the entered name, and the API service that all GET and POST requests
        /// go through.
        /// </summary>
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private UserService userService { get; set; }
        [Inject] private AzureApiService ApiService { get; set; }



        /// <summary>
        /// Starts as an empty collection so the Count check in BuildRenderTree is valid before the
        /// first load. Each GetStudentStatus call replaces the whole collection instead of updating
        /// it.
        /// </summary>
        private ObservableCollection<StudentStatusInfoModel> _studentStatusInfo = new ObservableCollection<StudentStatusInfoModel>();
        /// <summary>
        /// Notes for the student open in the modal, replaced by each GetNotes call.
        /// </summary>
        private ObservableCollection<StudentStatusNoteModel> _studentNotes = new ObservableCollection<StudentStatusNoteModel>();

        /// <summary>
        /// Drives the full-page loader; isLoadingModal drives the second loader, which sits inside
        /// the modal window and is shown only during the Save post.
        /// </summary>
        private bool isLoading = false;

        private string username = "";
        /// <summary>
        /// Model of the name form shown while no user name is known; its attributes make a blank
        /// name or one over 100 characters fail validation, so SaveUsername only runs on a valid
        /// name.
        /// </summary>
        private UserModel userModel = new UserModel();
        private bool isLoadingModal = false;
        private class UserModel
        {
            [Required(ErrorMessage = "Name is required")]
            [StringLength(100, ErrorMessage = "Name can't be longer than 100 characters")]
            public string Name { get; set; }
        }

        /// <summary>
        /// Bound to the window's Visible attribute; EditRow sets it after the notes load, and Save
        /// and VisibleChangedHandler clear it.
        /// </summary>
        bool isModalVisible { get; set; }
        private IEnumerable<StatusOptionModel> _statusOptions;

        /// <summary>
        /// The grid row being edited. The radio group writes the chosen status straight into this
        /// object, which is also an item of _studentStatusInfo, so the grid shows the edit before
        /// it is saved.
        /// </summary>
        private StudentStatusInfoModel _selectedRow { get; set; }

        /// <summary>
        /// True only after the status was switched to Reunification in this edit; controls whether
        /// the parent dropdown renders and whether Save demands a parent.
        /// </summary>
        private bool _showParentDropDown = false;
        /// <summary>
        /// Pickup list for the selected student, with an extra entry whose firstName is "Other"
        /// appended by GetParents.
        /// </summary>
        private IEnumerable<ParentModel> _parents;

        /// <summary>
        /// Value picked in the parent dropdown; Save sends it as the pickup person unless its
        /// trimmed text is "Other".
        /// </summary>
        private string? _selectedParent;
        private string? _otherParentName;
        /// <summary>
        /// Set by ParentChangeHandler when the chosen parent is "Other"; shows the free-text name
        /// input and makes that name required in Save.
        /// </summary>
        private bool _otherParent = false;

        /// <summary>
        /// Filled by the reference capture in RenderWindowContent, so it is set only once the modal
        /// content has rendered. ShowNotification is called only from Save, whose button is inside
        /// that content.
        /// </summary>
        private TelerikNotification _notification;

        private string? _newNote;

        private IEnumerable<EmergencyDetailModel> _activeIncidents;

        /// <summary>
        /// The handler is kept in a field so Dispose can remove the same delegate instance; a new
        /// lambda there would not match and would leave the subscription in place.
        /// </summary>
        private Action _usernameChangedHandler;

        /// <summary>
        /// Loads the name first, because the student list and status choices are fetched only when
        /// a name exists. The emergency check runs in both cases, so a page with no active incident
        /// redirects even before a name is entered.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isLoading = true;
            // Subscribe to username changes
            _usernameChangedHandler = async () => await UpdateUsername();
            // The subscription keeps username current when the service reports a change.
            userService.OnUsernameChanged += _usernameChangedHandler;

            // Initial load of username
            await UpdateUsername();
            // With a stored name, the form model is prefilled and the data loads at once. Without
            // one, BuildRenderTree shows the name form, and SaveUsername loads the data later.
            if (  !string.IsNullOrWhiteSpace(username))
            {
                userModel.Name = username;
                await GetStudentStatus();
                await GetStatusOptions();
            }

            await GetActiveEmergencies();
            isLoading = false;
        }

        /// <summary>
        /// Fetches the active emergencies. When the list is empty, it navigates to "/" without a
        /// full reload and without replacing the history entry, so the status page is only usable
        /// during an incident.
        /// </summary>
        private async Task GetActiveEmergencies()
        {
            try
            {

                var content = await ApiService.GetResourceAsync($"api/GetActiveEmergenciesDetails");
                _activeIncidents = JsonSerializer.Deserialize<IEnumerable<EmergencyDetailModel>>(content);

                if (!_activeIncidents.Any())
                {
                    NavigationManager.NavigateTo("/", false, false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }



        /// <summary>
        /// Reads the current name from the user service and rerenders. It runs once at start-up and
        /// again on every OnUsernameChanged event.
        /// </summary>
        private async Task UpdateUsername()
        {

            username = await userService.GetUsernameAsync();
            StateHasChanged(); // Force UI update
        }


        /// <summary>
        /// Replaces _studentStatusInfo with the server's list. Callers wrap it in isLoading, and
        /// Save and VisibleChangedHandler use it to discard in-place edits made through the radio
        /// group.
        /// </summary>
        private async Task GetStudentStatus()
        {
            try
            {


                var content = await ApiService.GetResourceAsync($"api/GetStudentStatusDetails");
                _studentStatusInfo = JsonSerializer.Deserialize<ObservableCollection<StudentStatusInfoModel>>(content);

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the notes for one student within one incident, both passed as query parameters.
        /// </summary>
        private async Task GetNotes(int incidentId, int studentId)
        {
            try
            {
                var content = await ApiService.GetResourceAsync($"api/GetStudentStatusNotes?incidentId={incidentId}&studentId={studentId}");
                _studentNotes = JsonSerializer.Deserialize<ObservableCollection<StudentStatusNoteModel>>(content);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the pickup list and appends an entry with firstName "Other" so the dropdown offers
        /// a free-text choice. If the response deserializes to null, nothing is appended and
        /// _parents becomes null.
        /// </summary>
        private async Task GetParents(int studentId)
        {
            try
            {
                var content = await ApiService.GetResourceAsync($"api/GetStudentPickupList?&studentId={studentId}");
                var model = JsonSerializer.Deserialize<List<ParentModel>>(content);


                model?.Add(new ParentModel
                {
                    firstName = "Other"
                });
                _parents = model;

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the choices for the status radio group; each option's name serves as both its text
        /// and its value.
        /// </summary>
        private async Task GetStatusOptions()
        {
            try
            {
                var content = await ApiService.GetResourceAsync($"api/GetStatuses");
                _statusOptions = JsonSerializer.Deserialize<IEnumerable<StatusOptionModel>>(content);

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds an inline style from the row's colours. For example, statusColor "#c00" and
        /// statusTextColor "#fff" give "background-color: #c00; color: #fff". A null statusColor
        /// gives an empty string, and the text colour is then ignored.
        /// </summary>
        private string GetConditionalCellStyle(StudentStatusInfoModel rowData)
        {
            if (rowData.statusColor != null)
                return "background-color: " + rowData.statusColor + "; color: " + rowData.statusTextColor;
            return string.Empty;
        }

        /// <summary>
        /// Opens the editor for one row. The notes are fetched before isModalVisible is set, so the
        /// window opens with the history already loaded.
        /// </summary>
        private async Task EditRow(StudentStatusInfoModel rowData)
        {

            isLoading = true;
            _selectedRow = rowData;
            await GetNotes(rowData.incidentId, rowData.studentId);
            isLoading = false;
            isModalVisible = true;



        }

        /// <summary>
        /// Checks run in order: an empty Other name stops with a message, then a missing parent
        /// while the dropdown is shown stops with a message. Only then is one note record posted,
        /// and the form is reset and the list reloaded.
        /// </summary>
        private async Task Save()
        {

            // Returns at once so the free-text name is never sent empty when Other is chosen.
            if (_otherParent && string.IsNullOrWhiteSpace(_otherParentName))
            {
                ShowNotification("Please enter a name for the person picking up the student.");
                return;
            }

            // A status changed to Reunification in this edit must carry a pickup person. The parent
            // dropdown is shown only then, so a note for a student already reunified is saved.
            if (_showParentDropDown && string.IsNullOrWhiteSpace(_selectedParent))
            {
                ShowNotification("Please select a parent.");
            }
            else
            {

                try
                {
                    // Empty status or note text becomes null. When the chosen parent is "Other",
                    // the typed name replaces it as pickupPerson. Otherwise the dropdown value is
                    // sent, which is null when no dropdown was shown.
                    var studentStatus = new StudentStatusNoteModel
                    {
                        studentId = _selectedRow.studentId,
                        studentStatus = string.IsNullOrEmpty(_selectedRow.studentStatus) ? null : _selectedRow.studentStatus,
                        notes = string.IsNullOrEmpty(_newNote) ? null : _newNote,
                        pickupPerson = _selectedParent?.Trim() == "Other" ? _otherParentName : _selectedParent,
                        lastUpdated = DateTime.Now.ToUniversalTime(),
                        username = username
                    };

                    var json = JsonSerializer.Serialize(studentStatus);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");
                    // isLoadingModal is cleared only after the post returns. If the post throws,
                    // the exception propagates and the modal keeps its state.
                    isLoadingModal = true;
                    await ApiService.CreateResourceAsync($"api/UpdateStudentStatus", content);
                    isLoadingModal = false;
                    // Clean up the modal and temporary variables
                    isModalVisible = false;
                    // These resets mirror those in VisibleChangedHandler, so the next EditRow
                    // starts with no parent, no Other name and no draft note.
                    _selectedRow = null;
                    _showParentDropDown = false;
                    _selectedParent = null;
                    _otherParentName = null;
                    _otherParent = false;
                    _newNote = null;
                    isLoading = true;
                    await GetStudentStatus(); //Get updated list of student statuses
                    isLoading = false;

                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            
        }

        /// <summary>
        /// Called when the window's visibility changes, including through its Close action. On
        /// close it drops every edit field and reloads the list, which undoes any status the radio
        /// group wrote into the row without saving.
        /// </summary>
        private async Task VisibleChangedHandler(bool currVisible)
        {
            isModalVisible = currVisible;

            if (!currVisible)
            {
                _selectedRow = null;
                _showParentDropDown = false;
                _selectedParent = null;
                _otherParentName = null;
                _otherParent = false;
                _newNote = null;
                isLoading = true;
                await GetStudentStatus(); //Get updated list of student statuses
                isLoading = false;
            }
        }

        /// <summary>
        /// Runs on the radio group's OnChange after the new value is in _selectedRow. Reunification
        /// fetches the pickup list before showing the dropdown; any other status hides it and
        /// clears every parent choice, so a stale pickup person is not sent.
        /// </summary>
        private async Task StatusChangeHandler()
        {
            if (_selectedRow.studentStatus == "Reunification")
            {
                isLoading = true;
                await GetParents(_selectedRow.studentId);
                isLoading = false;
                _showParentDropDown = true;
            }
            else
            {
                _showParentDropDown = false;
                _otherParent = false;
                _otherParentName = null;
                _selectedParent = null;
            }
        }

        /// <summary>
        /// Shows the free-text name input only while the trimmed selection equals "Other".
        /// </summary>
        private async Task ParentChangeHandler()
        {
            if (_selectedParent?.Trim() == "Other")
            {
                _otherParent = true;
            }
            else
            {
                _otherParent = false;
            }
        }

        /// <summary>
        /// Shows an error-themed message that can be closed by hand and closes itself after 5000
        /// ms.
        /// </summary>
        private void ShowNotification(string message)
        {
            _notification.Show(new NotificationModel
            {
                Text = message,
                CloseAfter = 5000,
                ThemeColor = "error",
                Closable = true
            });
        }

        /// <summary>
        /// Called only after the form's data-annotation validation passes. It stores the name
        /// through the user service, then loads the student list and status choices that
        /// OnInitializedAsync skipped.
        /// </summary>
        private async Task SaveUsername()
        {
            isLoading = true;
            if (!string.IsNullOrWhiteSpace(userModel.Name))
            {
                await userService.SetUsernameAsync(userModel.Name);
            }
            await GetStudentStatus();
            await GetStatusOptions();

            isLoading = false;
        }

        /// <summary>
        /// Sequence numbers are fixed per position, as the renderer's diffing expects. The name
        /// form and the grid are exclusive, so with a name but an empty list neither is shown. The
        /// window is always part of the tree and appears only while isModalVisible is true.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Status")));
            builder.CloseComponent();

            // The page loader goes right after the title so it overlays the rest of the content.
            RenderLoader(builder, 2, isLoading);

            builder.AddMarkupContent(3, "<h3>Status</h3>");

            if (string.IsNullOrWhiteSpace(username))
            {
                builder.OpenComponent<EditForm>(4);
                builder.AddAttribute(5, "Model", userModel);
                builder.AddAttribute(6, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveUsername));
                builder.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)RenderUsernameForm);
                builder.CloseComponent();
            }
            else if (_studentStatusInfo.Count > 0)
            {
                // The row template draws each student as one cell. The single column exists for
                // its filter row: typing there matches FullNameWithID with Contains, and the
                // filter buttons are hidden.
                builder.OpenComponent<TelerikGrid<StudentStatusInfoModel>>(8);
                builder.AddAttribute(9, "Data", _studentStatusInfo);
                builder.AddAttribute(10, "Height", "550px");
                builder.AddAttribute(11, "ScrollMode", GridScrollMode.Scrollable);
                builder.AddAttribute(12, "FilterMode", GridFilterMode.FilterRow);
                builder.AddAttribute(13, "RowTemplate", (RenderFragment<StudentStatusInfoModel>)(rowData => row => RenderStudentRow(row, rowData)));
                builder.AddAttribute(14, "GridColumns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(0);
                    columns.AddAttribute(1, "Field", "FullNameWithID");
                    columns.AddAttribute(2, "Title", "Student Status");
                    columns.AddAttribute(3, "Filterable", true);
                    columns.AddAttribute(4, "DefaultFilterOperator", FilterOperator.Contains);
                    columns.AddAttribute(5, "ShowFilterCellButtons", false);
                    columns.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // A modal window that does not close on overlay clicks, so the only ways out are its
            // Close action, which reaches VisibleChangedHandler, and a successful Save.
            builder.OpenComponent<TelerikWindow>(15);
            builder.AddAttribute(16, "Modal", true);
            builder.AddAttribute(17, "Visible", isModalVisible);
            builder.AddAttribute(18, "CloseOnOverlayClick", false);
            builder.AddAttribute(19, "Centered", true);
            builder.AddAttribute(20, "Height", "700px");
            builder.AddAttribute(21, "Width", "400px");
            builder.AddAttribute(22, "VisibleChanged", EventCallback.Factory.Create<bool>(this, VisibleChangedHandler));
            builder.AddAttribute(23, "WindowTitle", (RenderFragment)(title => title.AddContent(0, _selectedRow.FullName)));
            builder.AddAttribute(24, "WindowContent", (RenderFragment)RenderWindowContent);
            builder.AddAttribute(25, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(0);
                actions.AddAttribute(1, "Name", "Close");
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps the loader in a region, so its inner sequence numbers start at 0 each time. This
        /// lets it be emitted at sequence 2 on the page and at 71 inside the window without
        /// clashing.
        /// </summary>
        private static void RenderLoader(RenderTreeBuilder builder, int sequence, bool visible)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikLoaderContainer>(0);
            builder.AddAttribute(1, "OverlayThemeColor", "light");
            builder.AddAttribute(2, "Visible", visible);
            builder.AddAttribute(3, "Text", (string?)null);
            builder.AddAttribute(4, "Class", "initial-data-loader");
            builder.AddAttribute(5, "Template", (RenderFragment)(template =>
            {
                template.OpenComponent<TelerikLoader>(0);
                template.AddAttribute(1, "Type", LoaderType.ConvergingSpinner);
                template.AddAttribute(2, "Size", "lg");
                template.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the body of the name form. The validator and summary show the data-annotation
        /// messages for userModel.
        /// </summary>
        private RenderFragment RenderUsernameForm(EditContext context) => form =>
        {
            form.OpenComponent<DataAnnotationsValidator>(0);
            form.CloseComponent();
            form.OpenComponent<ValidationSummary>(1);
            form.CloseComponent();

            form.OpenElement(2, "div");
            form.AddAttribute(3, "class", "row");
            form.OpenElement(4, "div");
            form.AddAttribute(5, "class", "col-md-12");
            form.AddMarkupContent(6, "<h5>Enter your name:</h5>");
            form.OpenElement(7, "input");
            form.AddAttribute(8, "type", "text");
            form.AddAttribute(9, "class", "form-control");
            // Manual two-way binding: the value is written from the model, onchange copies the
            // text back, and SetUpdatesAttributeName tells the renderer that this event updates
            // the value attribute.
            form.AddAttribute(10, "value", BindConverter.FormatValue(userModel.Name));
            form.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, value => { userModel.Name = value; }, userModel.Name));
            form.SetUpdatesAttributeName("value");
            form.CloseElement();
            form.AddMarkupContent(12, "<button type=\"submit\" class=\"btn btn-primary mt-3\">Save</button>");
            form.CloseElement();
            form.CloseElement();
        };

        /// <summary>
        /// Renders one student as a single table cell. Clicking the cell or the underlined status
        /// opens the editor for that row. The Bus/Loc, Destination and Picked up by lines appear
        /// only when their values are non-empty.
        /// </summary>
        private void RenderStudentRow(RenderTreeBuilder row, StudentStatusInfoModel rowData)
        {
            row.OpenElement(0, "td");
            // The border rule is appended after a semicolon, so an empty colour style still yields
            // a valid ";border-bottom:inset".
            row.AddAttribute(1, "style", GetConditionalCellStyle(rowData) + ";border-bottom:inset");
            row.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRow(rowData)));

            row.OpenElement(3, "div");
            row.AddAttribute(4, "class", "row");

            row.OpenElement(5, "div");
            row.AddAttribute(6, "class", "col-5");
            row.OpenElement(7, "h5");
            row.AddAttribute(8, "class", "mb-1");
            row.AddContent(9, rowData.FullName);
            row.CloseElement();
            row.OpenElement(10, "p");
            row.AddAttribute(11, "class", "mb-1");
            row.AddMarkupContent(12, "<strong>Id:</strong> ");
            row.AddContent(13, rowData.studentId);
            row.CloseElement();
            row.CloseElement();

            row.OpenElement(14, "div");
            row.AddAttribute(15, "class", "col");
            row.OpenElement(16, "p");
            row.AddAttribute(17, "class", "mb-1");
            row.AddMarkupContent(18, "<strong>Grade:</strong> ");
            row.AddContent(19, rowData.grade);
            row.CloseElement();
            row.OpenElement(20, "p");
            row.AddAttribute(21, "class", "mb-1");
            row.AddMarkupContent(22, "<strong>Status:</strong> ");
            row.OpenElement(23, "span");
            row.AddAttribute(24, "style", "cursor: pointer;");
            row.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRow(rowData)));
            row.OpenElement(26, "u");
            row.AddContent(27, rowData.studentStatus);
            row.CloseElement();
            row.AddMarkupContent(28, " <i class=\"fa-solid fa-pen\"></i>");
            row.CloseElement();
            row.CloseElement();
            row.CloseElement();

            row.CloseElement();

            row.OpenElement(29, "div");
            row.AddAttribute(30, "class", "row");
            row.OpenElement(31, "div");
            row.AddAttribute(32, "class", "col");
            row.OpenElement(33, "p");
            row.AddAttribute(34, "class", "mb-1");
            row.AddMarkupContent(35, "<strong>Campus:</strong> ");
            row.AddContent(36, rowData.studentCampusName);
            row.CloseElement();
            if (!string.IsNullOrEmpty(rowData.bus))
            {
                row.OpenElement(37, "p");
                row.AddAttribute(38, "class", "mb-1");
                row.AddMarkupContent(39, "<strong>Bus/Loc:</strong> ");
                row.AddContent(40, rowData.bus);
                row.CloseElement();
            }
            if (!string.IsNullOrEmpty(rowData.destination))
            {
                row.OpenElement(41, "p");
                row.AddAttribute(42, "class", "mb-1");
                row.AddMarkupContent(43, "<strong>Destination:</strong> ");
                row.AddContent(44, rowData.destination);
                row.CloseElement();
            }
            if (!string.IsNullOrEmpty(rowData.pickupPerson))
            {
                row.OpenElement(45, "p");
                row.AddAttribute(46, "class", "mb-1");
                row.AddMarkupContent(47, "<strong>Picked up by:</strong> ");
                row.AddContent(48, rowData.pickupPerson);
                row.CloseElement();
            }
            row.CloseElement();
            row.CloseElement();

            row.CloseElement();
        }

        /// <summary>
        /// Builds the modal body from the shared fields: the status radio group, the parent
        /// dropdown when Reunification was chosen, the free-text name when Other was chosen, the
        /// previous-notes grid, the note box, the Save button, the notification and the modal
        /// loader.
        /// </summary>
        private void RenderWindowContent(RenderTreeBuilder content)
        {
            content.OpenElement(0, "div");
            content.AddAttribute(1, "class", "row p-3");
            content.OpenElement(2, "div");
            content.AddAttribute(3, "class", "col");
            content.OpenComponent<TelerikRadioGroup<StatusOptionModel, string>>(4);
            content.AddAttribute(5, "Data", _statusOptions);
            content.AddAttribute(6, "OnChange", EventCallback.Factory.Create<object>(this, StatusChangeHandler));
            content.AddAttribute(7, "TextField", "name");
            content.AddAttribute(8, "ValueField", "name");
            // Value, ValueChanged and ValueExpression together form a two-way binding onto
            // _selectedRow.studentStatus, so the choice lands directly on the grid's row object.
            content.AddAttribute(9, "Value", _selectedRow.studentStatus);
            content.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _selectedRow.studentStatus = value; }));
            content.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => _selectedRow.studentStatus));
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();

            if (_showParentDropDown)
            {
                content.OpenElement(12, "div");
                content.AddAttribute(13, "class", "row p-3");
                content.OpenElement(14, "div");
                content.AddAttribute(15, "class", "col");
                content.OpenComponent<TelerikDropDownList<ParentModel, string>>(16);
                content.AddAttribute(17, "Data", _parents);
                content.AddAttribute(18, "OnChange", EventCallback.Factory.Create<object>(this, ParentChangeHandler));
                // The parent's fullName is both the text shown and the value stored in
                // _selectedParent.
                content.AddAttribute(19, "TextField", "fullName");
                content.AddAttribute(20, "ValueField", "fullName");
                content.AddAttribute(21, "DefaultText", "Select parent...");
                content.AddAttribute(22, "Value", _selectedParent);
                content.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _selectedParent = value; }));
                content.AddAttribute(24, "ValueExpression", (Expression<Func<string?>>)(() => _selectedParent));
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();

                if (_otherParent)
                {
                    content.OpenElement(25, "div");
                    content.AddAttribute(26, "class", "row p-3");
                    content.OpenElement(27, "div");
                    content.AddAttribute(28, "class", "col");
                    content.OpenElement(29, "input");
                    content.AddAttribute(30, "type", "text");
                    content.AddAttribute(31, "class", "form-control");
                    content.AddAttribute(32, "placeholder", "Enter name of person picking up student");
                    content.AddAttribute(33, "value", BindConverter.FormatValue(_otherParentName));
                    content.AddAttribute(34, "onchange", EventCallback.Factory.CreateBinder(this, value => { _otherParentName = value; }, _otherParentName));
                    content.SetUpdatesAttributeName("value");
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }
            }

            content.OpenElement(35, "div");
            content.AddAttribute(36, "class", "row text-center p-3");
            content.OpenElement(37, "div");
            content.AddAttribute(38, "class", "col");
            content.AddMarkupContent(39, "<strong>Previous Notes</strong>");
            content.OpenComponent<TelerikGrid<StudentStatusNoteModel>>(40);
            content.AddAttribute(41, "Data", _studentNotes);
            content.AddAttribute(42, "Height", "200px");
            content.AddAttribute(43, "ScrollMode", GridScrollMode.Scrollable);
            content.AddAttribute(44, "FilterMode", GridFilterMode.FilterRow);
            content.AddAttribute(45, "Class", "no-headers-grid");
            // Notes use a row template in a grid whose header is hidden by a CSS class; the single
            // column only supplies a title.
            content.AddAttribute(46, "RowTemplate", (RenderFragment<StudentStatusNoteModel>)(note => row => RenderNoteRow(row, note)));
            content.AddAttribute(47, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(0);
                columns.AddAttribute(1, "Title", "Previous Notes");
                columns.CloseComponent();
            }));
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();

            content.OpenElement(48, "div");
            content.AddAttribute(49, "class", "row text-center p-3");
            content.OpenElement(50, "div");
            content.AddAttribute(51, "class", "col");
            content.AddMarkupContent(52, "<strong>Notes (Optional)</strong>");
            content.OpenComponent<InputTextArea>(53);
            content.AddAttribute(54, "class", "form-control");
            content.AddAttribute(55, "rows", "3");
            content.AddAttribute(56, "Value", _newNote);
            content.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _newNote = value; }));
            content.AddAttribute(58, "ValueExpression", (Expression<Func<string?>>)(() => _newNote));
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();

            content.OpenElement(59, "div");
            content.AddAttribute(60, "class", "row");
            content.OpenElement(61, "div");
            content.AddAttribute(62, "class", "col");
            content.OpenElement(63, "button");
            content.AddAttribute(64, "class", "btn btn-primary");
            content.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            content.AddContent(66, "Save");
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();

            content.OpenComponent<TelerikNotification>(67);
            content.AddAttribute(68, "HorizontalPosition", NotificationHorizontalPosition.Center);
            content.AddAttribute(69, "VerticalPosition", NotificationVerticalPosition.Top);
            // Captures the notification instance each time the window content renders, which is
            // what ShowNotification relies on.
            content.AddComponentReferenceCapture(70, reference => _notification = (TelerikNotification)reference);
            content.CloseComponent();

            RenderLoader(content, 71, isLoadingModal);
        }

        /// <summary>
        /// Every access goes through note?, so a null entry renders an empty cell instead of
        /// throwing. The bus, pickup and notes blocks each appear only when their text is not
        /// blank.
        /// </summary>
        private static void RenderNoteRow(RenderTreeBuilder row, StudentStatusNoteModel note)
        {
            row.OpenElement(0, "td");
            row.AddAttribute(1, "style", "font-size:small");

            row.OpenElement(2, "div");
            row.AddAttribute(3, "class", "row");
            row.OpenElement(4, "div");
            row.AddAttribute(5, "class", "col");
            row.OpenElement(6, "p");
            row.AddAttribute(7, "class", "mb-1");
            row.AddContent(8, note?.studentStatus);
            row.CloseElement();
            row.CloseElement();
            row.OpenElement(9, "div");
            row.AddAttribute(10, "class", "col");
            row.OpenElement(11, "p");
            row.AddAttribute(12, "class", "mb-1");
            // The stored time is shown in local time in the "MMM dd, yyyy h:mm tt" format, or as
            // nothing when it is absent.
            row.AddContent(13, note?.lastUpdated?.DateTime.ToLocalTime().ToString("MMM dd, yyyy h:mm tt"));
            row.CloseElement();
            row.CloseElement();
            row.CloseElement();

            if (!string.IsNullOrWhiteSpace(note?.bus))
            {
                row.OpenElement(14, "div");
                row.AddAttribute(15, "class", "row");
                row.OpenElement(16, "div");
                row.AddAttribute(17, "class", "col");
                row.OpenElement(18, "p");
                row.AddAttribute(19, "class", "mb-1");
                row.AddContent(20, "Bus # or Location: ");
                row.AddContent(21, note?.bus);
                row.CloseElement();
                row.CloseElement();
                row.CloseElement();
            }

            if (!string.IsNullOrWhiteSpace(note?.pickupPerson))
            {
                row.OpenElement(22, "div");
                row.AddAttribute(23, "class", "row");
                row.OpenElement(24, "div");
                row.AddAttribute(25, "class", "col");
                row.OpenElement(26, "p");
                row.AddAttribute(27, "class", "mb-1");
                row.AddContent(28, "Picked up by: ");
                row.AddContent(29, note?.pickupPerson);
                row.CloseElement();
                row.CloseElement();
                row.CloseElement();
            }

            if (!string.IsNullOrWhiteSpace(note?.notes))
            {
                row.OpenElement(30, "div");
                row.AddAttribute(31, "class", "row");
                row.OpenElement(32, "div");
                row.AddAttribute(33, "class", "col");
                row.AddMarkupContent(34, "<label>Notes:</label>");
                row.OpenElement(35, "p");
                row.AddAttribute(36, "class", "mb-1");
                row.AddContent(37, note?.notes);
                row.CloseElement();
                row.CloseElement();
                row.CloseElement();
            }

            row.CloseElement();
        }


        // Unsubscribe from events when component is disposed
        public void Dispose()
        {
            // Removes the stored handler so the user service no longer calls into a page that is
            // gone.
            userService.OnUsernameChanged -= _usernameChangedHandler;

        }
    }

}
