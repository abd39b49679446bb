/*
 * Shows a bus-location grid at /buslocations, where each bus row has a dropdown for picking its
 * destination. On first load it fetches active emergencies, bus info and destinations from the
 * API, one after another. Picking a listed destination sends the whole row to the edit endpoint at
 * once and then reloads the grid. Picking the appended "Other" entry keeps that row in
 * _busInfoOther and opens a modal form, and SaveDestination later sends the row with the typed
 * destination. The isLoading, isModalVisible and saving flags drive what the render tree shows.
 */
#pragma warning disable 1591

namespace BraveTo.Pages
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Linq.Expressions;
    using global::System.Net.Http;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.AspNetCore.Components.Forms;
    using global::Microsoft.AspNetCore.Components.Rendering;
    using global::Microsoft.AspNetCore.Components.Routing;
    using global::Microsoft.AspNetCore.Components.Web;
    using global::Microsoft.JSInterop;
    using global::Telerik.Blazor;
    using global::Telerik.Blazor.Components;
    using BraveTo;
    using BraveTo.Models;
    using System.Collections.ObjectModel;
    using System.Text.Json;


    [Route("/buslocations")]
    public class BusLocations : ComponentBase
    {
        /// <summary>
        /// Grid data, replaced by a new collection on every GetBusInfo call and null until the
        /// first load finishes.
        /// </summary>
        private ObservableCollection<BusInfoModel> _busInfo;
        /// <summary>
        /// Dropdown options for every row: the server list plus an "Other" entry appended by
        /// GetDestinations.
        /// </summary>
        private IEnumerable<DestinationModel> _destinations;
        private bool isLoading = false;
        private bool isModalVisible = false;
        /// <summary>
        /// True while SaveDestination is waiting on the API; it disables the Save button so the row
        /// cannot be submitted twice.
        /// </summary>
        private bool saving = false;

        /// <summary>
        /// Model bound to the modal's EditForm and InputText; SaveDestination replaces it with a
        /// fresh instance after a successful save, which clears the field.
        /// </summary>
        private DestinationModel _destination = new DestinationModel();
        /// <summary>
        /// Only used to decide whether the page redirects home when no emergency is active.
        /// </summary>
        private IEnumerable<EmergencyDetailModel> _activeIncidents;

        /// <summary>
        /// Row waiting for a typed destination; UpdateHandler sets it when "Other" is picked, and
        /// SaveDestination reads it and then resets it.
        /// </summary>
        private BusInfoModel _busInfoOther = new BusInfoModel();

        /// <summary>
        /// Sequence numbers must stay constant for each element, because Blazor's diffing matches
        /// elements across renders by these numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, "Bus Locations");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");

            builder.OpenComponent<TelerikLoaderContainer>(4);
            builder.AddComponentParameter(5, "OverlayThemeColor", "light");
            // Bound to isLoading, so the overlay shows while OnInitializedAsync is awaiting its
            // fetches and hides after the next render once they finish.
            builder.AddComponentParameter(6, "Visible", isLoading);
            builder.AddComponentParameter(7, "Text", null);
            builder.AddAttribute(8, "Template", (RenderFragment)(loaderBuilder =>
            {
                loaderBuilder.AddMarkupContent(9, "<h1>Loading...</h1>\r\n        ");
                loaderBuilder.OpenComponent<TelerikLoader>(10);
                loaderBuilder.AddComponentParameter(11, "Type", LoaderType.ConvergingSpinner);
                loaderBuilder.AddComponentParameter(12, "Size", "lg");
                loaderBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(13, "\r\n\r\n");

            builder.OpenComponent<TelerikGrid<BusInfoModel>>(14);
            builder.AddComponentParameter(15, "Data", _busInfo);
            builder.AddComponentParameter(16, "Height", "600px");
            builder.AddAttribute(17, "GridColumns", (RenderFragment)(columnsBuilder =>
            {
                columnsBuilder.OpenComponent<GridColumn>(18);
                columnsBuilder.AddComponentParameter(19, "Field", "bus");
                columnsBuilder.AddComponentParameter(20, "Title", "Bus/Location");
                columnsBuilder.AddComponentParameter(21, "Editable", false);
                columnsBuilder.AddComponentParameter(22, "Width", "40%");
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(23, "\r\n        ");
                columnsBuilder.OpenComponent<GridColumn>(24);
                columnsBuilder.AddComponentParameter(25, "Field", "destination");
                columnsBuilder.AddComponentParameter(26, "Title", "Destination");
                // The cell template gets the row as object and casts it so the dropdown can read
                // and write that row's destination.
                columnsBuilder.AddAttribute(27, "Template", (RenderFragment<object>)(context => cellBuilder =>
                {
                    var rowData = context as BusInfoModel;
                    cellBuilder.OpenComponent<TelerikDropDownList<DestinationModel, string>>(28);
                    cellBuilder.AddComponentParameter(29, "Data", _destinations);
                    cellBuilder.AddComponentParameter(30, "TextField", "destination");
                    cellBuilder.AddComponentParameter(31, "ValueField", "destination");
                    // OnChange runs UpdateHandler with the row, which reads rowData.destination;
                    // the ValueChanged callback below writes the chosen value into the row first.
                    cellBuilder.AddComponentParameter(32, "OnChange", EventCallback.Factory.Create<object>(this, async () => await UpdateHandler(rowData)));
                    cellBuilder.AddComponentParameter(33, "Value", rowData.destination);
                    cellBuilder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { rowData.destination = value; }));
                    cellBuilder.AddComponentParameter(35, "ValueExpression", (Expression<Func<string>>)(() => rowData.destination));
                    cellBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(36, "\r\n\r\n");

            builder.OpenComponent<TelerikWindow>(37);
            builder.AddComponentParameter(38, "Modal", true);
            // Clicking the overlay cannot dismiss the modal, so it closes only through the Close
            // action or a successful save.
            builder.AddComponentParameter(39, "CloseOnOverlayClick", false);
            builder.AddComponentParameter(40, "Centered", true);
            builder.AddComponentParameter(41, "Height", "fit-content");
            builder.AddComponentParameter(42, "Width", "400px");
            builder.AddComponentParameter(43, "Visible", isModalVisible);
            // Keeps isModalVisible in step when the user closes the window with the Close action,
            // so a later "Other" pick can open it again.
            builder.AddComponentParameter(44, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { isModalVisible = value; }));
            builder.AddAttribute(45, "WindowTitle", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddMarkupContent(46, "<h3>Enter Destination</h3>");
            }));
            builder.AddAttribute(47, "WindowContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<EditForm>(48);
                contentBuilder.AddComponentParameter(49, "Model", _destination);
                // SaveDestination runs only when the DataAnnotationsValidator finds the model
                // valid; invalid input is listed in the ValidationSummary and no request is sent.
                contentBuilder.AddComponentParameter(50, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveDestination));
                contentBuilder.AddAttribute(51, "ChildContent", (RenderFragment<EditContext>)(editContext => formBuilder =>
                {
                    formBuilder.OpenComponent<DataAnnotationsValidator>(52);
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(53, "\r\n            ");
                    formBuilder.OpenComponent<ValidationSummary>(54);
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(55, "\r\n            ");
                    formBuilder.OpenElement(56, "div");
                    formBuilder.AddAttribute(57, "class", "form-group pb-3");
                    formBuilder.AddMarkupContent(58, "<label for=\"destination\">Destination</label>\r\n                ");
                    formBuilder.OpenComponent<InputText>(59);
                    formBuilder.AddComponentParameter(60, "class", "form-control");
                    formBuilder.AddComponentParameter(61, "id", "destination");
                    formBuilder.AddComponentParameter(62, "placeholder", "Enter destination");
                    formBuilder.AddComponentParameter(63, "Value", _destination.destination);
                    formBuilder.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { _destination.destination = value; }));
                    formBuilder.AddComponentParameter(65, "ValueExpression", (Expression<Func<string>>)(() => _destination.destination));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(66, "\r\n            ");
                    formBuilder.OpenElement(67, "div");
                    formBuilder.AddAttribute(68, "class", "form-group");
                    formBuilder.OpenElement(69, "button");
                    formBuilder.AddAttribute(70, "type", "submit");
                    formBuilder.AddAttribute(71, "class", "btn btn-primary");
                    formBuilder.AddAttribute(72, "disabled", saving);
                    formBuilder.AddContent(73, "Save");
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                }));
                contentBuilder.CloseComponent();
            }));
            builder.AddAttribute(74, "WindowActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<WindowAction>(75);
                actionsBuilder.AddComponentParameter(76, "Name", "Close");
                actionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The three fetches run in order. NavigateTo inside GetActiveEmergencies does not stop
        /// this method, so bus info and destinations still load after a redirect.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isLoading = true;

            await GetActiveEmergencies();
            await GetBusInfo();
            await GetDestinations();

            isLoading = false;

        }

        /// <summary>
        /// Deserializes with default System.Text.Json options, which match property names
        /// case-sensitively, so the JSON names must match the model properties exactly. An empty
        /// list sends the user to the root page. The catch rethrows, so an API or parse failure
        /// reaches the caller unchanged.
        /// </summary>
        private async Task GetActiveEmergencies()
        {
            try
            {
                var incidentsString = await ApiService.GetResourceAsync($"api/GetActiveEmergenciesDetails");
                _activeIncidents = JsonSerializer.Deserialize<IEnumerable<EmergencyDetailModel>>(incidentsString);
                if (!_activeIncidents.Any())
                {
                    NavigationManager.NavigateTo("/");
                }
            }
            catch (Exception)
            {

                throw;
            }

        }
        /// <summary>
        /// Replaces the grid collection with fresh server data. Any value a dropdown wrote into an
        /// old row object is dropped from the display.
        /// </summary>
        private async Task GetBusInfo()
        {
            try
            {
                var busInfoString = await ApiService.GetResourceAsync($"api/GetBusInfo");
                _busInfo = JsonSerializer.Deserialize<ObservableCollection<BusInfoModel>>(busInfoString);
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Appends an "Other" entry with id 0 after the server's entries, so it is always the last
        /// option. Its text must match the literal that UpdateHandler checks. Each call builds a
        /// new list, so the entry appears once per fetch.
        /// </summary>
        private async Task GetDestinations()
        {
            var tempDestinations = new List<DestinationModel>();

            try
            {
                var destinationsString = await ApiService.GetResourceAsync($"api/GetDestinations");
                tempDestinations = JsonSerializer.Deserialize<List<DestinationModel>>(destinationsString);
                tempDestinations.Add(new DestinationModel { id = 0, destination = "Other" });
                _destinations = tempDestinations;
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Example: a row switched to "Depot" is serialized with that destination and sent, and
        /// then both lists are reloaded. A row switched to "Other" sends nothing: the row object is
        /// kept in _busInfoOther, the grid is reloaded so it shows the stored destination again,
        /// and the modal opens. The kept object is no longer in the grid but still holds the row's
        /// other fields for SaveDestination.
        /// </summary>
        private async Task UpdateHandler(BusInfoModel item)
        {
            if (item.destination != "Other")
            {
                // The whole row is serialized, so every field of the row goes to the endpoint, not
                // just the destination.
                var bodyData = new StringContent(JsonSerializer.Serialize(item), System.Text.Encoding.UTF8, "application/json");

                try
                {
                    await ApiService.UpdateResourceAsync("api/EditBusDestination", bodyData);
                    await GetBusInfo();
                    await GetDestinations();
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                _busInfoOther = item;
                await GetBusInfo();
                isModalVisible = true;
            }

        }

        /// <summary>
        /// Overwrites the kept row's "Other" value with the typed text and sends the row through
        /// the same endpoint that UpdateHandler uses.
        /// </summary>
        private async Task SaveDestination()
        {
            saving = true;
            _busInfoOther.destination = _destination.destination;
            var bodyData = new StringContent(JsonSerializer.Serialize(_busInfoOther), System.Text.Encoding.UTF8, "application/json");

            try
            {
                await ApiService.UpdateResourceAsync("api/EditBusDestination", bodyData);
                // After a successful save: the button is re-enabled, the modal is hidden, the form
                // and kept row are reset, and then both lists are reloaded so a new destination
                // can appear in the dropdowns.
                saving = false;
                isModalVisible = false;
                _destination = new DestinationModel();
                _busInfoOther = new BusInfoModel();
                await GetBusInfo();
                await GetDestinations();
            }
            catch (Exception)
            {
                // On failure the modal stays open with the typed text kept; only the button is
                // re-enabled before the exception propagates.
                saving = false;
                throw;
            }
        }

        /// <summary>
        /// Used only to redirect to "/" when there are no active emergencies.
        /// </summary>
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Handles every GET and update call here, each using a relative "api/..." path.
        /// </summary>
        [Inject]
        private AzureApiService ApiService { get; set; }

    }
}
#pragma warning restore 1591
