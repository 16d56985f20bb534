/*
 * Renders an admin page that lists a company's orders and lets staff answer them, mark them out
 * for delivery, finish them and view their details. The page builds its MudBlazor markup in code.
 * It keeps two lists from PedidosService, the company's orders and its active orders, and merges
 * them into one list for display. Cards at the top count orders by status and set a filter that
 * picks what the list shows. After the first load, a 30-second PeriodicTimer reloads both lists
 * and raises a snackbar and a sound for each order id not seen before. Each action marks one order
 * id as busy, so its card shows a spinner until the service call ends, and then reloads the lists.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using CalsaLor.Admin.Components.Dialogs;
using CalsaLor.Admin.Components.Layouts;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;


namespace CalsaLor.Admin.Components.Pages;

/// <summary>
/// The page is only reachable at /meus-pedidos. Its markup comes from the BuildRenderTree override
/// below rather than from a template.
/// </summary>
[Layout(typeof(AdminLayout))]
[Route("/meus-pedidos")]
public class MeusPedidos : ComponentBase, IDisposable
{
    [Inject]
    private IJSRuntime JS { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private SessionService Session { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private PedidosService PedidosService { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;

    /// <summary>
    /// Orders returned by ObterPedidosDaEmpresa. The Aberto and Aguardando Cliente counts, and
    /// new-order alerts, read only this list.
    /// </summary>
    private List<PedidoDto> pedidosApi = new();

    /// <summary>
    /// Orders returned by ObterPedidosAtivosDaEmpresa. The Em Andamento and Finalizado counts read
    /// only this list.
    /// </summary>
    private List<PedidoDto> pedidosAtivos = new();

    /// <summary>
    /// Concatenation of both lists, ordered by PedidoId descending so higher ids come first. Concat
    /// keeps an id that appears in both lists twice, and PedidosFiltrados always reads from here.
    /// </summary>
    private List<PedidoDto> todosPedidos = new();

    /// <summary>
    /// Starts true so the first render shows the spinner panel. It is cleared only after the first
    /// load, so a visitor who is not logged in keeps seeing the spinner while being redirected.
    /// </summary>
    private bool carregando = true;
    private string filtroStatus = "Todos";
    /// <summary>
    /// Every order id ever loaded into either list. Ids are only added, never removed, so an order
    /// that leaves and comes back is not announced again.
    /// </summary>
    private readonly HashSet<int> pedidosConhecidos = new();

    /// <summary>
    /// Set for the whole time the answer dialog is open. While it holds a value, the Responder
    /// button shows Abrindo... and the polling loop skips its reloads.
    /// </summary>
    private int? pedidoAbrindoId;
    /// <summary>
    /// Set only while ResponderPedido is in flight. It turns the Responder button into a disabled
    /// Enviando... button and also pauses polling.
    /// </summary>
    private int? pedidoAtualizandoId;
    /// <summary>
    /// Marks the order whose details are being fetched, so its DETALHES button becomes a disabled
    /// spinner.
    /// </summary>
    private int? pedidoDetalhesAbrindoId;
    /// <summary>
    /// Shared by the out-for-delivery and finish actions, so at most one of those spinners shows at
    /// a time.
    /// </summary>
    private int? pedidoOperacaoId;

    /// <summary>
    /// Stays null until the first load succeeds. It is never created when the user is not logged in
    /// or the page was disposed during that load.
    /// </summary>
    private PeriodicTimer? timer;
    /// <summary>
    /// Set by Dispose. OnInitializedAsync reads it so that a page left before its first load ended
    /// does not start polling.
    /// </summary>
    private bool descartado;
    private IEnumerable<PedidoDto> PedidosRecebidosFiltrados =>
        filtroStatus switch
        {
            "Aberto" =>
                pedidosApi.Where(x => x.Status == "Aberto"),

            "Aguardando Cliente" =>
                pedidosApi.Where(x => x.Status == "Aguardando Cliente"),

            _ =>
                pedidosApi
        };

    private IEnumerable<PedidoDto> PedidosAtivosFiltrados =>
        filtroStatus switch
        {
            "Em Andamento" =>
                pedidosAtivos.Where(x =>
                    x.Status == "EmSeparacao" ||
                    x.Status == "SaiuParaEntrega"),

            "Finalizado" =>
                pedidosAtivos.Where(x =>
                    x.Status == "Finalizado"),

            _ =>
                pedidosAtivos
        };

    /// <summary>
    /// Sequence numbers 0–2 are used by the loading branch and 3–9 by the main branch. Keeping them
    /// distinct lets the diff replace one tree with the other cleanly when carregando flips.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The early return means the filter cards and the list are never built until the first
        // load finishes.
        if (carregando)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "pa-10 mt-6");
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(papel =>
            {
                papel.OpenComponent<MudStack>(0);
                papel.AddComponentParameter(1, "AlignItems", AlignItems.Center);
                papel.AddComponentParameter(2, "Spacing", 3);
                papel.AddComponentParameter(3, "ChildContent", (RenderFragment)(pilha =>
                {
                    pilha.OpenComponent<MudProgressCircular>(0);
                    pilha.AddComponentParameter(1, "Color", Color.Primary);
                    pilha.AddComponentParameter(2, "Indeterminate", true);
                    pilha.AddComponentParameter(3, "Size", Size.Large);
                    pilha.CloseComponent();

                    AdicionarTexto(pilha, 4, Texto("📨 Meus Pedidos"), Typo.h5);
                    AdicionarTexto(pilha, 5, Texto("Carregando pedidos..."), Typo.subtitle1);
                }));
                papel.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // The main view is a heading, a grid of five filter cards, then one paper holding the
        // title of the current filter and a card for each filtered order.
        AdicionarTexto(builder, 3, Texto("📨 Meus Pedidos"), Typo.h4, "mb-1");

        builder.OpenComponent<MudGrid>(4);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(grade =>
        {
            AdicionarCardFiltro(grade, 0, "Todos", "📋 Todos", 2,
                CorFiltro("Todos"), CorFiltro("Todos"),
                pedidosApi.Count + pedidosAtivos.Count);

            // The last argument of each card is its md column width. 2+2+3+2+2 = 11 of the grid's
            // 12 columns on medium screens, with two cards per row on small screens.
            AdicionarCardFiltro(grade, 1, "Aberto", "📨 Abertos", 2,
                null, Color.Warning,
                pedidosApi.Count(x => x.Status == "Aberto"));

            AdicionarCardFiltro(grade, 2, "Aguardando Cliente", "⏳ Aguardando Cliente", 3,
                null, Color.Info,
                pedidosApi.Count(x => x.Status == "Aguardando Cliente"));

            AdicionarCardFiltro(grade, 3, "Em Andamento", "🚚 Em Andamento", 2,
                null, Color.Success,
                pedidosAtivos.Count(x =>
                    x.Status == "EmSeparacao" ||
                    x.Status == "SaiuParaEntrega"));

            AdicionarCardFiltro(grade, 4, "Finalizado", "✅ Finalizados", 2,
                null, Color.Primary,
                pedidosAtivos.Count(x => x.Status == "Finalizado"));
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(6);
        builder.AddComponentParameter(7, "Class", "pa-6 mt-6");
        builder.AddComponentParameter(8, "Elevation", 4);
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(lista =>
        {
            AdicionarTexto(lista, 0, Texto(TituloFiltro), Typo.h6, "mb-4");

            // Every card region uses sequence 1 and no key, so the diff pairs cards with their
            // earlier render by position in the list.
            foreach (var pedido in PedidosFiltrados)
            {
                AdicionarCardPedido(lista, 1, pedido);
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps one filter card in its own region, so the inner sequence numbers can restart at 0 for
    /// each of the five cards.
    /// </summary>
    private void AdicionarCardFiltro(
        RenderTreeBuilder builder,
        int sequencia,
        string filtro,
        string titulo,
        int md,
        Color? corTitulo,
        Color corContagem,
        int contagem)
    {
        builder.OpenRegion(sequencia);
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddComponentParameter(3, "md", md);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudPaper>(0);
            item.AddComponentParameter(1, "Class", ClasseFiltro(filtro));
            item.AddComponentParameter(2, "Elevation", ElevationFiltro(filtro));
            item.AddComponentParameter(3, "Style", "cursor:pointer");
            // The callback's receiver is this component, so after AplicarFiltro sets the filter
            // the page re-renders with the new selection, counts and list.
            item.AddComponentParameter(4, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => AplicarFiltro(filtro)));
            item.AddComponentParameter(5, "ChildContent", (RenderFragment)(cartao =>
            {
                AdicionarTexto(cartao, 0, Texto(titulo), Typo.subtitle2, cor: corTitulo);
                AdicionarTexto(cartao, 1, Texto(contagem.ToString()), Typo.h3,
                    cor: corContagem, alinhamento: Align.Center);
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds one order card: id, customer, distance and suggested time chips, receipt time, total,
    /// an optional note, a status chip, an optional courier box, and a row of action buttons.
    /// </summary>
    private void AdicionarCardPedido(
        RenderTreeBuilder builder,
        int sequencia,
        PedidoDto pedido)
    {
        builder.OpenRegion(sequencia);
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-4 mb-4");
        builder.AddComponentParameter(2, "Outlined", true);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(cartao =>
        {
            AdicionarTexto(cartao, 0, Texto($"Pedido #{pedido.PedidoId}"), Typo.h6);
            AdicionarTexto(cartao, 1, RotuloValor("", "Cliente:", pedido.Cliente));

            cartao.OpenComponent<MudStack>(2);
            cartao.AddComponentParameter(3, "Row", true);
            cartao.AddComponentParameter(4, "Spacing", 3);
            cartao.AddComponentParameter(5, "Class", "mt-2 mb-2");
            cartao.AddComponentParameter(6, "ChildContent", (RenderFragment)(pilha =>
            {
                // N2 rounds the distance to two decimals in the current culture. For example,
                // 3.456 becomes 3.46 in cultures that use a dot.
                AdicionarChip(pilha, 0, Color.Info, Variant.Outlined,
                    Texto($"📍 {pedido.DistanciaKm.ToString("N2")} km"));
                AdicionarChip(pilha, 1, Color.Success, Variant.Outlined,
                    Texto($"🚚 {pedido.PrazoSugerido} min"));
            }));
            cartao.CloseComponent();

            // The receipt time is formatted with a fixed pattern, and the total uses the currency
            // format of the current culture.
            AdicionarTexto(cartao, 7,
                RotuloValor("", "Recebido:", pedido.CriadoEm.ToString("dd/MM/yyyy HH:mm")),
                classe: "mt-2");

            AdicionarTexto(cartao, 8,
                RotuloValor("", "Valor:", pedido.ValorTotal.ToString("C2")),
                classe: "mt-2");

            // A null, empty or whitespace-only note leaves out this line entirely rather than
            // showing an empty label.
            if (!string.IsNullOrWhiteSpace(pedido.Observacao))
            {
                AdicionarTexto(cartao, 9,
                    RotuloValor("", "Observação:", pedido.Observacao),
                    classe: "mt-2");
            }

            AdicionarChip(cartao, 10, ObterCorStatusApi(pedido.Status), null,
                Texto(pedido.Status));

            // The courier box appears only when a courier name is set. Inside it, the vehicle line
            // always shows, while the plate line needs a non-blank plate.
            if (!string.IsNullOrWhiteSpace(pedido.NomeEntregador))
            {
                cartao.OpenComponent<MudPaper>(11);
                cartao.AddComponentParameter(12, "Class", "pa-3 mt-3");
                cartao.AddComponentParameter(13, "Outlined", true);
                cartao.AddComponentParameter(14, "ChildContent", (RenderFragment)(entrega =>
                {
                    AdicionarTexto(entrega, 0,
                        RotuloValor("🚚 ", "Entregador:", pedido.NomeEntregador));

                    AdicionarTexto(entrega, 1,
                        RotuloValor("🏍 ", "Veículo:", pedido.TipoVeiculo));

                    if (!string.IsNullOrWhiteSpace(pedido.Placa))
                    {
                        AdicionarTexto(entrega, 2,
                            RotuloValor("🪪 ", "Placa:", pedido.Placa));
                    }
                }));
                cartao.CloseComponent();
            }

            // The action buttons get their own MudStack so they sit in one row below the card
            // details.
            cartao.OpenComponent<MudStack>(15);
            cartao.AddComponentParameter(16, "Row", true);
            cartao.AddComponentParameter(17, "Spacing", 2);
            cartao.AddComponentParameter(18, "Class", "mt-4");
            cartao.AddComponentParameter(19, "ChildContent",
                (RenderFragment)(acoes => AdicionarAcoes(acoes, pedido)));
            cartao.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Picks the buttons from the order's status: Aberto gets Responder, EmSeparacao gets Saiu para
    /// Entrega, SaiuParaEntrega gets Finalizar, and Finalizado gets a chip. Every status also gets
    /// DETALHES. Each option has its own sequence number so the diff does not reuse one button's
    /// parameters for another.
    /// </summary>
    private void AdicionarAcoes(
        RenderTreeBuilder builder,
        PedidoDto pedido)
    {
        if (pedido.Status == "Aberto")
        {
            // While the answer is being sent, a disabled button with no click handler replaces
            // Responder.
            if (pedidoAtualizandoId == pedido.PedidoId)
            {
                AdicionarBotao(builder, 0, Color.Info, Variant.Filled, true, null,
                    Carregando("Enviando..."));
            }
            else
            {
                // The button's content is chosen at render time, so it switches to Abrindo...
                // while the answer dialog for this order is open.
                AdicionarBotao(builder, 1, Color.Success, Variant.Filled,
                    pedidoAtualizandoId == pedido.PedidoId,
                    () => AbrirResposta(pedido),
                    conteudo =>
                    {
                        if (pedidoAbrindoId == pedido.PedidoId)
                        {
                            Carregando("Abrindo...")(conteudo);
                        }
                        else
                        {
                            conteudo.AddMarkupContent(5, "<span>Responder</span>");
                        }
                    });
            }
        }

        // The busy check uses pedidoOperacaoId. A single id covers both this action and Finalizar.
        if (pedido.Status == "EmSeparacao")
        {
            if (pedidoOperacaoId == pedido.PedidoId)
            {
                AdicionarBotao(builder, 2, Color.Warning, Variant.Filled, true, null,
                    Carregando("Atualizando..."));
            }
            else
            {
                AdicionarBotao(builder, 3, Color.Warning, Variant.Filled, false,
                    () => MarcarSaiuParaEntrega(pedido),
                    Texto("🚚 Saiu para Entrega"));
            }
        }

        if (pedido.Status == "SaiuParaEntrega")
        {
            if (pedidoOperacaoId == pedido.PedidoId)
            {
                AdicionarBotao(builder, 4, Color.Success, Variant.Filled, true, null,
                    Carregando("Atualizando..."));
            }
            else
            {
                AdicionarBotao(builder, 5, Color.Success, Variant.Filled, false,
                    () => FinalizarPedido(pedido),
                    Texto("✅ Finalizar"));
            }
        }

        // A finished order has no state-changing button, only this chip beside DETALHES.
        if (pedido.Status == "Finalizado")
        {
            AdicionarChip(builder, 6, Color.Success, null,
                Texto("✔ Pedido Entregue"));
        }

        // While details are loading, the return skips the normal DETALHES button, so only the
        // spinner version is built.
        if (pedidoDetalhesAbrindoId == pedido.PedidoId)
        {
            AdicionarBotao(builder, 7, Color.Primary, Variant.Outlined, true, null,
                Carregando("Abrindo..."));
            return;
        }

        AdicionarBotao(builder, 8, Color.Primary, Variant.Outlined, false,
            () => AbrirDetalhes(pedido),
            Texto("DETALHES"),
            Icons.Material.Filled.Visibility);
    }

    /// <summary>
    /// When aoClicar is null the button gets no OnClick parameter at all. Busy buttons pass null
    /// and Disabled true. The icon is added only when one is given.
    /// </summary>
    private void AdicionarBotao(
        RenderTreeBuilder builder,
        int sequencia,
        Color cor,
        Variant variante,
        bool desabilitado,
        Func<Task>? aoClicar,
        RenderFragment conteudo,
        string? icone = null)
    {
        builder.OpenRegion(sequencia);
        builder.OpenComponent<MudButton>(0);

        if (icone != null)
            builder.AddComponentParameter(1, "StartIcon", icone);

        builder.AddComponentParameter(2, "Color", cor);
        builder.AddComponentParameter(3, "Variant", variante);
        builder.AddComponentParameter(4, "Disabled", desabilitado);

        // Creating the callback with this as its receiver makes the page re-render after the async
        // handler finishes, which clears the spinners reset in each handler's finally block.
        if (aoClicar != null)
        {
            builder.AddComponentParameter(5, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, aoClicar));
        }

        builder.AddComponentParameter(6, "ChildContent", conteudo);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// When variante is null, the Variant parameter is omitted, so the chip keeps MudChip's own
    /// default look.
    /// </summary>
    private static void AdicionarChip(
        RenderTreeBuilder builder,
        int sequencia,
        Color cor,
        Variant? variante,
        RenderFragment conteudo)
    {
        builder.OpenRegion(sequencia);
        builder.OpenComponent<MudChip<string>>(0);
        builder.AddComponentParameter(1, "Color", cor);

        if (variante.HasValue)
            builder.AddComponentParameter(2, "Variant", variante.Value);

        builder.AddComponentParameter(3, "ChildContent", conteudo);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each optional styling argument is sent to MudText only when it has a value, so omitted
    /// arguments keep MudText's defaults.
    /// </summary>
    private static void AdicionarTexto(
        RenderTreeBuilder builder,
        int sequencia,
        RenderFragment conteudo,
        Typo? typo = null,
        string? classe = null,
        Color? cor = null,
        Align? alinhamento = null)
    {
        builder.OpenRegion(sequencia);
        builder.OpenComponent<MudText>(0);

        if (typo.HasValue)
            builder.AddComponentParameter(1, "Typo", typo.Value);

        if (classe != null)
            builder.AddComponentParameter(2, "Class", classe);

        if (cor.HasValue)
            builder.AddComponentParameter(3, "Color", cor.Value);

        if (alinhamento.HasValue)
            builder.AddComponentParameter(4, "Align", alinhamento.Value);

        builder.AddComponentParameter(5, "ChildContent", conteudo);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// AddContent writes the text HTML-encoded, so order data such as customer names or notes
    /// cannot inject markup. A null value renders nothing.
    /// </summary>
    private static RenderFragment Texto(string? texto) =>
        builder => builder.AddContent(0, texto);

    /// <summary>
    /// The label goes out as raw markup so it can be wrapped in strong tags, while the prefix and
    /// value are encoded text. Callers pass only literal labels.
    /// </summary>
    private static RenderFragment RotuloValor(
        string prefixo,
        string rotulo,
        string? valor) =>
        builder =>
        {
            builder.AddContent(0, prefixo);
            builder.AddMarkupContent(1, $"<strong>{rotulo}</strong> ");
            builder.AddContent(2, valor);
        };

    /// <summary>
    /// The text is inserted as markup inside a span. Callers pass only fixed strings such as
    /// Abrindo... or Enviando....
    /// </summary>
    private static RenderFragment Carregando(string texto) =>
        builder =>
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddComponentParameter(1, "Size", Size.Small);
            builder.AddComponentParameter(2, "Indeterminate", true);
            builder.AddComponentParameter(3, "Class", "mr-2");
            builder.CloseComponent();
            builder.AddMarkupContent(4, $"<span>{texto}</span>");
        };

    /// <summary>
    /// A visitor who is not logged in is sent to /login with a full page load. This method then
    /// returns before loading data or starting the timer.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (!Session.IsLogged)
        {
            Navigation.NavigateTo("/login", true);
            return;
        }

        carregando = true;

        // The first load runs with alerts off. It only seeds pedidosConhecidos, so the orders
        // already present when the page opens never raise a snackbar.
        await CarregarPedidos(false);

        carregando = false;

        // Leaving the page before the first load ends disposes it first; no polling is started then.
        if (descartado)
            return;

        // The timer starts only after the first load. This keeps a poll from overlapping that
        // load.
        timer = new PeriodicTimer(
            TimeSpan.FromSeconds(30)
        );


        // The loop runs in the background without being awaited. WaitForNextTickAsync returns
        // false once Dispose disposes the timer, which ends the loop.
        _ = Task.Run(async () =>
        {
            while (await timer.WaitForNextTickAsync())
            {
                // InvokeAsync runs the reload on the component's dispatcher, so it does not run at
                // the same time as event handlers that change the same lists.
                await InvokeAsync(async () =>
                {
                    // A poll is skipped while an answer dialog is open or an answer is being sent.
                    // The out-for-delivery dialog, the finish call and a details fetch do not
                    // pause it.
                    if (!pedidoAtualizandoId.HasValue &&
                        !pedidoAbrindoId.HasValue)
                    {
                        await CarregarPedidos(true);
                        StateHasChanged();
                    }
                });
            }
        });
    }

    /// <summary>
    /// Both service calls finish before any field changes, so an exception from either leaves the
    /// current lists as they were. Alerts go out only after the new state is in place.
    /// </summary>
    private async Task CarregarPedidos(bool notificarNovos = false)
    {
        var novosPedidosApi =
            await PedidosService.ObterPedidosDaEmpresa(
                Session.EmpresaId);

        var novosPedidosAtivos =
            await PedidosService.ObterPedidosAtivosDaEmpresa(
                Session.EmpresaId);

        var novosRecebidos = new List<PedidoDto>();

        // New orders are checked against the known ids before this load's ids are added. For
        // example, with known ids {10, 11} and a result of 10, 11, 12, only order 12 is announced,
        // and the next poll finds 12 already known.
        if (notificarNovos)
        {
            foreach (var pedido in novosPedidosApi)
            {
                if (!pedidosConhecidos.Contains(pedido.PedidoId))
                {
                    novosRecebidos.Add(pedido);
                }
            }
        }

        // The lists are replaced rather than merged, so orders the service no longer returns
        // disappear from the page on the next render.
        pedidosApi = novosPedidosApi;

        pedidosAtivos = novosPedidosAtivos;

        todosPedidos = pedidosApi
            .Concat(pedidosAtivos)
            .OrderByDescending(x => x.PedidoId)
            .ToList();

        // Ids from both lists are marked as known. An order that first shows up only in the active
        // list is therefore never announced, even if it later appears in pedidosApi.
        foreach (var p in pedidosApi)
        {
            pedidosConhecidos.Add(p.PedidoId);
        }

        foreach (var p in pedidosAtivos)
        {
            pedidosConhecidos.Add(p.PedidoId);
        }

        // Notifications run one after another, each waiting for its sound call, so several new
        // orders produce several snackbars in id order.
        if (notificarNovos &&
            novosRecebidos.Count > 0)
        {
            foreach (var pedido in novosRecebidos)
            {
                await NotificarNovoPedido(pedido);
            }
        }
    }
    /// <summary>
    /// Errors are swallowed at two levels. A failing sound call, or a failing snackbar, does not
    /// stop the remaining notifications or the reload that called this method.
    /// </summary>
    private async Task NotificarNovoPedido(
        PedidoDto pedido)
    {
        try
        {
            // RequireInteraction keeps the snackbar on screen until the user closes it.
            Snackbar.Add(
                $"🔔 NOVO PEDIDO! Pedido #{pedido.PedidoId} aguardando resposta.",
                Severity.Warning,
                config =>
                {
                    config.RequireInteraction = true;
                }
            );

            try
            {
                // The sound comes from a global JS function named playNovoPedidoSound. Any interop
                // failure is ignored, so the visual alert still stands.
                await JS.InvokeVoidAsync(
                    "playNovoPedidoSound"
                );
            }
            catch
            {
                
            }
        }
        catch
        {
            
        }
    }

    /// <summary>
    /// Opens the answer dialog and waits for it to close. If the dialog returns a RespostaPedido,
    /// the answer is sent and the lists are reloaded. The finally block clears both busy ids on
    /// every path, including cancel, missing data and exceptions.
    /// </summary>
    private async Task AbrirResposta(PedidoDto pedido)
    {
        // Set before the dialog opens, so polling is paused for as long as the dialog is open.
        pedidoAbrindoId = pedido.PedidoId;

        try
        {
            var parameters = new DialogParameters
            {
                { "PedidoId", pedido.PedidoId },
                { "EmpresaId", Session.EmpresaId }
            };

            var dialog =
                await DialogService.ShowAsync<ResponderPedidoDialog>(
                    "Responder Pedido",
                    parameters
                );

            var result = await dialog.Result;

            // On cancel, or when the result data is not a RespostaPedido, nothing is sent and the
            // finally block restores the Responder button.
            if (result.Canceled)
                return;

            var resposta =
                result.Data as
                ResponderPedidoDialog.RespostaPedido;

            if (resposta == null)
                return;

            // The request copies the dialog's values and items one for one, with AceitaRetirada
            // always sent as true.
            var dto =
                new EnviarRespostaPedidoDto
                {
                    PedidoId = pedido.PedidoId,
                    EmpresaId = Session.EmpresaId,

                    ValorTotal =
                        resposta.ValorTotal,

                    TaxaEntrega =
                        resposta.TaxaEntrega,

                    PrazoEntregaMinutos =
                        resposta.PrazoEntregaMinutos,

                    AceitaRetirada = true,

                    LinkPagamento =
                        resposta.LinkPagamento,

                    Observacao =
                        resposta.Observacoes,

                    Itens =
                        resposta.Itens.Select(x =>
                            new EnviarRespostaPedidoItemDto
                            {
                                ProdutoId =
                                    x.ProdutoId,

                                Quantidade =
                                    x.Quantidade,

                                ValorUnitario =
                                    x.ValorUnitario,

                                Observacao =
                                    x.Observacao
                            }).ToList()
                };

            // This is set only once the request is built, and a render is forced next so the
            // Enviando... button shows during the service call.
            pedidoAtualizandoId =
                pedido.PedidoId;

            await InvokeAsync(StateHasChanged);

            var sucesso =
                await PedidosService
                    .ResponderPedido(dto);

            // The service reports success as a bool. A false result shows an error snackbar and
            // leaves the lists and the order's status as they were.
            if (sucesso)
            {
                Snackbar.Add(
                    "Resposta enviada com sucesso!",
                    Severity.Success
                );

                // On success the lists are reloaded, so the answered order moves to its new status;
                // alerts stay on, so an order that arrived while the dialog was open is announced.
                // On failure the lists are left as they were.
                await CarregarPedidos(true);
            }
            else
            {
                Snackbar.Add(
                    "Erro ao enviar resposta.",
                    Severity.Error
                );
            }
        }
        finally
        {
            // Clearing both ids here, rather than only on success, keeps a failed or cancelled
            // answer from leaving the button disabled and polling paused.
            pedidoAbrindoId = null;

            pedidoAtualizandoId = null;
        }
    }
    /// <summary>
    /// Fetches the full order from the service and shows it in a read-only dialog. Only ShowAsync
    /// is awaited, not the dialog's Result, so the spinner clears when the dialog appears rather
    /// than when it closes.
    /// </summary>
    private async Task AbrirDetalhes(
    PedidoDto pedido)
    {
        pedidoDetalhesAbrindoId =
            pedido.PedidoId;

        try
        {
            await InvokeAsync(StateHasChanged);

            // The details are fetched fresh each time rather than taken from the list item,
            // because the dialog needs fields the list item does not have, such as phone, address
            // and items.
            var detalhes =
                await PedidosService.ObterDetalhesPedido(
                    pedido.PedidoId,
                    Session.EmpresaId);

            // When no details come back, the method returns with no message, and the finally block
            // restores the button.
            if (detalhes == null)
                return;

            var parameters =
                new DialogParameters
                {
                    { "Cliente",
                      detalhes.Cliente },

                    { "Telefone",
                      detalhes.Telefone },

                    { "Endereco",
                      detalhes.Endereco },

                    { "Observacao",
                      detalhes.Observacoes },

                    { "Subtotal",
                      detalhes.Subtotal },

                    { "TaxaEntrega",
                      detalhes.TaxaEntrega },

                    { "ValorTotal",
                      detalhes.ValorTotal },

                    { "PrazoEntregaMinutos",
                      detalhes.PrazoEntregaMinutos },

                    { "LinkPagamento",
                      detalhes.LinkPagamento },

                    { "ItensResposta",
                      detalhes.ItensResposta }
                };

            // The dialog receives individual fields as parameters rather than the details object
            // itself.
            await DialogService.ShowAsync<PedidoDetalhesDialog>(
                "Detalhes do Pedido",
                parameters);
        }
        finally
        {
            pedidoDetalhesAbrindoId =
                null;
        }
    }

    /// <summary>
    /// Maps a status string to a chip colour. Cancelado and Expirado share Error, and any status
    /// not listed, including one with different spacing or casing, gets Default.
    /// </summary>
    private Color ObterCorStatusApi(string status)
    {
        return status switch
        {
            "Aberto"
                => Color.Warning,

            "AguardandoPagamento"
                => Color.Info,

            "EmSeparacao"
                => Color.Primary,

            "SaiuParaEntrega"
                => Color.Secondary,

            "Finalizado"
                => Color.Success,

            "Cancelado"
                => Color.Error,

            "Expirado"
                => Color.Error,

            _
                => Color.Default
        };
    }

    /// <summary>
    /// Disposing the timer ends the polling loop started at initialization; descartado keeps a
    /// first load still running from starting it.
    /// </summary>
    public void Dispose()
    {
        descartado = true;
        // timer is null when polling never started. The null-conditional call covers that case.
        timer?.Dispose();
    }

    /// <summary>
    /// The dialog opens before any busy state is set, so no spinner shows while the user fills it
    /// in, and polling keeps running.
    /// </summary>
    private async Task MarcarSaiuParaEntrega(
    PedidoDto pedido)
    {
        // The dialog gets no parameters. The order id is attached only when calling the service.
        var dialog =
            await DialogService.ShowAsync<
                SaiuParaEntregaDialog>(
                    "Dados da Entrega");

        var result =
            await dialog.Result;

        if (result.Canceled)
            return;

        var dto =
            result.Data as
                SaiuParaEntregaDto;

        if (dto == null)
            return;

        // Set only once valid delivery data has been returned, so cancelling the dialog never
        // touches pedidoOperacaoId.
        pedidoOperacaoId =
            pedido.PedidoId;

        try
        {
            await InvokeAsync(StateHasChanged);

            var sucesso =
                await PedidosService
                    .SaiuParaEntrega(
                        pedido.PedidoId,
                        dto);

            if (sucesso)
            {
                Snackbar.Add(
                    "Pedido enviado para entrega!",
                    Severity.Success);

                await CarregarPedidos(true);
            }
            else
            {
                Snackbar.Add(
                    "Erro ao atualizar pedido.",
                    Severity.Error);
            }
        }
        finally
        {
            pedidoOperacaoId =
                null;
        }
    }

    /// <summary>
    /// Runs as soon as the button is clicked, with no confirmation step. It sets the shared busy id
    /// and calls the service. On success it reloads the lists with alerts on; the finally block
    /// clears the busy id.
    /// </summary>
    private async Task FinalizarPedido(
        PedidoDto pedido)
    {
        pedidoOperacaoId =
            pedido.PedidoId;

        try
        {
            await InvokeAsync(StateHasChanged);

            var sucesso =
                await PedidosService
                    .FinalizarPedido(
                        pedido.PedidoId);

            if (sucesso)
            {
                Snackbar.Add(
                    "Pedido finalizado com sucesso!",
                    Severity.Success);

                // Reloading with alerts on also announces any order that arrived while this call
                // was in flight.
                await CarregarPedidos(true);
            }
            else
            {
                Snackbar.Add(
                    "Erro ao finalizar pedido.",
                    Severity.Error);
            }
        }
        finally
        {
            pedidoOperacaoId =
                null;
        }
    }
    /// <summary>
    /// Only the filter key changes here. Counts, title and list are all derived from it on the next
    /// render.
    /// </summary>
    private void AplicarFiltro(
    string filtro)
    {
        filtroStatus = filtro;
    }
    /// <summary>
    /// The selected card is raised to elevation 12, while the other cards stay at 4.
    /// </summary>
    private int ElevationFiltro(
        string filtro)
    {
        return filtroStatus == filtro ? 12 : 4;
    }
    /// <summary>
    /// The filtro-selecionado class marks the selected card for styling. All cards share pa-4.
    /// </summary>
    private string ClasseFiltro(string filtro)
    {
        return filtroStatus == filtro
            ? "pa-4 filtro-selecionado"
            : "pa-4";
    }

    private Color CorFiltro(
        string filtro)
    {
        return filtroStatus == filtro
            ? Color.Primary
            : Color.Default;
    }

    private string CorCard(
        string filtro)
    {
        return filtroStatus == filtro
            ? "background-color:#F3F0FF;"
            : "";
    }

    /// <summary>
    /// Gives the list title for each filter key. An unknown key falls back to a generic title,
    /// while the list itself still shows every order.
    /// </summary>
    private string TituloFiltro =>
    filtroStatus switch
    {
        "Todos"
            => "📋 Todos",

        "Aberto"
            => "📨 Abertos",

        "Aguardando Cliente"
            => "⏳ Aguardando Cliente",

        "Em Andamento"
            => "🚚 Em Andamento",

        "Finalizado"
            => "✅ Finalizados",

        _
            => "📋 Pedidos"
    };

    private IEnumerable<PedidoDto> PedidosFiltrados =>
    filtroStatus switch
    {
        "Todos"
            => todosPedidos,

        "Aberto"
            => todosPedidos.Where(x => x.Status == "Aberto"),

        "Aguardando Cliente"
            => todosPedidos.Where(x => x.Status == "Aguardando Cliente"),

        "Em Andamento" => todosPedidos.Where(x =>
            x.Status == "EmSeparacao" ||
            x.Status == "SaiuParaEntrega"),

        "Finalizado"
            => todosPedidos.Where(x => x.Status == "Finalizado"),

        _
            => todosPedidos
    };
}
