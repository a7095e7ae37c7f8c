using global::System;
using global::System.Linq;

namespace MudComponentRenderers
{
    internal static class MudFieldRenderers
    {
        /// <summary>
        /// Renders a MudTextField meant for searching: an adornment icon at the given position, a
        /// placeholder, and a key-up handler. Each attribute gets its own sequence number from the
        /// caller; those numbers must stay fixed for a given call site across renders so the diff
        /// can match frames.
        /// </summary>
        public static void RenderSearchTextField<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int marginSequence, global::MudBlazor.Margin margin, int placeholderSequence, string placeholder, int adornmentSequence, global::MudBlazor.Adornment adornment, int adornmentIconSequence, string adornmentIcon, int immediateSequence, bool immediate, int onKeyUpSequence, global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.KeyboardEventArgs> onKeyUp, int valueSequence, TValue value, int valueChangedSequence, global::Microsoft.AspNetCore.Components.EventCallback<TValue> valueChanged)
        {
            // Every attribute below must be added after OpenComponent and before CloseComponent;
            // the sequence arguments should rise in the order the attributes are added.
            builder.OpenComponent<global::MudBlazor.MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", (object?)margin);
            builder.AddComponentParameter(placeholderSequence, "Placeholder", (object?)placeholder);
            builder.AddComponentParameter(adornmentSequence, "Adornment", (object?)adornment);
            builder.AddComponentParameter(adornmentIconSequence, "AdornmentIcon", (object?)adornmentIcon);
            // Immediate makes the field push its value on each keystroke instead of on blur, so
            // OnKeyUp handlers see the current text.
            builder.AddComponentParameter(immediateSequence, "Immediate", (object?)immediate);
            builder.AddComponentParameter(onKeyUpSequence, "OnKeyUp", (object?)onKeyUp);
            // Value and ValueChanged together form a two-way binding; passing a default
            // EventCallback leaves the field showing Value without ever updating the caller.
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", (object?)valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a MudTable that loads its rows through the given server-data callback and hands
        /// the created table instance to the caller once it exists. The DynamicallyAccessedMembers
        /// attribute on TItem keeps the parameterless constructor visible to trimming, matching the
        /// same requirement on MudTable's own type parameter.
        /// </summary>
        public static void RenderServerDataTable<[global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMembers(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] TItem>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int itemsSequence, global::System.Collections.Generic.IEnumerable<TItem> items, int serverDataSequence, global::System.Func<global::MudBlazor.TableState, global::System.Threading.CancellationToken, global::System.Threading.Tasks.Task<global::MudBlazor.TableData<TItem>?>> serverData, int denseSequence, bool dense, int hoverSequence, bool hover, int borderedSequence, bool bordered, int elevationSequence, int elevation, int headerContentSequence, global::Microsoft.AspNetCore.Components.RenderFragment headerContent, int rowTemplateSequence, global::Microsoft.AspNetCore.Components.RenderFragment<TItem?> rowTemplate, int pagerContentSequence, global::Microsoft.AspNetCore.Components.RenderFragment pagerContent, int referenceSequence, global::System.Action<global::MudBlazor.MudTable<TItem>?> referenceCapture)
        {
            // The delegate is copied into a local so the lambda below closes over that local
            // rather than the parameter.
            global::System.Action<global::MudBlazor.MudTable<TItem>?> capture = referenceCapture;
            builder.OpenComponent<global::MudBlazor.MudTable<TItem>>(sequence);
            builder.AddComponentParameter(itemsSequence, "Items", (object?)items);
            // Both Items and ServerData are passed through; a caller that wants page-by-page
            // loading should give a null Items, since the table expects only one row source at a
            // time.
            builder.AddComponentParameter(serverDataSequence, "ServerData", (object?)serverData);
            builder.AddComponentParameter(denseSequence, "Dense", (object?)dense);
            builder.AddComponentParameter(hoverSequence, "Hover", (object?)hover);
            builder.AddComponentParameter(borderedSequence, "Bordered", (object?)bordered);
            builder.AddComponentParameter(elevationSequence, "Elevation", (object?)elevation);
            builder.AddComponentParameter(headerContentSequence, "HeaderContent", (object?)headerContent);
            builder.AddComponentParameter(rowTemplateSequence, "RowTemplate", (object?)rowTemplate);
            builder.AddComponentParameter(pagerContentSequence, "PagerContent", (object?)pagerContent);
            // The reference capture is added after every parameter and just before CloseComponent,
            // as Blazor expects captures to follow the attributes of the frame they belong to. The
            // callback may receive null, so the caller's handler must accept it.
            builder.AddComponentReferenceCapture(referenceSequence, (component) => { capture.Invoke((global::MudBlazor.MudTable<TItem>?)component); });
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled field with the Required flag set from the caller, so form validation
        /// can reject an empty value.
        /// </summary>
        public static void RenderRequiredTextField<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int marginSequence, global::MudBlazor.Margin margin, int labelSequence, string label, int requiredSequence, bool required, int valueSequence, TValue value, int valueChangedSequence, global::Microsoft.AspNetCore.Components.EventCallback<TValue> valueChanged)
        {
            builder.OpenComponent<global::MudBlazor.MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", (object?)margin);
            builder.AddComponentParameter(labelSequence, "Label", (object?)label);
            builder.AddComponentParameter(requiredSequence, "Required", (object?)required);
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", (object?)valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled field that shows Value without a ValueChanged callback, so edits are
        /// never reported back to the caller even when disabled is false.
        /// </summary>
        public static void RenderDisabledTextField<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int marginSequence, global::MudBlazor.Margin margin, int valueSequence, TValue value, int labelSequence, string label, int disabledSequence, bool disabled)
        {
            builder.OpenComponent<global::MudBlazor.MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", (object?)margin);
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(labelSequence, "Label", (object?)label);
            builder.AddComponentParameter(disabledSequence, "Disabled", (object?)disabled);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled, two-way bound field. This and the three methods that follow emit
        /// exactly the same parameters in the same order and differ only in name.
        /// </summary>
        public static void RenderLabeledTextField<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int marginSequence, global::MudBlazor.Margin margin, int labelSequence, string label, int valueSequence, TValue value, int valueChangedSequence, global::Microsoft.AspNetCore.Components.EventCallback<TValue> valueChanged)
        {
            builder.OpenComponent<global::MudBlazor.MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", (object?)margin);
            builder.AddComponentParameter(labelSequence, "Label", (object?)label);
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", (object?)valueChanged);
            builder.CloseComponent();
        }

        public static void RenderBoundTextField<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int marginSequence, global::MudBlazor.Margin margin, int labelSequence, string label, int valueSequence, TValue value, int valueChangedSequence, global::Microsoft.AspNetCore.Components.EventCallback<TValue> valueChanged)
        {
            builder.OpenComponent<global::MudBlazor.MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", (object?)margin);
            builder.AddComponentParameter(labelSequence, "Label", (object?)label);
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", (object?)valueChanged);
            builder.CloseComponent();
        }

