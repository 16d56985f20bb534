/*
 * Tests the order pages. The admin report lists paid orders, while the shop's order board counts
 * orders by status, filters them, answers offers, dispatches and finishes deliveries, and keeps
 * polling the API for new orders. New orders are added straight to Dados.Pedidos between loads,
 * and the tests then wait for the page's next query to pick them up. One test wraps every
 * HttpClient in a handler that holds requests back, to show that a page disposed before its first
 * load stops polling.
 */
using ApiSimulada;
using Bunit.Rendering;
using CalsaLor.Admin.Components.Pages;

namespace CalsaLor.Admin.Tests;

public class PedidosTests : TestePagina
{
    /// <summary>
    /// Returns the order card titles in the order they are rendered, skipping any other h6 text.
    /// </summary>
    private static List<string> Listados(IRenderedComponent<ContainerFragment> cut) =>
        cut.FindAll(".mud-typography-h6").Select(t => t.TextContent.Trim()).Where(t => t.StartsWith("Pedido #")).ToList();

    /// <summary>
    /// The status filters are the clickable papers whose inline style sets a cursor. The click is
    /// retried until the matching card has rendered.
    /// </summary>
    private static void Filtrar(IRenderedComponent<ContainerFragment> cut, string titulo) =>
        cut.WaitForAssertion(() => cut.FindAll("div.mud-paper[style*='cursor']").First(d => d.TextContent.Contains(titulo)).Click());

    /// <summary>
    /// A customer's new order offered to this shop, reaching the API between two loads of the page.
    /// </summary>
    private void ChegaPedidoNovo(int id) =>
        Dados.Pedidos.Add(new Pedido { Id = id, ClienteId = 3, CriadoEm = DateTime.Now, EmpresasOfertadas = [2], Itens = [new(4, 6, "")] });

    /// <summary>
    /// When espera is null, WaitForAssertion falls back to bUnit's default timeout.
    /// </summary>
    private void NovoPedidoAvisado(IRenderedComponent<ContainerFragment> cut, int id, TimeSpan? espera = null) =>
        cut.WaitForAssertion(() => Assert.Contains($"🔔 NOVO PEDIDO! Pedido #{id} aguardando resposta.", Avisos), espera);

