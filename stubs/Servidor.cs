// Stand-in for the platform's REST API and the CEP look-up: the routes that the panel's services
// call, each answer computed from Dados and each write kept there.
namespace ApiSimulada;

public static class Servidor
{
    private static readonly string[] StatusEmpresa = ["", "Pendente", "Aprovada", "Rejeitada", "Bloqueada"];

    private static readonly string[] Veiculos = ["", "Moto", "Carro", "Bicicleta", "Patinete", "Outro"];

    /// <summary>
    /// configurar runs before the build, so a test can host the program in its own process.
    /// </summary>
    public static WebApplication Criar(string[] args, Action<WebApplicationBuilder>? configurar = null)
    {
        var builder = WebApplication.CreateBuilder(args);
        configurar?.Invoke(builder);
        builder.Services.AddSingleton(Dados.Carregar(Path.Combine(AppContext.BaseDirectory, "dados.json")));

        var app = builder.Build();
        var dados = app.Services.GetRequiredService<Dados>();

        // One request at a time, so no list changes while another request reads it.
        var fila = new SemaphoreSlim(1);
        app.Use(async (contexto, proximo) =>
        {
            await fila.WaitAsync();
            try { await proximo(contexto); }
            finally { fila.Release(); }
        });

        MapearEmpresas(app, dados);
        MapearProdutos(app, dados);
        MapearClientes(app, dados);
        MapearPedidos(app, dados);
        MapearCadastros(app, dados);

        // A CEP missing from the seed data gets 200 with erro true whatever its format, while
        // ViaCEP answers a malformed CEP, such as one with letters or nine digits, with 400 Bad
        // Request; the body here also has only the six fields of Cep, where ViaCEP also sends
        // complemento, ddd and more.
        app.MapGet("/ws/{cep}/json/", (string cep) =>
            dados.Ceps.FirstOrDefault(c => c.CEP == cep) is { } endereco
                ? Results.Ok(endereco)
                : Results.Ok(new { erro = true }));

        return app;
    }

    private static void MapearEmpresas(WebApplication app, Dados dados)
    {
        var empresas = app.MapGroup("/api/Empresas");

        empresas.MapPost("/login", (Credenciais credenciais) =>
            dados.Empresas.FirstOrDefault(e => e.Email == credenciais.Email && e.Senha == credenciais.Senha) is { } empresa
                ? Results.Ok(new
                {
                    Token = Guid.NewGuid().ToString("N"),
                    Role = empresa.Role == 1 ? "Admin" : "Conveniencia",
                    EmpresaId = empresa.Id
                })
                : Results.Text("E-mail ou senha inválidos.", statusCode: 401));

        empresas.MapGet("", () => dados.Empresas
            .Where(e => e.Role == 2)
            .Select(e => new { e.Id, e.NomeFantasia, e.Bairro, e.Cidade, e.UF, e.Status, e.Regiao }));

        // The password never leaves the API.
        empresas.MapGet("/{id:int}", (int id) =>
            dados.Empresas.FirstOrDefault(e => e.Id == id) is { } empresa
                ? Results.Ok(empresa with { Senha = "" })
                : Results.NotFound());

        empresas.MapPost("", (Empresa cadastro) =>
        {
            if (dados.Empresas.Any(e => e.Email.Equals(cadastro.Email, StringComparison.OrdinalIgnoreCase)))
                return Results.Text("Este e-mail já está cadastrado.", statusCode: 400);

            dados.Empresas.Add(cadastro with
            {
                Id = Dados.ProximoId(dados.Empresas, e => e.Id),
                DataCadastro = DateTime.Now,
                Status = 1,
                Role = 2,
                Ativo = true
            });

            return Results.Text("Cadastro recebido. A empresa está em análise.");
        });

        empresas.MapPut("/{id:int}", (int id, Empresa alterada) =>
        {
            var indice = dados.Empresas.FindIndex(e => e.Id == id);
            if (indice < 0)
                return Results.NotFound();

            var atual = dados.Empresas[indice];
            dados.Empresas[indice] = alterada with
            {
                Id = id,
                DataCadastro = atual.DataCadastro,
                Senha = string.IsNullOrEmpty(alterada.Senha) ? atual.Senha : alterada.Senha,
                ReceberSomentePedidosComProdutosEmEstoque = atual.ReceberSomentePedidosComProdutosEmEstoque
            };

            return Results.Ok();
        });

        empresas.MapPut("/{id:int}/aprovar", (int id) => MudarStatus(dados, id, 2));
        empresas.MapPut("/{id:int}/bloquear", (int id) => MudarStatus(dados, id, 4));
    }

