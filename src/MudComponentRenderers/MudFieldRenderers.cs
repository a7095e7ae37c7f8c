/*
 * Emits MudBlazor input fields, selects and tables into a Blazor RenderTreeBuilder, one component
 * subtree per call. Each method opens the component at the caller's sequence number, adds one
 * parameter per argument at the sequence number passed next to it, then closes the component. No
 * state is kept between calls, so each method's result depends only on its arguments. Callers call
 * these from their own render logic and must pass sequence numbers that stay fixed for each
 * position across renders. Text fields and selects take a Value and, where editable, a
 * ValueChanged callback, so the calling component owns the stored value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace MudComponentRenderers
{
    /// <summary>
    /// The class has no fields, so its methods can be called in any order. Each call leaves the
    /// builder at the same nesting depth it found it, because every method closes the frame it
    /// opens.
    /// </summary>
    internal static class MudFieldRenderers
    {
        /// <summary>
        /// Emits a search-style text field. Immediate makes MudTextField push ValueChanged as the
        /// user types rather than when focus leaves, and OnKeyUp lets the caller react to single
        /// keys. Value and ValueChanged form the two-way binding: the field reports each edit
        /// through the callback, and the caller passes the stored value back as Value on its next
        /// render.
        /// </summary>
        public static void RenderSearchTextField<TValue>(RenderTreeBuilder builder, int sequence, int marginSequence, Margin margin, int placeholderSequence, string placeholder, int adornmentSequence, Adornment adornment, int adornmentIconSequence, string adornmentIcon, int immediateSequence, bool immediate, int onKeyUpSequence, EventCallback<KeyboardEventArgs> onKeyUp, int valueSequence, TValue value, int valueChangedSequence, EventCallback<TValue> valueChanged)
        {
            // Every parameter added below attaches to this open frame until CloseComponent.
            // Blazor's diff pairs frames by sequence number. If Label is emitted at 3 on one
            // render and at 4 on the next, the diff sees one parameter removed and another added,
            // not an update.
            builder.OpenComponent<MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", margin);
            builder.AddComponentParameter(placeholderSequence, "Placeholder", placeholder);
            builder.AddComponentParameter(adornmentSequence, "Adornment", adornment);
            builder.AddComponentParameter(adornmentIconSequence, "AdornmentIcon", adornmentIcon);
            builder.AddComponentParameter(immediateSequence, "Immediate", immediate);
            builder.AddComponentParameter(onKeyUpSequence, "OnKeyUp", onKeyUp);
            builder.AddComponentParameter(valueSequence, "Value", value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", valueChanged);
            // Without this close, frames the caller emits next would be nested inside the text
            // field instead of following it.
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a MudTable that loads rows through ServerData. The table calls the delegate with
        /// its TableState, which holds paging and sort, and a CancellationToken, then renders the
        /// returned TableData. RowTemplate is called with each row item; HeaderContent and
        /// PagerContent supply the header and pager areas. The DynamicallyAccessedMembers mark on
        /// TItem keeps the public parameterless constructor of the item type through trimming,
        /// matching what MudTable's type parameter asks for.
        /// </summary>
        public static void RenderServerDataTable<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] TItem>(RenderTreeBuilder builder, int sequence, int itemsSequence, IEnumerable<TItem> items, int serverDataSequence, Func<TableState, CancellationToken, Task<TableData<TItem>?>> serverData, int denseSequence, bool dense, int hoverSequence, bool hover, int borderedSequence, bool bordered, int elevationSequence, int elevation, int headerContentSequence, RenderFragment headerContent, int rowTemplateSequence, RenderFragment<TItem?> rowTemplate, int pagerContentSequence, RenderFragment pagerContent, int referenceSequence, Action<MudTable<TItem>?> referenceCapture)
        {
            builder.OpenComponent<MudTable<TItem>>(sequence);
            builder.AddComponentParameter(itemsSequence, "Items", items);
            // The delegate, not this method, decides how each page is fetched. The table passes a
            // fresh token per request, so the delegate can stop work that a newer request has
            // replaced.
            builder.AddComponentParameter(serverDataSequence, "ServerData", serverData);
            builder.AddComponentParameter(denseSequence, "Dense", dense);
            builder.AddComponentParameter(hoverSequence, "Hover", hover);
            builder.AddComponentParameter(borderedSequence, "Bordered", bordered);
            builder.AddComponentParameter(elevationSequence, "Elevation", elevation);
            builder.AddComponentParameter(headerContentSequence, "HeaderContent", headerContent);
            builder.AddComponentParameter(rowTemplateSequence, "RowTemplate", rowTemplate);
            builder.AddComponentParameter(pagerContentSequence, "PagerContent", pagerContent);
            // The reference capture comes after all parameters because the builder accepts
            // parameter frames only directly after the open frame or another parameter. The lambda
            // casts the captured object back to MudTable<TItem>, which holds because it is the
            // component opened above. It then hands the instance to the caller, who can keep it
            // and call the table's methods later.
            builder.AddComponentReferenceCapture(referenceSequence, (component) => { referenceCapture.Invoke((MudTable<TItem>?)component); });
            builder.CloseComponent();
        }

        /// <summary>
        /// Same shape as the labelled field plus Required, which marks the field for MudBlazor's
        /// required-value validation. Value and ValueChanged are added last here; only their fixed
        /// sequence numbers matter to the diff, not where they sit in the list.
        /// </summary>
        public static void RenderRequiredTextField<TValue>(RenderTreeBuilder builder, int sequence, int marginSequence, Margin margin, int labelSequence, string label, int requiredSequence, bool required, int valueSequence, TValue value, int valueChangedSequence, EventCallback<TValue> valueChanged)
        {
            builder.OpenComponent<MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", margin);
            builder.AddComponentParameter(labelSequence, "Label", label);
            builder.AddComponentParameter(requiredSequence, "Required", required);
            builder.AddComponentParameter(valueSequence, "Value", value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a display-only field. No ValueChanged is added, so Value flows one way, from
        /// caller to field. Disabled blocks input, so the field has no edit to report.
        /// </summary>
        public static void RenderDisabledTextField<TValue>(RenderTreeBuilder builder, int sequence, int marginSequence, Margin margin, int valueSequence, TValue value, int labelSequence, string label, int disabledSequence, bool disabled)
        {
            builder.OpenComponent<MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", margin);
            builder.AddComponentParameter(valueSequence, "Value", value);
            builder.AddComponentParameter(labelSequence, "Label", label);
            builder.AddComponentParameter(disabledSequence, "Disabled", disabled);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled, two-way bound field.
        /// </summary>
        public static void RenderLabeledTextField<TValue>(RenderTreeBuilder builder, int sequence, int marginSequence, Margin margin, int labelSequence, string label, int valueSequence, TValue value, int valueChangedSequence, EventCallback<TValue> valueChanged)
        {
            // Value and ValueChanged must be added together. With Value alone the field would show
            // the caller's value but never report edits back.
            builder.OpenComponent<MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", margin);
            builder.AddComponentParameter(labelSequence, "Label", label);
            builder.AddComponentParameter(valueSequence, "Value", value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a MudTable over an in-memory Items collection, so paging and row rendering come
        /// from that collection instead of a server call. RowTemplate is called once per shown
        /// item, with the item as its argument. The DynamicallyAccessedMembers mark on TItem serves
        /// the same trimming need as in RenderServerDataTable.
        /// </summary>
        public static void RenderDenseTable<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] TItem>(RenderTreeBuilder builder, int sequence, int itemsSequence, IEnumerable<TItem> items, int denseSequence, bool dense, int elevationSequence, int elevation, int borderedSequence, bool bordered, int headerContentSequence, RenderFragment headerContent, int rowTemplateSequence, RenderFragment<TItem?> rowTemplate)
        {
            // No reference capture is added, so callers of this method get no handle to the table
            // instance.
            builder.OpenComponent<MudTable<TItem>>(sequence);
            builder.AddComponentParameter(itemsSequence, "Items", items);
            builder.AddComponentParameter(denseSequence, "Dense", dense);
            builder.AddComponentParameter(elevationSequence, "Elevation", elevation);
            builder.AddComponentParameter(borderedSequence, "Bordered", bordered);
            builder.AddComponentParameter(headerContentSequence, "HeaderContent", headerContent);
            builder.AddComponentParameter(rowTemplateSequence, "RowTemplate", rowTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled, two-way bound field with a CSS class, such as a top margin.
        /// </summary>
        public static void RenderClassTextField<TValue>(RenderTreeBuilder builder, int sequence, int marginSequence, Margin margin, int labelSequence, string label, int classSequence, string cssClass, int valueSequence, TValue value, int valueChangedSequence, EventCallback<TValue> valueChanged)
        {
            builder.OpenComponent<MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", margin);
            builder.AddComponentParameter(labelSequence, "Label", label);
            // The class string is passed to MudBlazor unchanged; several classes can be given in
            // one string, separated by spaces.
            builder.AddComponentParameter(classSequence, "Class", cssClass);
            builder.AddComponentParameter(valueSequence, "Value", value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled field with the Required flag and a CSS class, two-way bound.
        /// </summary>
        public static void RenderRequiredClassTextField<TValue>(RenderTreeBuilder builder, int sequence, int marginSequence, Margin margin, int labelSequence, string label, int requiredSequence, bool required, int classSequence, string cssClass, int valueSequence, TValue value, int valueChangedSequence, EventCallback<TValue> valueChanged)
        {
            // This combines the parameters of RenderRequiredTextField and RenderClassTextField.
            // Each parameter keeps its own caller-given sequence number, so callers switching
            // between those methods must keep the numbers stable per position.
            builder.OpenComponent<MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", margin);
            builder.AddComponentParameter(labelSequence, "Label", label);
            builder.AddComponentParameter(requiredSequence, "Required", required);
            builder.AddComponentParameter(classSequence, "Class", cssClass);
            builder.AddComponentParameter(valueSequence, "Value", value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled, two-way bound text area of the given number of lines with a CSS class.
        /// </summary>
        public static void RenderMultilineTextField<TValue>(RenderTreeBuilder builder, int sequence, int marginSequence, Margin margin, int labelSequence, string label, int linesSequence, int lines, int classSequence, string cssClass, int valueSequence, TValue value, int valueChangedSequence, EventCallback<TValue> valueChanged)
        {
            // Lines sets how many rows of text the field shows. Apart from Lines, the frames match
            // RenderClassTextField.
            builder.OpenComponent<MudTextField<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", margin);
            builder.AddComponentParameter(labelSequence, "Label", label);
            builder.AddComponentParameter(linesSequence, "Lines", lines);
            builder.AddComponentParameter(classSequence, "Class", cssClass);
            builder.AddComponentParameter(valueSequence, "Value", value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled, two-way bound MudSelect whose options come from the child content.
        /// </summary>
        public static void RenderSelect<TValue>(RenderTreeBuilder builder, int sequence, int marginSequence, Margin margin, int labelSequence, string label, int valueSequence, TValue value, int valueChangedSequence, EventCallback<TValue> valueChanged, int childContentSequence, RenderFragment childContent)
        {
            // The options in childContent, such as those built with RenderSelectItem, should use
            // the same TValue as the select. The chosen option's Value is what ValueChanged hands
            // back to the caller.
            builder.OpenComponent<MudSelect<TValue>>(sequence);
            builder.AddComponentParameter(marginSequence, "Margin", margin);
            builder.AddComponentParameter(labelSequence, "Label", label);
            builder.AddComponentParameter(valueSequence, "Value", value);
            builder.AddComponentParameter(valueChangedSequence, "ValueChanged", valueChanged);
            builder.AddComponentParameter(childContentSequence, "ChildContent", childContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one MudSelect option: the stored value and the content shown for it.
        /// </summary>
        public static void RenderSelectItem<TValue>(RenderTreeBuilder builder, int sequence, int valueSequence, TValue value, int childContentSequence, RenderFragment childContent)
        {
            // Emit this inside the childContent fragment given to RenderSelect, so the item
            // renders as an option of that select rather than on its own.
            builder.OpenComponent<MudSelectItem<TValue>>(sequence);
            builder.AddComponentParameter(valueSequence, "Value", value);
            builder.AddComponentParameter(childContentSequence, "ChildContent", childContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a MudTable from an in-memory Items collection with rows only, no header.
        /// </summary>
        public static void RenderHeaderlessTable<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] TItem>(RenderTreeBuilder builder, int sequence, int itemsSequence, IEnumerable<TItem> items, int denseSequence, bool dense, int elevationSequence, int elevation, int borderedSequence, bool bordered, int rowTemplateSequence, RenderFragment<TItem?> rowTemplate)
        {
            // Only Items, Dense, Elevation, Bordered and RowTemplate are set; every other MudTable
            // parameter keeps the component's own default.
            builder.OpenComponent<MudTable<TItem>>(sequence);
            builder.AddComponentParameter(itemsSequence, "Items", items);
            builder.AddComponentParameter(denseSequence, "Dense", dense);
            builder.AddComponentParameter(elevationSequence, "Elevation", elevation);
            builder.AddComponentParameter(borderedSequence, "Bordered", bordered);
            builder.AddComponentParameter(rowTemplateSequence, "RowTemplate", rowTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a MudTable from an in-memory Items collection, like RenderDenseTable, with a CSS class.
        /// </summary>
        public static void RenderClassDenseTable<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] TItem>(RenderTreeBuilder builder, int sequence, int itemsSequence, IEnumerable<TItem> items, int denseSequence, bool dense, int elevationSequence, int elevation, int borderedSequence, bool bordered, int classSequence, string cssClass, int headerContentSequence, RenderFragment headerContent, int rowTemplateSequence, RenderFragment<TItem?> rowTemplate)
        {
            // Apart from Class, the frames match RenderDenseTable, so the class applies to the
            // table component without changing how Items and RowTemplate produce rows.
            builder.OpenComponent<MudTable<TItem>>(sequence);
            builder.AddComponentParameter(itemsSequence, "Items", items);
            builder.AddComponentParameter(denseSequence, "Dense", dense);
            builder.AddComponentParameter(elevationSequence, "Elevation", elevation);
            builder.AddComponentParameter(borderedSequence, "Bordered", bordered);
            builder.AddComponentParameter(classSequence, "Class", cssClass);
            builder.AddComponentParameter(headerContentSequence, "HeaderContent", headerContent);
            builder.AddComponentParameter(rowTemplateSequence, "RowTemplate", rowTemplate);
            builder.CloseComponent();
        }
    }
}