    [Fact]
    public void RelatorioDePedidosPagos_filtra_por_conveniencia_e_limpa()
    {
        Entrar("Admin", 1);
        var cut = Pagina<Pedidos>();
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("tbody tr").Count));
        // The total adds up the four paid orders. With the filter for company 5 it drops to that
        // single order's value.
        Assert.Contains("TOTAL: R$ 273,90", cut.Markup);

        // The int? type argument matches the nullable company select.
        Preencher<int?>(cut, "Conveniência", 5);
        Clicar(cut, "FILTRAR");
        cut.WaitForAssertion(() => Assert.Contains("Bebidas Express", Assert.Single(cut.FindAll("tbody tr")).TextContent));
        Assert.Contains("TOTAL: R$ 35,50", cut.Markup);

        Clicar(cut, "LIMPAR");
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("tbody tr").Count));
    }

    [Fact]
    public void MeusPedidos_conta_e_filtra_por_status()
    {
        Entrar("Conveniencia", 2);
        var cut = Pagina<MeusPedidos>();
        cut.WaitForAssertion(() =>
            Assert.Equal(["5", "1", "1", "2", "1"], cut.FindAll(".mud-typography-h3").Select(x => x.TextContent.Trim())));
        // All five orders are listed, newest id first.
        Assert.Equal(["Pedido #5", "Pedido #4", "Pedido #3", "Pedido #2", "Pedido #1"], Listados(cut));

        void Ver(string filtro, params string[] pedidos)
        {
            Filtrar(cut, filtro);
            cut.WaitForAssertion(() => Assert.Equal(pedidos, Listados(cut)));
        }

        Ver("Em Andamento", "Pedido #4", "Pedido #3");
        Ver("Abertos", "Pedido #1");
        Ver("Aguardando Cliente", "Pedido #2");
        Ver("Finalizados", "Pedido #5");
    }

    [Fact]
    public void MeusPedidos_avisa_com_som_um_pedido_novo_na_consulta_seguinte()
    {
        Entrar("Conveniencia", 2);
        var cut = Pagina<MeusPedidos>();
        cut.WaitForAssertion(() => Assert.Equal(5, Listados(cut).Count));

        ChegaPedidoNovo(7);

        // The new order only appears at the page's next periodic query, so the wait is much longer
        // than the default.
        NovoPedidoAvisado(cut, 7, TimeSpan.FromSeconds(45));
        cut.WaitForAssertion(() => JSInterop.VerifyInvoke("playNovoPedidoSound"));
        // A single warning shows that the notice is raised once for the new order and not once per
        // element.
        Assert.Single(Avisos);
        cut.WaitForAssertion(() => Assert.Contains("Pedido #7", Listados(cut)));
    }

    /// <summary>
    /// Holds every request until the test lets them through, and records the paths asked for.
    /// </summary>
    private sealed class Retida(Task liberada, List<string> caminhos) : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Requests can arrive on different threads, so the shared list is guarded by the same
            // lock the test takes when reading it.
            lock (caminhos)
                caminhos.Add(request.RequestUri!.AbsolutePath);
            // Each request waits here until the test completes liberada, so the page cannot
            // receive any response before that.
            await liberada;
            return await base.SendAsync(request, cancellationToken);
        }
    }

    [Fact]
    public async Task MeusPedidos_deixada_antes_da_primeira_carga_nao_consulta_mais()
    {
        var liberada = new TaskCompletionSource();
        var caminhos = new List<string>();
        // The handler is added to every HttpClient the test container creates, so all of the
        // page's API calls go through it.
        Services.ConfigureHttpClientDefaults(http => http.AddHttpMessageHandler(() => new Retida(liberada.Task, caminhos)));
        Entrar("Conveniencia", 2);
        Pagina<MeusPedidos>();

        // The page is disposed while its first requests are still being held.
        await DisposeComponentsAsync();
        liberada.SetResult();

        // After being released, the two in-flight requests are the only ones recorded. A disposed
        // page must not keep polling during this wait.
        await Task.Delay(TimeSpan.FromSeconds(35));
        lock (caminhos)
            Assert.Equal(["/api/Pedidos/empresa/2", "/api/Pedidos/empresa/2/ativos"], caminhos);
    }

    [Fact]
    public void Responder_pedido_envia_o_total_com_a_taxa_e_o_pedido_aguarda_o_cliente()
    {
        Entrar("Conveniencia", 2);
        // Order 1 is removed, so order 7 is the open offer that the Responder click answers.
        Dados.Pedidos.RemoveAll(p => p.Id == 1);
        Dados.Pedidos.Add(new Pedido { Id = 7, ClienteId = 3, CriadoEm = DateTime.Now, PrazoSugerido = 25, EmpresasOfertadas = [2], Itens = [new(6, 2, "")] });
        var cut = Pagina<MeusPedidos>();

        Clicar(cut, "Responder");
        cut.WaitForAssertion(() => Assert.Contains("Proposta Retirada e Entrega", cut.Markup));
        // The delivery fee field starts with the shop's fee of 5.00.
        Assert.Equal(5.00m, Campo<decimal>(cut, "Taxa de Entrega").Value);
        // This order arrives while the dialog is open. Its notice is expected only after the
        // answer is sent.
        ChegaPedidoNovo(8);
        Preencher(cut, "Valor Unitário", 10.00m);
        // Worked through: 2 units × 10.00 + 5.00 fee = 25.00.
        cut.WaitForAssertion(() => Assert.Contains("Total: R$ 25,00", cut.Markup));
        Clicar(cut, "Enviar Resposta");

        cut.WaitForAssertion(() => Assert.Contains("Resposta enviada com sucesso!", Avisos));
        NovoPedidoAvisado(cut, 8);
        var resposta = Assert.Single(Dados.Pedidos.Single(p => p.Id == 7).Respostas);
        // The deadline 25 is the order's PrazoSugerido, copied into the answer unchanged.
        Assert.Equal((2, 25.00m, 5.00m, 25, 10.00m), (resposta.EmpresaId, resposta.ValorTotal, resposta.TaxaEntrega, resposta.PrazoEntregaMinutos, resposta.Itens.Single().ValorUnitario));
        Filtrar(cut, "Aguardando Cliente");
        // After the answer, order 7 joins order 2 under "Aguardando Cliente", newest first.
        cut.WaitForAssertion(() => Assert.Equal(["Pedido #7", "Pedido #2"], Listados(cut)));
    }

    [Fact]
    public void Responder_pedido_insere_e_remove_mensagens_prontas_e_nao_envia_negativos()
    {
        Entrar("Conveniencia", 2);
        var cut = Pagina<MeusPedidos>();
        Clicar(cut, "Responder");
        // Reads the current text of the notes field.
        string? Observacoes() => Campo<string>(cut, "Observações").Value;
        void Mensagem(int? codigo, string botao)
        {
            Preencher(cut, "Mensagens prontas", codigo);
            Clicar(cut, botao);
        }

        Mensagem(null, "INSERIR MENSAGEM");
        // Inserting with no canned message selected is refused.
        Assert.Contains("Escolha a mensagem a ser inserida", Avisos);
        Mensagem(1, "INSERIR MENSAGEM");
        Mensagem(1, "INSERIR MENSAGEM");
        Assert.Contains("Esta mensagem já foi inserida nas observações.", Avisos);
        Mensagem(2, "INSERIR MENSAGEM");
        // Message 1 was inserted only once, despite the second attempt, and message 2 follows it
        // after a single space.
        Assert.Equal("Entregamos em até 40 minutos. Aceitamos Pix e cartão na entrega.", Observacoes());
        Mensagem(3, "REMOVER MENSAGEM");
        // Removing a message that is not in the notes is refused.
        Assert.Contains("A mensagem selecionada não está nas observações.", Avisos);
        Mensagem(1, "REMOVER MENSAGEM");
        // Removing message 1 leaves only message 2's text, without a leading space.
        Assert.Equal("Aceitamos Pix e cartão na entrega.", Observacoes());

        Preencher(cut, "Taxa de Entrega", -5.00m);
        Preencher(cut, "Valor Unitário", -3.00m);
        Preencher(cut, "Prazo de Entrega (minutos)", -10);
        // Negative money values are replaced with 0 as soon as they are entered.
        Assert.Equal((0m, 0m), (Campo<decimal>(cut, "Taxa de Entrega").Value, Campo<decimal>(cut, "Valor Unitário").Value));
        Clicar(cut, "Enviar Resposta");

        cut.WaitForAssertion(() => Assert.Contains("Resposta enviada com sucesso!", Avisos));
        var resposta = Dados.Pedidos.Single(p => p.Id == 1).Respostas.Single();
        // The negative deadline is also saved as 0, so every sent amount is zero or more.
        Assert.Equal((0m, 0m, 0, "Aceitamos Pix e cartão na entrega."), (resposta.ValorTotal, resposta.TaxaEntrega, resposta.PrazoEntregaMinutos, resposta.Observacao));
    }

    [Fact]
    public void Saiu_para_entrega_grava_o_entregador_e_finalizar_encerra()
    {
        Entrar("Conveniencia", 2);
        var cut = Pagina<MeusPedidos>();

        Clicar(cut, "🚚 Saiu para Entrega");
        Preencher(cut, "Nome do Entregador", "João");
        // Vehicle type 2 is stored on the order as "Carro".
        Preencher(cut, "Tipo de Veículo", 2);
        Preencher(cut, "Placa", "XYZ9A87");
        // A new order arrives during the dispatch and must be announced after the confirmation.
        ChegaPedidoNovo(7);
        Clicar(cut, "Confirmar Saída");

        cut.WaitForAssertion(() => Assert.Contains("Pedido enviado para entrega!", Avisos));
        NovoPedidoAvisado(cut, 7);
        var pedido = Dados.Pedidos.Single(p => p.Id == 3);
        // Order 3 is the one dispatched, and the driver's details are written to it.
        Assert.Equal(("SaiuParaEntrega", "João", "Carro", "XYZ9A87"), (pedido.Status, pedido.NomeEntregador, pedido.TipoVeiculo, pedido.Placa));
        cut.WaitForAssertion(() => Assert.Contains("Carro", cut.Markup));

        DialogoFechado(cut);
        ChegaPedidoNovo(8);
        Clicar(cut, "✅ Finalizar");
        cut.WaitForAssertion(() => Assert.Contains("Pedido finalizado com sucesso!", Avisos));
        NovoPedidoAvisado(cut, 8);
        // pedido is the same object held in Dados, so it already shows the status set by the
        // finish step.
        Assert.Equal("Finalizado", pedido.Status);
    }

    [Fact]
    public void Detalhes_do_pedido_mostram_cliente_endereco_e_itens_respondidos()
    {
        Entrar("Conveniencia", 2);
        var cut = Pagina<MeusPedidos>();
        cut.WaitForAssertion(() => Assert.Equal(5, Listados(cut).Count));
        // Under "Aguardando Cliente" the only order listed is order 2, so DETALHES opens that
        // order.
        Filtrar(cut, "Aguardando Cliente");

        Clicar(cut, "DETALHES");

        cut.WaitForAssertion(() => Assert.Contains("Detalhes do Pedido", cut.Find(".mud-dialog").TextContent));
        var dialogo = cut.Find(".mud-dialog").TextContent;
        Assert.Contains("Bruno Lima", dialogo);
        // The delivery address is shown as "street, number - district, city/UF".
        Assert.Contains("Rua Barão de Jaguara, 300 - Centro, Campinas/SP", dialogo);
        Assert.Contains("Refrigerante Cola 2L", dialogo);
        Assert.Contains("Quantidade: 2", dialogo);
        Assert.Contains("40 minutos", dialogo);
    }
}