    private static IResult MudarStatus(Dados dados, int id, int status)
    {
        var empresa = dados.Empresas.FirstOrDefault(e => e.Id == id);
        if (empresa is null)
            return Results.NotFound();

        empresa.Status = status;
        return Results.Ok();
    }

    private static void MapearProdutos(WebApplication app, Dados dados)
    {
        app.MapGet("/api/CategoriasProdutos", () => dados.Categorias);

        var admin = app.MapGroup("/api/Produtos/admin");

        admin.MapGet("", () => dados.Produtos.Select(p => new
        {
            p.Id,
            p.Nome,
            p.GTIN13,
            CategoriaProduto = NomeCategoria(dados, p.CategoriaProdutoId),
            p.CategoriaProdutoId,
            p.Ativo,
            p.Foto
        }));

        admin.MapPost("", (Produto novo) =>
        {
            var produto = novo with { Id = Dados.ProximoId(dados.Produtos, p => p.Id) };
            dados.Produtos.Add(produto);

            return new { produto.Id, Mensagem = "Produto cadastrado." };
        });

        admin.MapPut("/{id:int}", (int id, Produto alterado) =>
            Trocar(dados.Produtos, p => p.Id == id, alterado with { Id = id }));

        admin.MapDelete("/{id:int}", (int id) => MudarAtivo(dados, id, false));
        admin.MapPut("/{id:int}/reativar", (int id) => MudarAtivo(dados, id, true));

        admin.MapPost("/{id:int}/foto", async (int id, IFormFile arquivo) =>
        {
            var produto = dados.Produtos.FirstOrDefault(p => p.Id == id);
            if (produto is null)
                return Results.NotFound();

            using var memoria = new MemoryStream();
            await arquivo.CopyToAsync(memoria);
            dados.Fotos[id] = memoria.ToArray();
            produto.Foto = $"{id}.jpg";

            return Results.Ok();
        }).DisableAntiforgery();

        app.MapGet("/img/produtos/{id:int}.jpg", (int id) =>
            dados.Fotos.TryGetValue(id, out var foto)
                ? Results.File(foto, "image/jpeg")
                : Results.NotFound());

        // Every active catalogue product, with this shop's price and stock flag where it has one.
        app.MapGet("/api/Produtos/empresa/{empresaId:int}", (int empresaId) => new
        {
            Produtos = dados.Produtos.Where(p => p.Ativo).Select(p =>
            {
                var preco = dados.Precos.FirstOrDefault(x => x.EmpresaId == empresaId && x.ProdutoId == p.Id);

                return new
                {
                    ProdutoId = p.Id,
                    p.Nome,
                    p.GTIN13,
                    CategoriaProduto = NomeCategoria(dados, p.CategoriaProdutoId),
                    p.CategoriaProdutoId,
                    ValorUnitario = preco?.ValorUnitario ?? 0,
                    EmEstoque = preco?.EmEstoque ?? false
                };
            }),
            ReceberSomentePedidosComProdutosEmEstoque =
                dados.Empresas.FirstOrDefault(e => e.Id == empresaId)?.ReceberSomentePedidosComProdutosEmEstoque ?? false
        });

        app.MapPost("/api/Produtos/empresa", (ProdutosSalvos salvos) =>
        {
            var empresa = dados.Empresas.FirstOrDefault(e => e.Id == salvos.EmpresaId);
            if (empresa is null)
                return Results.NotFound();

            empresa.ReceberSomentePedidosComProdutosEmEstoque = salvos.ReceberSomentePedidosComProdutosEmEstoque;
            dados.Precos.RemoveAll(p => p.EmpresaId == empresa.Id);
            dados.Precos.AddRange(salvos.Produtos.Select(p => p with { EmpresaId = empresa.Id }));

            return Results.Ok();
        });
    }

    private static IResult MudarAtivo(Dados dados, int id, bool ativo)
    {
        var produto = dados.Produtos.FirstOrDefault(p => p.Id == id);
        if (produto is null)
            return Results.NotFound();

        produto.Ativo = ativo;
        return Results.Ok();
    }

