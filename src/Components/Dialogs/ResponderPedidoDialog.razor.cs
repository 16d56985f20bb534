/*
 * A MudBlazor dialog for answering an order. It loads the order's suggested data, the company's
 * pickup/delivery mode and a list of canned messages. The user edits unit prices, delivery fee,
 * delivery time, payment link and notes, and the dialog closes with a RespostaPedido that carries
 * the computed total. OnInitializedAsync fills the fields while carregando makes BuildRenderTree
 * show a spinner. Edits arrive through ValueChanged callbacks, setters clamp negatives to zero,
 * and Subtotal and Total are recomputed on every render. Enviar builds the result from the current
 * state and closes through the cascaded dialog instance, while Cancelar cancels it.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Dialogs
{
    public partial class ResponderPedidoDialog : ComponentBase
    {
        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog; Cancelar and Enviar close the dialog through
        /// it.
        /// </summary>
        [CascadingParameter]
        private IMudDialogInstance MudDialog { get; set; } = null!;

        /// <summary>
        /// Order whose response data is loaded in OnInitializedAsync, passed together with
        /// EmpresaId to PedidosRespostaService.ObterDados.
        /// </summary>
        [Parameter]
        public int PedidoId { get; set; }

        /// <summary>
        /// Company id used both for loading the order data and for EmpresasService.ObterEmpresa,
        /// which supplies the pickup/delivery mode shown in the title.
        /// </summary>
        [Parameter]
        public int EmpresaId { get; set; }

        /// <summary>
        /// Starts true so any render before the awaited loads finish shows the spinner instead of a
        /// form built from the empty dados.
        /// </summary>
        private bool carregando = true;

        /// <summary>
        /// Notes text sent with the response. The notes field is read-only, so it changes through
        /// the insert and remove message actions. It starts empty so the Contains and LastIndexOf
        /// calls on it have a string to search.
        /// </summary>
        private string Observacoes = "";
        /// <summary>
        /// Backing field for PrazoEntregaMinutos; 30 stays in place only when ObterDados returns
        /// null, otherwise PrazoSugerido replaces it.
        /// </summary>
        private int _prazoEntregaMinutos = 30;
        /// <summary>
        /// Payment link typed by the user and copied unchanged into the result.
        /// </summary>
        private string LinkPagamento = "";
        /// <summary>
        /// Canned messages offered in the select. It becomes an empty list if loading them throws,
        /// and an empty list disables the select.
        /// </summary>
        private List<EmpresaMensagemDto> MensagensDisponiveis = new();

        /// <summary>
        /// Order data for the screen. It is an empty instance until ObterDados returns a non-null
        /// value, so dados itself is not null when rendering or summing.
        /// </summary>
        private PedidoRespostaTelaDto dados = new();
        /// <summary>
        /// Backing field for TaxaEntrega, written through the clamping setter.
        /// </summary>
        private decimal _taxaEntrega;

        /// <summary>
        /// Company pickup/delivery mode, or null when no company was returned; it selects the text
        /// of TituloProposta.
        /// </summary>
        private int? retiradaEntrega;
        /// <summary>
        /// Code chosen in the message select. Null means nothing is chosen, and both insert and
        /// remove set it back to null after they succeed.
        /// </summary>
        private int? CodigoMensagemSelecionada;

        /// <summary>
        /// Delivery fee. The setter clamps negatives to zero, so typing -5 stores 0 and Total never
        /// adds a negative fee.
        /// </summary>
        private decimal TaxaEntrega
        {
            get => _taxaEntrega;
            set => _taxaEntrega = Math.Max(0, value);
        }

        /// <summary>
        /// Delivery time in minutes, clamped the same way: -10 is stored as 0.
        /// </summary>
        private int PrazoEntregaMinutos
        {
            get => _prazoEntregaMinutos;
            set => _prazoEntregaMinutos = Math.Max(0, value);
        }

        /// <summary>
        /// Called by each item's unit price field. It writes directly into the item inside
        /// dados.Itens, so Subtotal and Total reflect the new price on the next render. Negative
        /// input is stored as 0.
        /// </summary>
        private void AtualizarValorUnitario(PedidoRespostaTelaItemDto item, decimal valor)
        {
            item.ValorUnitario = Math.Max(0, valor);
        }

        /// <summary>
        /// Cancels the dialog, so none of the edited values are handed back.
        /// </summary>
        private void Cancelar()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// Builds the response from the current edits and closes the dialog with it as an Ok
        /// result.
        /// </summary>
        private void Enviar()
        {
            // Re-applies the non-negative rule to the fee, the time and every item price before
            // Total is read for the result.
            TaxaEntrega = Math.Max(0, TaxaEntrega);
            PrazoEntregaMinutos = Math.Max(0, PrazoEntregaMinutos);

            // Runs before Total is read below, because Total sums Quantidade * ValorUnitario over
            // these items.
            foreach (var item in dados.Itens)
                item.ValorUnitario = Math.Max(0, item.ValorUnitario);

            // ValorTotal is Subtotal plus fee at this moment. For example, items 2 × 10.00 and 1 ×
            // 5.50 with a 4.00 fee give 25.50 + 4.00 = 29.50. The items are copied into new
            // RespostaPedidoItemDto objects rather than handing out the screen's item objects.
            var retorno = new RespostaPedido
            {
                ValorTotal = Total,
                TaxaEntrega = TaxaEntrega,
                PrazoEntregaMinutos = PrazoEntregaMinutos,
                LinkPagamento = LinkPagamento,
                Observacoes = Observacoes,

                Itens = dados.Itens.Select(x => new RespostaPedidoItemDto
                {
                    ProdutoId = x.ProdutoId,
                    Quantidade = x.Quantidade,
                    ValorUnitario = x.ValorUnitario,
                    Observacao = x.Observacao
                }).ToList()
            };

            // The caller receives retorno as the data of the Ok dialog result.
            MudDialog.Close(DialogResult.Ok(retorno));
        }

        /// <summary>
        /// Loads order data, company and canned messages one after another. The finally block
        /// clears carregando so the form renders even when a load throws. Exceptions from
        /// ObterDados or ObterEmpresa still propagate; a failure loading messages is absorbed by
        /// the inner catch.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            carregando = true;

            try
            {
                // A null result leaves dados as the empty instance and keeps the default time and
                // fee.
                var retorno = await PedidosRespostaService.ObterDados(PedidoId, EmpresaId);

                if (retorno != null)
                {
                    dados = retorno;
                    // The suggestions go through the clamping setters, so a negative suggested
                    // time or fee becomes 0 in the editable fields.
                    PrazoEntregaMinutos = dados.PrazoSugerido;
                    TaxaEntrega = dados.TaxaEntregaSugerida;
                }

                // A null company leaves retiradaEntrega null, which gives the generic title.
                var empresa = await EmpresasService.ObterEmpresa(EmpresaId);
                retiradaEntrega = empresa?.RetiradaEntrega;

                // Nested try so a failure loading canned messages only empties the list instead of
                // aborting the rest of initialization.
                try
                {
                    MensagensDisponiveis = await EmpresaMensagemService.ObterTodas();
                }
                catch
                {
                    MensagensDisponiveis = new List<EmpresaMensagemDto>();
                }
            }
            finally
            {
                // Runs on both success and failure, ending the spinner state.
                carregando = false;
            }
        }

        /// <summary>
        /// Shows the warnings raised by the insert and remove message actions.
        /// </summary>
        [Inject]
        private ISnackbar Snackbar { get; set; } = null!;

        /// <summary>
        /// Source of the canned messages loaded in OnInitializedAsync.
        /// </summary>
        [Inject]
        private EmpresaMensagemService EmpresaMensagemService { get; set; } = null!;

        /// <summary>
        /// Appends the chosen canned message to Observacoes, separated by one space, unless the
        /// notes already contain it.
        /// </summary>
        private void InserirMensagemSelecionada()
        {
            // Nothing selected in the select, or it was cleared.
            if (!CodigoMensagemSelecionada.HasValue)
            {
                Snackbar.Add(
                    "Escolha a mensagem a ser inserida",
                    Severity.Warning
                );

                return;
            }

            // Looks the message up by code; if codes repeat, the first match is used.
            var mensagemSelecionada = MensagensDisponiveis
                .FirstOrDefault(x => x.Codigo == CodigoMensagemSelecionada);

            // An unknown code or a blank message text gets the same warning as having no
            // selection.
            if (mensagemSelecionada == null ||
                string.IsNullOrWhiteSpace(mensagemSelecionada.Mensagem))
            {
                Snackbar.Add(
                    "Escolha a mensagem a ser inserida",
                    Severity.Warning
                );

                return;
            }

            // Trimmed so that the inserted text matches the form that RemoverMensagemSelecionada
            // searches for.
            var mensagem = mensagemSelecionada.Mensagem.Trim();

            // Case-insensitive substring check, so text already present inside longer notes also
            // blocks the insert. For example, "obrigado" in "Muito obrigado!" blocks inserting
            // "Obrigado".
            if (Observacoes.Contains(mensagem, StringComparison.OrdinalIgnoreCase))
            {
                Snackbar.Add(
                    "Esta mensagem já foi inserida nas observações.",
                    Severity.Warning
                );

                return;
            }

            // Blank notes are replaced outright. Otherwise trailing whitespace is trimmed and
            // exactly one space is added: "Pedido ok  " plus "Obrigado" gives "Pedido ok
            // Obrigado".
            Observacoes = string.IsNullOrWhiteSpace(Observacoes)
                ? mensagem
                : Observacoes.TrimEnd() + " " + mensagem;

            // Clears the select so the next insert or remove needs a fresh choice.
            CodigoMensagemSelecionada = null;
        }

        /// <summary>
        /// Removes the last occurrence of the chosen message from Observacoes, together with one
        /// adjacent whitespace character.
        /// </summary>
        private void RemoverMensagemSelecionada()
        {
            if (!CodigoMensagemSelecionada.HasValue)
            {
                Snackbar.Add(
                    "Escolha a mensagem a ser removida",
                    Severity.Warning
                );

                return;
            }

            // Same lookup and validation as in InserirMensagemSelecionada.
            var mensagemSelecionada = MensagensDisponiveis
                .FirstOrDefault(x => x.Codigo == CodigoMensagemSelecionada);

            if (mensagemSelecionada == null ||
                string.IsNullOrWhiteSpace(mensagemSelecionada.Mensagem))
            {
                Snackbar.Add(
                    "Escolha a mensagem a ser removida",
                    Severity.Warning
                );

                return;
            }

            var mensagem = mensagemSelecionada.Mensagem.Trim();
            // Last occurrence, case-insensitive, so when the text appears more than once the later
            // copy is removed.
            var posicao = Observacoes.LastIndexOf(mensagem, StringComparison.OrdinalIgnoreCase);

            // The message text does not occur in the notes, so nothing is changed.
            if (posicao < 0)
            {
                Snackbar.Add(
                    "A mensagem selecionada não está nas observações.",
                    Severity.Warning
                );

                return;
            }

            // The range from removerInicio up to, but not including, removerFim covers the message
            // itself.
            var removerInicio = posicao;
            var removerFim = posicao + mensagem.Length;

            // The separator before the message, the one insertion adds, is taken first; only when
            // there is none is the one after taken. Removing "B" from "A B C": posicao 2, index 1
            // is a space, range becomes 1 to 3, result "A C". Removing "B" from "B C": posicao 0,
            // index 1 is a space, range 0 to 2, result "C".
            if (removerInicio > 0 && char.IsWhiteSpace(Observacoes[removerInicio - 1]))
            {
                removerInicio--;
            }
            else if (removerFim < Observacoes.Length && char.IsWhiteSpace(Observacoes[removerFim]))
            {
                removerFim++;
            }

            // Trim removes any whitespace left at the edges, for example when the removed message
            // sat between a trailing space and the end.
            Observacoes = Observacoes
                .Remove(removerInicio, removerFim - removerInicio)
                .Trim();
            // Resets the selection as insertion does.
            CodigoMensagemSelecionada = null;
        }

        /// <summary>
        /// Sum of Quantidade × ValorUnitario over all items, or 0 when there are none. It is
        /// recomputed on each read, so edits show immediately.
        /// </summary>
        private decimal Subtotal =>
            dados.Itens.Sum(x => x.Quantidade * x.ValorUnitario);

        /// <summary>
        /// The fee is added once, regardless of how many items there are.
        /// </summary>
        private decimal Total =>
            Subtotal + TaxaEntrega;

        /// <summary>
        /// Maps the company's mode values 0, 1 and 2 to a title. Null or any other value shows the
        /// generic reply title.
        /// </summary>
        private string TituloProposta =>
            retiradaEntrega switch
            {
                0 => "Proposta Somente Retirada",
                1 => "Proposta Somente Entrega",
                2 => "Proposta Retirada e Entrega",
                _ => "📨 Responder"
            };

        /// <summary>
        /// The markup is built by hand. Each call site has a fixed sequence number, which Blazor's
        /// diffing uses to match output between renders, and calls inside loops reuse the same
        /// number on each pass. Any new call needs its own constant number rather than a computed
        /// one.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Brazilian culture for the "C2" currency texts below.
            var culturaBr = CultureInfo.GetCultureInfo("pt-BR");

            // While loading, only a centered spinner with a caption is rendered and the method
            // returns early.
            if (carregando)
            {
                builder.OpenComponent<MudPaper>(0);
                builder.AddComponentParameter(1, "Class", "pa-8");
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(conteudo =>
                {
                    conteudo.OpenComponent<MudStack>(3);
                    conteudo.AddComponentParameter(4, "AlignItems", (AlignItems?)AlignItems.Center);
                    conteudo.AddAttribute(5, "ChildContent", (RenderFragment)(secao =>
                    {
                        secao.OpenComponent<MudProgressCircular>(6);
                        secao.AddComponentParameter(7, "Indeterminate", true);
                        secao.AddComponentParameter(8, "Color", Color.Success);
                        secao.CloseComponent();

                        secao.OpenComponent<MudText>(9);
                        secao.AddComponentParameter(10, "Class", "mt-3");
                        secao.AddAttribute(11, "ChildContent", (RenderFragment)(texto =>
                        {
                            texto.AddContent(12, "Carregando pedido...");
                        }));
                        secao.CloseComponent();
                    }));
                    conteudo.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            // Main dialog: content section followed by the action buttons.
            builder.OpenComponent<MudDialog>(13);
            builder.AddAttribute(14, "DialogContent", (RenderFragment)(conteudo =>
            {
                conteudo.OpenComponent<MudText>(15);
                conteudo.AddComponentParameter(16, "Typo", Typo.h5);
                conteudo.AddComponentParameter(17, "Class", "mb-4");
                conteudo.AddAttribute(18, "ChildContent", (RenderFragment)(texto =>
                {
                    // Title chosen from the company's pickup/delivery mode.
                    texto.AddContent(19, TituloProposta);
                }));
                conteudo.CloseComponent();

                conteudo.OpenComponent<MudStack>(20);
                conteudo.AddComponentParameter(21, "Row", true);
                conteudo.AddComponentParameter(22, "Spacing", 2);
                conteudo.AddComponentParameter(23, "Class", "mb-4");
                conteudo.AddAttribute(24, "ChildContent", (RenderFragment)(secao =>
                {
                    // Summary chips show the suggested values from dados, not the user's edited
                    // fee and time.
                    secao.OpenComponent<MudChip<string>>(25);
                    secao.AddComponentParameter(26, "Color", (Color?)Color.Info);
                    secao.AddComponentParameter(27, "Variant", (Variant?)Variant.Outlined);
                    secao.AddAttribute(28, "ChildContent", (RenderFragment)(texto =>
                    {
                        texto.AddContent(29, "📍 ");
                        // "N2" is formatted with the current culture, whereas the currency texts
                        // use culturaBr.
                        texto.AddContent(30, dados.DistanciaKm.ToString("N2"));
                        texto.AddContent(31, " km");
                    }));
                    secao.CloseComponent();

                    secao.OpenComponent<MudChip<string>>(32);
                    secao.AddComponentParameter(33, "Color", (Color?)Color.Success);
                    secao.AddComponentParameter(34, "Variant", (Variant?)Variant.Outlined);
                    secao.AddAttribute(35, "ChildContent", (RenderFragment)(texto =>
                    {
                        texto.AddContent(36, "🚚 ");
                        // Suggested time from the loaded data, independent of the edited
                        // PrazoEntregaMinutos.
                        texto.AddContent(37, dados.PrazoSugerido);
                        texto.AddContent(38, " min");
                    }));
                    secao.CloseComponent();

                    secao.OpenComponent<MudChip<string>>(39);
                    secao.AddComponentParameter(40, "Color", (Color?)Color.Warning);
                    secao.AddComponentParameter(41, "Variant", (Variant?)Variant.Outlined);
                    secao.AddAttribute(42, "ChildContent", (RenderFragment)(texto =>
                    {
                        texto.AddContent(43, "💰 ");
                        // Suggested fee from the loaded data, independent of the edited
                        // TaxaEntrega.
                        texto.AddContent(44, dados.TaxaEntregaSugerida.ToString("C2", culturaBr));
                    }));
                    secao.CloseComponent();
                }));
                conteudo.CloseComponent();

                // Repeats distance and suggested time as text lines.
                conteudo.OpenComponent<MudPaper>(45);
                conteudo.AddComponentParameter(46, "Class", "pa-3 mb-4");
                conteudo.AddAttribute(47, "ChildContent", (RenderFragment)(secao =>
                {
                    secao.OpenComponent<MudText>(48);
                    secao.AddComponentParameter(49, "Typo", Typo.subtitle1);
                    secao.AddAttribute(50, "ChildContent", (RenderFragment)(texto =>
                    {
                        texto.AddContent(51, "📍 Distância: ");
                        texto.AddContent(52, dados.DistanciaKm.ToString("N2"));
                        texto.AddContent(53, " km");
                    }));
                    secao.CloseComponent();

                    secao.OpenComponent<MudText>(54);
                    secao.AddComponentParameter(55, "Typo", Typo.subtitle2);
                    secao.AddAttribute(56, "ChildContent", (RenderFragment)(texto =>
                    {
                        texto.AddContent(57, "🚚 Prazo sugerido: ");
                        texto.AddContent(58, dados.PrazoSugerido);
                        texto.AddContent(59, " min");
                    }));
                    secao.CloseComponent();
                }));
                conteudo.CloseComponent();

                // Items, totals and every editing field render only when there is at least one
                // item. With no items, the dialog shows only the summary and the buttons, and
                // Enviar sends an empty item list whose total equals the fee.
                if (dados.Itens.Any())
                {
                    // Each item gets its own panel. The lambdas capture the per-iteration item, so
                    // each price field updates its own item.
                    foreach (var item in dados.Itens)
                    {
                        conteudo.OpenComponent<MudPaper>(60);
                        conteudo.AddComponentParameter(61, "Class", "pa-3 mb-2");
                        conteudo.AddAttribute(62, "ChildContent", (RenderFragment)(secao =>
                        {
                            secao.OpenComponent<MudText>(63);
                            secao.AddComponentParameter(64, "Typo", Typo.subtitle1);
                            secao.AddAttribute(65, "ChildContent", (RenderFragment)(texto =>
                            {
                                texto.AddContent(66, item.Produto);
                            }));
                            secao.CloseComponent();

                            secao.OpenComponent<MudText>(67);
                            secao.AddComponentParameter(68, "Typo", Typo.body2);
                            secao.AddAttribute(69, "ChildContent", (RenderFragment)(texto =>
                            {
                                texto.AddContent(70, "Quantidade: ");
                                texto.AddContent(71, item.Quantidade);
                            }));
                            secao.CloseComponent();

                            // Bound to item.ValorUnitario. Immediate raises ValueChanged as the
                            // user types, so Subtotal and Total refresh while editing. Min 0
                            // limits the field, and AtualizarValorUnitario clamps as well.
                            secao.OpenComponent<MudNumericField<decimal>>(72);
                            secao.AddComponentParameter(73, "Label", "Valor Unitário");
                            secao.AddComponentParameter(74, "Variant", Variant.Outlined);
                            secao.AddComponentParameter(75, "Format", "0.00");
                            secao.AddComponentParameter(76, "Min", 0m);
                            secao.AddComponentParameter(77, "Immediate", true);
                            secao.AddComponentParameter(78, "Value", item.ValorUnitario);
                            secao.AddComponentParameter(79, "ValueChanged",
                                EventCallback.Factory.Create<decimal>(this, valor => AtualizarValorUnitario(item, valor)));
                            secao.CloseComponent();
                        }));
                        conteudo.CloseComponent();
                    }

                    conteudo.OpenComponent<MudPaper>(80);
                    conteudo.AddComponentParameter(81, "Class", "pa-3 mb-4");
                    conteudo.AddAttribute(82, "ChildContent", (RenderFragment)(secao =>
                    {
                        secao.OpenComponent<MudText>(83);
                        secao.AddComponentParameter(84, "Typo", Typo.h6);
                        secao.AddAttribute(85, "ChildContent", (RenderFragment)(texto =>
                        {
                            texto.AddContent(86, "Subtotal: ");
                            // Live subtotal from the edited item prices.
                            texto.AddContent(87, Subtotal.ToString("C2", culturaBr));
                        }));
                        secao.CloseComponent();

                        secao.OpenComponent<MudNumericField<decimal>>(88);
                        secao.AddComponentParameter(89, "Label", "Taxa de Entrega");
                        secao.AddComponentParameter(90, "Variant", Variant.Outlined);
                        secao.AddComponentParameter(91, "Format", "0.00");
                        secao.AddComponentParameter(92, "Min", 0m);
                        secao.AddComponentParameter(93, "Immediate", true);
                        secao.AddComponentParameter(94, "Class", "mb-3");
                        // Bound to TaxaEntrega, so values typed here pass through its clamping
                        // setter.
                        secao.AddComponentParameter(95, "Value", TaxaEntrega);
                        secao.AddComponentParameter(96, "ValueChanged",
                            EventCallback.Factory.Create<decimal>(this, valor => TaxaEntrega = valor));
                        secao.CloseComponent();

                        secao.OpenComponent<MudNumericField<int>>(97);
                        secao.AddComponentParameter(98, "Label", "Prazo de Entrega (minutos)");
                        secao.AddComponentParameter(99, "Variant", Variant.Outlined);
                        secao.AddComponentParameter(100, "Min", 0);
                        secao.AddComponentParameter(101, "Immediate", true);
                        secao.AddComponentParameter(102, "Class", "mb-3");
                        // Bound to PrazoEntregaMinutos through its clamping setter.
                        secao.AddComponentParameter(103, "Value", PrazoEntregaMinutos);
                        secao.AddComponentParameter(104, "ValueChanged",
                            EventCallback.Factory.Create<int>(this, valor => PrazoEntregaMinutos = valor));
                        secao.CloseComponent();

                        secao.OpenComponent<MudTextField<string>>(105);
                        secao.AddComponentParameter(106, "Label", "Link de Pagamento");
                        secao.AddComponentParameter(107, "Variant", Variant.Outlined);
                        secao.AddComponentParameter(108, "Class", "mb-3");
                        // Bound to LinkPagamento without any change.
                        secao.AddComponentParameter(109, "Value", LinkPagamento);
                        secao.AddComponentParameter(110, "ValueChanged",
                            EventCallback.Factory.Create<string>(this, valor => LinkPagamento = valor));
                        secao.CloseComponent();

                        // Select keyed by message code. It is disabled when no messages loaded,
                        // and Clearable lets the user reset it to null.
                        secao.OpenComponent<MudSelect<int?>>(111);
                        secao.AddComponentParameter(112, "Label", "Mensagens prontas");
                        secao.AddComponentParameter(113, "HelperText", "Selecione uma mensagem para inserir nas observações");
                        secao.AddComponentParameter(114, "Variant", Variant.Outlined);
                        secao.AddComponentParameter(115, "Disabled", !MensagensDisponiveis.Any());
                        secao.AddComponentParameter(116, "Clearable", true);
                        secao.AddComponentParameter(117, "Class", "mb-2");
                        secao.AddComponentParameter(118, "Value", CodigoMensagemSelecionada);
                        secao.AddComponentParameter(119, "ValueChanged",
                            EventCallback.Factory.Create<int?>(this, valor => CodigoMensagemSelecionada = valor));
                        secao.AddAttribute(120, "ChildContent", (RenderFragment)(opcoes =>
                        {
                            foreach (var mensagem in MensagensDisponiveis)
                            {
                                opcoes.OpenComponent<MudSelectItem<int?>>(121);
                                // Cast to int? to match the select's value type, so the chosen
                                // option compares equal to CodigoMensagemSelecionada.
                                opcoes.AddComponentParameter(122, "Value", (int?)mensagem.Codigo);
                                opcoes.AddAttribute(123, "ChildContent", (RenderFragment)(texto =>
                                {
                                    // Option label has the form "Tipo — Mensagem".
                                    texto.AddContent(124, mensagem.Tipo);
                                    texto.AddContent(125, " — ");
                                    texto.AddContent(126, mensagem.Mensagem);
                                }));
                                opcoes.CloseComponent();
                            }
                        }));
                        secao.CloseComponent();

                        secao.OpenComponent<MudStack>(127);
                        secao.AddComponentParameter(128, "Row", true);
                        secao.AddComponentParameter(129, "Spacing", 2);
                        secao.AddComponentParameter(130, "Class", "mb-3");
                        secao.AddAttribute(131, "ChildContent", (RenderFragment)(botoes =>
                        {
                            botoes.OpenComponent<MudButton>(132);
                            botoes.AddComponentParameter(133, "Variant", Variant.Outlined);
                            botoes.AddComponentParameter(134, "Color", Color.Primary);
                            // Inserts the chosen message into the notes.
                            botoes.AddComponentParameter(135, "OnClick",
                                EventCallback.Factory.Create<MouseEventArgs>(this, InserirMensagemSelecionada));
                            botoes.AddAttribute(136, "ChildContent", (RenderFragment)(texto =>
                            {
                                texto.AddContent(137, "INSERIR MENSAGEM");
                            }));
                            botoes.CloseComponent();

                            botoes.OpenComponent<MudButton>(138);
                            botoes.AddComponentParameter(139, "Variant", Variant.Outlined);
                            botoes.AddComponentParameter(140, "Color", Color.Error);
                            // Removes the chosen message from the notes.
                            botoes.AddComponentParameter(141, "OnClick",
                                EventCallback.Factory.Create<MouseEventArgs>(this, RemoverMensagemSelecionada));
                            botoes.AddAttribute(142, "ChildContent", (RenderFragment)(texto =>
                            {
                                texto.AddContent(143, "REMOVER MENSAGEM");
                            }));
                            botoes.CloseComponent();
                        }));
                        secao.CloseComponent();

                        secao.OpenComponent<MudTextField<string>>(144);
                        secao.AddComponentParameter(145, "Label", "Observações");
                        secao.AddComponentParameter(146, "Variant", Variant.Outlined);
                        secao.AddComponentParameter(147, "Lines", 4);
                        // Read-only, so the notes change only through the two message buttons.
                        secao.AddComponentParameter(148, "ReadOnly", true);
                        secao.AddComponentParameter(149, "Value", Observacoes);
                        secao.AddComponentParameter(150, "ValueChanged",
                            EventCallback.Factory.Create<string>(this, valor => Observacoes = valor));
                        secao.CloseComponent();

                        secao.OpenComponent<MudPaper>(151);
                        secao.AddComponentParameter(152, "Class", "pa-3 mt-4");
                        secao.AddAttribute(153, "ChildContent", (RenderFragment)(totais =>
                        {
                            totais.OpenComponent<MudText>(154);
                            totais.AddComponentParameter(155, "Typo", Typo.h5);
                            totais.AddAttribute(156, "ChildContent", (RenderFragment)(texto =>
                            {
                                texto.AddContent(157, "Total: ");
                                // Live total: subtotal plus the edited fee.
                                texto.AddContent(158, Total.ToString("C2", culturaBr));
                            }));
                            totais.CloseComponent();
                        }));
                        secao.CloseComponent();
                    }));
                    conteudo.CloseComponent();
                }
            }));
            // The action buttons are rendered after loading even when there are no items.
            builder.AddAttribute(159, "DialogActions", (RenderFragment)(acoes =>
            {
                acoes.OpenComponent<MudButton>(160);
                acoes.AddComponentParameter(161, "Variant", Variant.Outlined);
                acoes.AddComponentParameter(162, "Color", Color.Error);
                // Cancels without a result.
                acoes.AddComponentParameter(163, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, Cancelar));
                acoes.AddAttribute(164, "ChildContent", (RenderFragment)(texto =>
                {
                    texto.AddContent(165, "Cancelar");
                }));
                acoes.CloseComponent();

                acoes.OpenComponent<MudButton>(166);
                acoes.AddComponentParameter(167, "Variant", Variant.Filled);
                acoes.AddComponentParameter(168, "Color", Color.Success);
                // Sends the response built by Enviar.
                acoes.AddComponentParameter(169, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, Enviar));
                acoes.AddAttribute(170, "ChildContent", (RenderFragment)(texto =>
                {
                    texto.AddContent(171, "Enviar Resposta");
                }));
                acoes.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Result handed back in DialogResult.Ok; the code that opened the dialog reads it from the
        /// result data.
        /// </summary>
        public class RespostaPedido
        {
            /// <summary>
            /// Subtotal plus fee at the moment Enviar ran.
            /// </summary>
            public decimal ValorTotal { get; set; }

            public decimal TaxaEntrega { get; set; }

            public int PrazoEntregaMinutos { get; set; }

            public string LinkPagamento { get; set; } = "";

            public string Observacoes { get; set; } = "";

            /// <summary>
            /// Item lines copied from dados.Itens in Enviar.
            /// </summary>
            public List<RespostaPedidoItemDto> Itens { get; set; }
                = new();
        }

        /// <summary>
        /// One order line. ProdutoId, Quantidade and Observacao come unchanged from the loaded
        /// data, while ValorUnitario is the clamped edited price.
        /// </summary>
        public class RespostaPedidoItemDto
        {
            public int ProdutoId { get; set; }

            public int Quantidade { get; set; }

            public decimal ValorUnitario { get; set; }

            public string Observacao { get; set; } = "";
        }

        /// <summary>
        /// Loads the order response data in OnInitializedAsync.
        /// </summary>
        [Inject]
        private PedidosRespostaService PedidosRespostaService
        {
            get;
            set;
        } = null!;

        /// <summary>
        /// Reads the company whose RetiradaEntrega sets the dialog title.
        /// </summary>
        [Inject]
        private EmpresasService EmpresasService
        {
            get;
            set;
        } = null!;
    }
}
