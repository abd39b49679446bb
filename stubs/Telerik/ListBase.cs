// Stand-in for Telerik UI for Blazor: what its drop-down list, combo box and radio group share.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components
{
    public abstract class ListBase<TItem, TValue> : ComponentBase
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public string TextField { get; set; }
        [Parameter] public string ValueField { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public EventCallback<object> OnChange { get; set; }

        protected string TextOf(TItem item) => Fields.Text(item, TextField);

        protected bool IsSelected(TItem item) => Equals(Fields.Read(item, ValueField), Value);

        protected Task Choose(TItem item) => SetValue((TValue)Fields.Read(item, ValueField));

        // As a pick by the user: ValueChanged first, then OnChange.
        protected async Task SetValue(TValue value)
        {
            Value = value;
            await ValueChanged.InvokeAsync(value);
            await OnChange.InvokeAsync(value);
        }
    }
}