    private static void MapearClientes(WebApplication app, Dados dados)
    {
        var clientes = app.MapGroup("/api/clientes");

        clientes.MapGet("", () => dados.Clientes.Select(c => new
        {
            c.Id,
            c.Nome,
            c.WhatsApp,
            c.Email,
            QuantidadeEnderecos = c.Enderecos.Count,
            c.DataCadastro,
            c.Ativo
        }));

        clientes.MapGet("/{id:int}", (int id) =>
            dados.Clientes.FirstOrDefault(c => c.Id == id) is { } c
                ? Results.Ok(new { c.Id, c.Nome, c.WhatsApp, c.Email, c.DataCadastro, c.Ativo })
                : Results.NotFound());

        clientes.MapGet("/{id:int}/enderecos", (int id) =>
            dados.Clientes.FirstOrDefault(c => c.Id == id) is { } c
                ? Results.Ok(c.Enderecos)
                : Results.NotFound());

        clientes.MapPut("/{id:int}", (int id, ClienteAlterado alterado) =>
        {
            var cliente = dados.Clientes.FirstOrDefault(c => c.Id == id);
            if (cliente is null)
                return Results.NotFound();

            cliente.Nome = alterado.Nome;
            cliente.WhatsApp = alterado.WhatsApp;
            cliente.Email = alterado.Email;
            cliente.Ativo = alterado.Ativo;

            if (!string.IsNullOrEmpty(alterado.NovaSenha))
                cliente.Senha = alterado.NovaSenha;

            return Results.Ok();
        });
    }

