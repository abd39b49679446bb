// Stand-in for Telerik UI for Blazor: parts that render nothing and add themselves to the component around them.
using Microsoft.AspNetCore.Components;
using Telerik.DataSource;

namespace Telerik.Blazor.Components
{
    public class GridColumn : ComponentBase
    {
        [CascadingParameter] private Action<GridColumn> AddToGrid { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public bool Editable { get; set; } = true;
        [Parameter] public RenderFragment<object> Template { get; set; }
        [Parameter] public bool Filterable { get; set; } = true;
        [Parameter] public FilterOperator? DefaultFilterOperator { get; set; }
        [Parameter] public bool ShowFilterCellButtons { get; set; } = true;

        protected override void OnInitialized() => AddToGrid?.Invoke(this);
    }

    // Its buttons are drawn in each row of the grid.
    public class GridCommandColumn : GridColumn
    {
        [Parameter] public RenderFragment ChildContent { get; set; }
    }

    public class ComboBoxPopupSettings : ComponentBase
    {
        [CascadingParameter] private Action<ComboBoxPopupSettings> AddToComboBox { get; set; }
        [Parameter] public string Height { get; set; }

        protected override void OnInitialized() => AddToComboBox?.Invoke(this);
    }
}
