/*
 * Shows the details of one order inside a MudBlazor dialog, built by hand with RenderTreeBuilder
 * rather than Razor markup. The caller supplies every value through parameters. The dialog
 * instance arrives as a cascading value, and Fechar uses it to close the dialog. BuildRenderTree
 * hands two render fragments to MudDialog: RenderConteudo for the body and RenderAcoes for the
 * close button. Each body helper wraps its output in a region, so a caller passes one sequence
 * number and the helper numbers its own frames from zero.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using CalsaLor.Admin.Models;
using System.Collections.Generic;
using System.Linq;

namespace CalsaLor.Admin.Components.Dialogs;

public class PedidoDetalhesDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the enclosing dialog host, not by callers, and it must be present before Fechar
    /// runs.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = null!;

    [Parameter]
    public string Cliente { get; set; } = "";

    [Parameter]
    public string Telefone { get; set; } = "";

    [Parameter]
    public string Endereco { get; set; } = "";

    [Parameter]
    public string Observacao { get; set; } = "";

    [Parameter]
    public decimal Subtotal { get; set; }

    [Parameter]
    public decimal TaxaEntrega { get; set; }

    [Parameter]
    public decimal ValorTotal { get; set; }

    [Parameter]
    public int PrazoEntregaMinutos { get; set; }

    [Parameter]
    public string LinkPagamento { get; set; } = "";

    /// <summary>
    /// Item lines of the order. An empty list replaces the item cards, price summary and payment
    /// link with a warning line.
    /// </summary>
    [Parameter]
    public List<ItemRespostaPedidoDto> ItensResposta { get; set; } = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        // The method groups are cast to RenderFragment so MudDialog can call them when it renders
        // its content and action areas.
        builder.AddComponentParameter(1, "DialogContent", (RenderFragment)RenderConteudo);
        builder.AddComponentParameter(2, "DialogActions", (RenderFragment)RenderAcoes);
        builder.CloseComponent();
    }

    private void RenderConteudo(RenderTreeBuilder builder)
    {
        // The client, phone and address lines appear only when the value has non-whitespace text.
        AddTexto(builder, 0, "📋 Detalhes do Pedido", Typo.h5, "mb-4");

        if (!string.IsNullOrWhiteSpace(Cliente))
            AddCampo(builder, 1, "Cliente:", Cliente, "mb-2");

        if (!string.IsNullOrWhiteSpace(Telefone))
            AddCampo(builder, 22, "Telefone:", Telefone, "mb-2");

        if (!string.IsNullOrWhiteSpace(Endereco))
            AddCampo(builder, 2, "Endereço:", Endereco, "mb-2");

        AddDivisor(builder, 3);

        // This is a header only: the empty value leaves just the bold label, and the item cards
        // follow beneath it.
        AddCampo(builder, 4, "Itens:", "", "mb-2");

        if (ItensResposta.Any())
        {
            foreach (var item in ItensResposta)
            {
                builder.OpenComponent<MudPaper>(5);
                builder.AddComponentParameter(6, "Class", "pa-3 mb-2");
                builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(paper =>
                {
                    // Money values use format C, so the currency symbol and separators follow the
                    // current culture; for example, 12.5 prints as R$ 12,50 under pt-BR.
                    AddTexto(paper, 0, item.Produto, Typo.subtitle1);
                    AddTexto(paper, 1, $"Quantidade: {item.Quantidade}");
                    AddTexto(paper, 2, $"Valor Unitário: {item.ValorUnitario.ToString("C")}");
                    AddTexto(paper, 3, $"Total Item: {item.ValorTotalItem.ToString("C")}");
                }));
                builder.CloseComponent();
            }

            AddDivisor(builder, 8);

            // The totals are shown as passed in and are not recomputed from the items, so Subtotal
            // plus TaxaEntrega matches ValorTotal only if the caller keeps them consistent.
            AddCampo(builder, 9, "Subtotal:", Subtotal.ToString("C"));
            AddCampo(builder, 10, "Taxa de Entrega:", TaxaEntrega.ToString("C"));
            // Whole minutes are shown with no conversion, so 45 renders as "45 minutos".
            AddCampo(builder, 11, "Prazo de Entrega:", $"{PrazoEntregaMinutos} minutos");
            AddCampo(builder, 12, "Total:", ValorTotal.ToString("C"), "mt-2", Typo.h6);

            // The payment link is printed as plain text, not as a clickable anchor.
            if (!string.IsNullOrWhiteSpace(LinkPagamento))
            {
                AddDivisor(builder, 13);
                AddCampo(builder, 14, "Link de Pagamento:", "");
                AddTexto(builder, 15, LinkPagamento);
            }
        }
        else
        {
            // Shown instead of the items and totals when ItensResposta is empty.
            builder.OpenComponent<MudText>(16);
            builder.AddComponentParameter(17, "Color", Color.Warning);
            builder.AddComponentParameter(18, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Nenhuma resposta enviada ainda.")));
            builder.CloseComponent();
        }

        // The observations sit outside the item branch, so they appear even when no reply has been
        // sent.
        if (!string.IsNullOrWhiteSpace(Observacao))
        {
            AddDivisor(builder, 19);
            AddCampo(builder, 20, "Observações:", "");
            AddTexto(builder, 21, Observacao);
        }
    }

    private void RenderAcoes(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Filled);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Fechar));
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Fechar")));
        builder.CloseComponent();
    }

    private static void AddCampo(RenderTreeBuilder builder, int sequence, string rotulo, string valor, string? classe = null, Typo? typo = null)
    {
        // The region gives this helper its own sequence space, so the inner numbers 0 to 3 cannot
        // clash with the numbers the caller uses.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        if (typo.HasValue)
            builder.AddComponentParameter(1, "Typo", typo.Value);
        if (classe != null)
            builder.AddComponentParameter(2, "Class", classe);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
        {
            // The label goes in as raw markup so it can be bolded, while the value goes through
            // AddContent and is HTML-encoded; callers pass fixed labels and put variable data in
            // the value.
            content.AddMarkupContent(0, $"<strong>{rotulo}</strong> ");
            content.AddContent(1, valor);
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddTexto(RenderTreeBuilder builder, int sequence, string texto, Typo? typo = null, string? classe = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        if (typo.HasValue)
            builder.AddComponentParameter(1, "Typo", typo.Value);
        if (classe != null)
            builder.AddComponentParameter(2, "Class", classe);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, texto)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddDivisor(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudDivider>(0);
        builder.AddComponentParameter(1, "Class", "my-3");
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void Fechar()
    {
        // Closes the hosting dialog without passing any data back.
        MudDialog.Close();
    }
}