    private static void MapearPedidos(WebApplication app, Dados dados)
    {
        var pedidos = app.MapGroup("/api/Pedidos");

        // Offered to the shop and not yet paid: "Aberto" until this shop answers.
        pedidos.MapGet("/empresa/{empresaId:int}", (int empresaId) => dados.Pedidos
            .Where(p => p.RespostaAceitaId is null && p.EmpresasOfertadas.Contains(empresaId))
            .Select(p =>
            {
                var resposta = RespostaDa(p, empresaId);

                return Linha(dados, p, resposta is null ? "Aberto" : "Aguardando Cliente", resposta?.ValorTotal ?? 0);
            }));

        // Paid orders whose accepted proposal is this shop's.
        pedidos.MapGet("/empresa/{empresaId:int}/ativos", (int empresaId) => dados.Pedidos
            .Where(p => Aceita(p)?.EmpresaId == empresaId)
            .Select(p => Linha(dados, p, p.Status, Aceita(p)!.ValorTotal)));

        pedidos.MapGet("/resposta/{pedidoId:int}/{empresaId:int}", (int pedidoId, int empresaId) =>
        {
            var pedido = dados.Pedidos.FirstOrDefault(p => p.Id == pedidoId);
            var empresa = dados.Empresas.FirstOrDefault(e => e.Id == empresaId);
            if (pedido is null || empresa is null)
                return Results.NotFound();

            return Results.Ok(new
            {
                PedidoId = pedido.Id,
                pedido.DistanciaKm,
                pedido.PrazoSugerido,
                TaxaEntregaSugerida = empresa.TaxaEntrega,
                Itens = pedido.Itens.Select(i => new
                {
                    i.ProdutoId,
                    Produto = NomeProduto(dados, i.ProdutoId),
                    i.Quantidade,
                    ValorUnitario = dados.Precos.FirstOrDefault(x => x.EmpresaId == empresaId && x.ProdutoId == i.ProdutoId)?.ValorUnitario ?? 0,
                    i.Observacao
                })
            });
        });

        pedidos.MapPost("/responder", (Resposta resposta) =>
        {
            var pedido = dados.Pedidos.FirstOrDefault(p => p.Id == resposta.PedidoId);
            if (pedido is null)
                return Results.NotFound();

            pedido.Respostas.RemoveAll(r => r.EmpresaId == resposta.EmpresaId);
            pedido.Respostas.Add(resposta with
            {
                Id = Dados.ProximoId(dados.Pedidos.SelectMany(p => p.Respostas), r => r.Id)
            });

            return Results.Ok();
        });

        pedidos.MapGet("/detalhes/{pedidoId:int}/{empresaId:int}", (int pedidoId, int empresaId) =>
        {
            var pedido = dados.Pedidos.FirstOrDefault(p => p.Id == pedidoId);
            if (pedido is null)
                return Results.NotFound();

            var cliente = dados.Clientes.FirstOrDefault(c => c.Id == pedido.ClienteId);
            var endereco = cliente?.Enderecos.FirstOrDefault(e => e.Principal) ?? cliente?.Enderecos.FirstOrDefault();
            var resposta = RespostaDa(pedido, empresaId);
            var itensResposta = (resposta?.Itens ?? new()).Select(i => new
            {
                Produto = NomeProduto(dados, i.ProdutoId),
                i.Quantidade,
                i.ValorUnitario,
                ValorTotalItem = i.Quantidade * i.ValorUnitario,
                i.Observacao
            }).ToList();

            return Results.Ok(new
            {
                PedidoId = pedido.Id,
                Cliente = cliente?.Nome ?? "",
                Telefone = cliente?.WhatsApp ?? "",
                Endereco = endereco is null ? "" : $"{endereco.Rua}, {endereco.Numero} - {endereco.Bairro}, {endereco.Cidade}/{endereco.Estado}",
                Observacoes = pedido.Observacao,
                Subtotal = itensResposta.Sum(i => i.ValorTotalItem),
                TaxaEntrega = resposta?.TaxaEntrega ?? 0,
                ValorTotal = resposta?.ValorTotal ?? 0,
                PrazoEntregaMinutos = resposta?.PrazoEntregaMinutos ?? 0,
                LinkPagamento = resposta?.LinkPagamento ?? "",
                Itens = pedido.Itens.Select(i => new { Produto = NomeProduto(dados, i.ProdutoId), i.Quantidade, i.Observacao }),
                ItensResposta = itensResposta
            });
        });

        pedidos.MapPut("/{id:int}/saiu-entrega", (int id, SaidaEntrega saida) =>
        {
            var pedido = dados.Pedidos.FirstOrDefault(p => p.Id == id);
            if (pedido is null)
                return Results.NotFound();

            pedido.Status = "SaiuParaEntrega";
            pedido.NomeEntregador = saida.NomeEntregador;
            pedido.TipoVeiculo = saida.TipoVeiculo is > 0 and < 6 ? Veiculos[saida.TipoVeiculo] : "";
            pedido.Placa = saida.Placa;

            return Results.Ok();
        });

        pedidos.MapPut("/{id:int}/finalizar", (int id) =>
        {
            var pedido = dados.Pedidos.FirstOrDefault(p => p.Id == id);
            if (pedido is null)
                return Results.NotFound();

            pedido.Status = "Finalizado";
            return Results.Ok();
        });

        app.MapGet("/api/Dashboard/conveniencia/{empresaId:int}", (int empresaId) =>
        {
            var ganhos = dados.Pedidos.Where(p => Aceita(p)?.EmpresaId == empresaId).ToList();
            var status = dados.Empresas.FirstOrDefault(e => e.Id == empresaId)?.Status ?? 0;

            return new
            {
                PedidosRecebidos = dados.Pedidos.Count(p => p.EmpresasOfertadas.Contains(empresaId)),
                RespostasEnviadas = dados.Pedidos.Count(p => RespostaDa(p, empresaId) is not null),
                PedidosGanhos = ganhos.Count,
                Faturamento = ganhos.Sum(p => Aceita(p)!.ValorTotal),
                StatusConveniencia = status is > 0 and < 5 ? StatusEmpresa[status] : ""
            };
        });

        // A different tip each day.
        app.MapGet("/api/Dashboard/dica", () => dados.Dicas[DateTime.Today.DayOfYear % dados.Dicas.Count]);

        // Paid orders, filtered by order date (whole days) and by the shop and its place.
        app.MapGet("/api/Relatorios/pedidos-pagos", (DateTime? dataInicial, DateTime? dataFinal, int? empresaId, string? cidade, string? uf, int? regiao) =>
            from p in dados.Pedidos
            let resposta = Aceita(p)
            where resposta is not null
            let empresa = dados.Empresas.First(e => e.Id == resposta.EmpresaId)
            where (dataInicial is null || p.CriadoEm.Date >= dataInicial.Value.Date)
                && (dataFinal is null || p.CriadoEm.Date <= dataFinal.Value.Date)
                && (empresaId is null || empresa.Id == empresaId)
                && (cidade is null || empresa.Cidade.Equals(cidade, StringComparison.OrdinalIgnoreCase))
                && (uf is null || empresa.UF.Equals(uf, StringComparison.OrdinalIgnoreCase))
                && (regiao is null || empresa.Regiao == regiao)
            select new
            {
                RespostaPedidoId = resposta.Id,
                PedidoId = p.Id,
                p.ClienteId,
                NomeCliente = NomeCliente(dados, p.ClienteId),
                EmpresaId = empresa.Id,
                empresa.NomeFantasia,
                resposta.ValorTotal
            });
    }

    private static Resposta? RespostaDa(Pedido pedido, int empresaId) =>
        pedido.Respostas.FirstOrDefault(r => r.EmpresaId == empresaId);

    private static Resposta? Aceita(Pedido pedido) =>
        pedido.Respostas.FirstOrDefault(r => r.Id == pedido.RespostaAceitaId);

    private static string NomeProduto(Dados dados, int produtoId) =>
        dados.Produtos.FirstOrDefault(p => p.Id == produtoId)?.Nome ?? "";