        public static void RenderLabeledBoundTextField<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int marginSequence, global::MudBlazor.Margin margin, int labelSequence, string label, int valueSequence, TValue value, int valueChangedSequence, global::Microsoft.AspNetCore.Components.EventCallback<TValue> valueChanged)
        {
            builder.OpenComponent<global::MudBlazor.MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", (object?)margin);
            builder.AddComponentParameter(labelSequence, "Label", (object?)label);
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", (object?)valueChanged);
            builder.CloseComponent();
        }

        public static void RenderLabeledTextInput<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int marginSequence, global::MudBlazor.Margin margin, int labelSequence, string label, int valueSequence, TValue value, int valueChangedSequence, global::Microsoft.AspNetCore.Components.EventCallback<TValue> valueChanged)
        {
            builder.OpenComponent<global::MudBlazor.MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", (object?)margin);
            builder.AddComponentParameter(labelSequence, "Label", (object?)label);
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", (object?)valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a MudTable from an in-memory Items collection with no server loading, no pager
        /// and no reference capture; the same trimming requirement on TItem applies.
        /// </summary>
        public static void RenderDenseTable<[global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMembers(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] TItem>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int itemsSequence, global::System.Collections.Generic.IEnumerable<TItem> items, int denseSequence, bool dense, int elevationSequence, int elevation, int borderedSequence, bool bordered, int headerContentSequence, global::Microsoft.AspNetCore.Components.RenderFragment headerContent, int rowTemplateSequence, global::Microsoft.AspNetCore.Components.RenderFragment<TItem?> rowTemplate)
        {
            builder.OpenComponent<global::MudBlazor.MudTable<TItem>>(sequence);
            builder.AddComponentParameter(itemsSequence, "Items", (object?)items);
            builder.AddComponentParameter(denseSequence, "Dense", (object?)dense);
            builder.AddComponentParameter(elevationSequence, "Elevation", (object?)elevation);
            builder.AddComponentParameter(borderedSequence, "Bordered", (object?)bordered);
            builder.AddComponentParameter(headerContentSequence, "HeaderContent", (object?)headerContent);
            builder.AddComponentParameter(rowTemplateSequence, "RowTemplate", (object?)rowTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled, two-way bound field with a CSS class, such as a top margin.
        /// </summary>
        public static void RenderClassTextField<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int marginSequence, global::MudBlazor.Margin margin, int labelSequence, string label, int classSequence, string cssClass, int valueSequence, TValue value, int valueChangedSequence, global::Microsoft.AspNetCore.Components.EventCallback<TValue> valueChanged)
        {
            builder.OpenComponent<global::MudBlazor.MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", (object?)margin);
            builder.AddComponentParameter(labelSequence, "Label", (object?)label);
            builder.AddComponentParameter(classSequence, "Class", (object?)cssClass);
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", (object?)valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled field with the Required flag and a CSS class, two-way bound.
        /// </summary>
        public static void RenderRequiredClassTextField<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int marginSequence, global::MudBlazor.Margin margin, int labelSequence, string label, int requiredSequence, bool required, int classSequence, string cssClass, int valueSequence, TValue value, int valueChangedSequence, global::Microsoft.AspNetCore.Components.EventCallback<TValue> valueChanged)
        {
            builder.OpenComponent<global::MudBlazor.MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", (object?)margin);
            builder.AddComponentParameter(labelSequence, "Label", (object?)label);
            builder.AddComponentParameter(requiredSequence, "Required", (object?)required);
            builder.AddComponentParameter(classSequence, "Class", (object?)cssClass);
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", (object?)valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled, two-way bound text area of the given number of lines with a CSS class.
        /// </summary>
        public static void RenderMultilineTextField<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int marginSequence, global::MudBlazor.Margin margin, int labelSequence, string label, int linesSequence, int lines, int classSequence, string cssClass, int valueSequence, TValue value, int valueChangedSequence, global::Microsoft.AspNetCore.Components.EventCallback<TValue> valueChanged)
        {
            builder.OpenComponent<global::MudBlazor.MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", (object?)margin);
            builder.AddComponentParameter(labelSequence, "Label", (object?)label);
            builder.AddComponentParameter(linesSequence, "Lines", (object?)lines);
            builder.AddComponentParameter(classSequence, "Class", (object?)cssClass);
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", (object?)valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled, two-way bound MudSelect whose options come from the child content.
        /// </summary>
        public static void RenderSelect<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int marginSequence, global::MudBlazor.Margin margin, int labelSequence, string label, int valueSequence, TValue value, int valueChangedSequence, global::Microsoft.AspNetCore.Components.EventCallback<TValue> valueChanged, int childContentSequence, global::Microsoft.AspNetCore.Components.RenderFragment childContent)
        {
            builder.OpenComponent<global::MudBlazor.MudSelect<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", (object?)margin);
            builder.AddComponentParameter(labelSequence, "Label", (object?)label);
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", (object?)valueChanged);
            builder.AddComponentParameter(childContentSequence, "ChildContent", (object?)childContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one MudSelect option: the stored value and the content shown for it.
        /// </summary>
        public static void RenderSelectItem<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int valueSequence, TValue value, int childContentSequence, global::Microsoft.AspNetCore.Components.RenderFragment childContent)
        {
            builder.OpenComponent<global::MudBlazor.MudSelectItem<TValue>>(sequence);
            builder.AddComponentParameter(valueSequence, "Value", (object?)value);
            builder.AddComponentParameter(childContentSequence, "ChildContent", (object?)childContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a MudTable from an in-memory Items collection with rows only, no header.
        /// </summary>
        public static void RenderHeaderlessTable<[global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMembers(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] TItem>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int itemsSequence, global::System.Collections.Generic.IEnumerable<TItem> items, int denseSequence, bool dense, int elevationSequence, int elevation, int borderedSequence, bool bordered, int rowTemplateSequence, global::Microsoft.AspNetCore.Components.RenderFragment<TItem?> rowTemplate)
        {
            builder.OpenComponent<global::MudBlazor.MudTable<TItem>>(sequence);
            builder.AddComponentParameter(itemsSequence, "Items", (object?)items);
            builder.AddComponentParameter(denseSequence, "Dense", (object?)dense);
            builder.AddComponentParameter(elevationSequence, "Elevation", (object?)elevation);
            builder.AddComponentParameter(borderedSequence, "Bordered", (object?)bordered);
            builder.AddComponentParameter(rowTemplateSequence, "RowTemplate", (object?)rowTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a MudTable from an in-memory Items collection, like RenderDenseTable, with a CSS class.
        /// </summary>
        public static void RenderClassDenseTable<[global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMembers(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] TItem>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, int itemsSequence, global::System.Collections.Generic.IEnumerable<TItem> items, int denseSequence, bool dense, int elevationSequence, int elevation, int borderedSequence, bool bordered, int classSequence, string cssClass, int headerContentSequence, global::Microsoft.AspNetCore.Components.RenderFragment headerContent, int rowTemplateSequence, global::Microsoft.AspNetCore.Components.RenderFragment<TItem?> rowTemplate)
        {
            builder.OpenComponent<global::MudBlazor.MudTable<TItem>>(sequence);
            builder.AddComponentParameter(itemsSequence, "Items", (object?)items);
            builder.AddComponentParameter(denseSequence, "Dense", (object?)dense);
            builder.AddComponentParameter(elevationSequence, "Elevation", (object?)elevation);
            builder.AddComponentParameter(borderedSequence, "Bordered", (object?)bordered);
            builder.AddComponentParameter(classSequence, "Class", (object?)cssClass);
            builder.AddComponentParameter(headerContentSequence, "HeaderContent", (object?)headerContent);
            builder.AddComponentParameter(rowTemplateSequence, "RowTemplate", (object?)rowTemplate);
            builder.CloseComponent();
        }
    }
}