    private static string NomeCategoria(Dados dados, int categoriaId) =>
        dados.Categorias.FirstOrDefault(c => c.Id == categoriaId)?.Nome ?? "";

    private static string NomeCliente(Dados dados, int clienteId) =>
        dados.Clientes.FirstOrDefault(c => c.Id == clienteId)?.Nome ?? "";

    private static object Linha(Dados dados, Pedido p, string status, decimal valorTotal) => new
    {
        PedidoId = p.Id,
        Cliente = NomeCliente(dados, p.ClienteId),
        Status = status,
        p.DistanciaKm,
        p.PrazoSugerido,
        p.Observacao,
        ValorTotal = valorTotal,
        p.CriadoEm,
        p.NomeEntregador,
        p.TipoVeiculo,
        p.Placa
    };

    /// <summary>
    /// Messages, participations, bank accounts and WhatsApp contacts: plain lists kept by id.
    /// </summary>
    private static void MapearCadastros(WebApplication app, Dados dados)
    {
        app.MapGet("/api/EmpresasMensagens", () => dados.Mensagens);
        app.MapPost("/api/EmpresasMensagens", (MensagemPronta m) =>
            dados.Mensagens.Add(m with { Codigo = Dados.ProximoId(dados.Mensagens, x => x.Codigo) }));
        app.MapPut("/api/EmpresasMensagens/{codigo:int}", (int codigo, MensagemPronta m) =>
            Trocar(dados.Mensagens, x => x.Codigo == codigo, m with { Codigo = codigo }));
        app.MapDelete("/api/EmpresasMensagens/{codigo:int}", (int codigo) =>
            Excluir(dados.Mensagens, x => x.Codigo == codigo));

        app.MapGet("/api/EmpresasParticipacao", () => dados.Participacoes);
        app.MapGet("/api/EmpresasParticipacao/empresas", () => dados.Empresas
            .Where(e => e.Role == 2)
            .Select(e => new { e.Id, e.NomeFantasia, e.RazaoSocial }));
        app.MapPost("/api/EmpresasParticipacao", (Participacao p) =>
            dados.Participacoes.Add(p with { Id = Dados.ProximoId(dados.Participacoes, x => x.Id) }));
        app.MapPut("/api/EmpresasParticipacao/{id:int}", (int id, Participacao p) =>
            Trocar(dados.Participacoes, x => x.Id == id, p with { Id = id }));
        app.MapDelete("/api/EmpresasParticipacao/{id:int}", (int id) =>
            Excluir(dados.Participacoes, x => x.Id == id));

        app.MapGet("/api/EmpresasBancos/empresa/{id:int}", (int id) =>
            dados.Bancos.Where(b => b.CodigoDaEmpresa == id));
        app.MapPost("/api/EmpresasBancos", (Banco b) =>
            dados.Bancos.Add(b with { Codigo = Dados.ProximoId(dados.Bancos, x => x.Codigo) }));
        app.MapPut("/api/EmpresasBancos/{codigo:int}/empresa/{id:int}", (int codigo, int id, Banco b) =>
            Trocar(dados.Bancos, x => x.Codigo == codigo && x.CodigoDaEmpresa == id, b with { Codigo = codigo, CodigoDaEmpresa = id }));
        app.MapDelete("/api/EmpresasBancos/{codigo:int}/empresa/{id:int}", (int codigo, int id) =>
            Excluir(dados.Bancos, x => x.Codigo == codigo && x.CodigoDaEmpresa == id));

        app.MapGet("/api/Whats/empresa/{id:int}", (int id) =>
            dados.Whats.Where(w => w.EmpresaId == id));
        app.MapPost("/api/Whats", (Whats w) =>
            dados.Whats.Add(w with { Id = Dados.ProximoId(dados.Whats, x => x.Id) }));
        app.MapPut("/api/Whats/{id:int}", (int id, Whats w) =>
            Trocar(dados.Whats, x => x.Id == id, w with { Id = id }));
        app.MapDelete("/api/Whats/{id:int}", (int id) =>
            Excluir(dados.Whats, x => x.Id == id));
    }

    private static IResult Trocar<T>(List<T> lista, Predicate<T> encontrar, T novo)
    {
        var indice = lista.FindIndex(encontrar);
        if (indice < 0)
            return Results.NotFound();

        lista[indice] = novo;
        return Results.Ok();
    }

    private static IResult Excluir<T>(List<T> lista, Predicate<T> encontrar) =>
        lista.RemoveAll(encontrar) > 0 ? Results.Ok() : Results.NotFound();
}
