/*
 * Tests that the panel's API services build request addresses and turn network failures into
 * friendly messages. The nested handler records each requested address and then either answers 200
 * with "[]" or throws the exception it was given. The report test reads that recorded address
 * directly. The failure test installs the handler under every HttpClient the registered services
 * create. The CEP test goes through the in-process API set up by the base class.
 */
using System.Net;
using CalsaLor.Admin.Config;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Tests;

public class ServicosTests : TestePagina
{
    /// <summary>
    /// Stands for the network: records the address asked for, then answers or fails.
    /// </summary>
    private sealed class Rede(Exception? falha = null) : HttpMessageHandler
    {
        /// <summary>
        /// Endereco is set before the throw, so it holds the address even when the request fails.
        /// </summary>
        public Uri? Endereco { get; private set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Endereco = request.RequestUri;
            if (falha is not null)
                throw falha;

            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("[]") });
        }
    }

    [Fact]
    public async Task Relatorio_manda_so_os_filtros_com_valor_e_datas_sem_hora()
    {
        var rede = new Rede();
        // This client has no BaseAddress, yet the expected address is absolute, so the service
        // builds full addresses itself.
        var servico = new RelatoriosService(new HttpClient(rede));

        // Null filters and empty or whitespace-only strings leave no query parameter at all.
        await servico.ObterPedidosPagos(null, null, null, " ", "", null);
        Assert.Equal("https://api.calsalor.example/api/Relatorios/pedidos-pagos", rede.Endereco!.AbsoluteUri);

        // The 14:30 time is dropped, so only yyyy-MM-dd reaches the query, and "São Paulo" is
        // percent-encoded as UTF-8 with %20 for the space.
        await servico.ObterPedidosPagos(new DateTime(2026, 12, 5, 14, 30, 0), new DateTime(2026, 12, 10), 2, "São Paulo", "SP", 1);
        Assert.Equal("?dataInicial=2026-12-05&dataFinal=2026-12-10&empresaId=2&cidade=S%C3%A3o%20Paulo&uf=SP&regiao=1", rede.Endereco!.Query);
    }

    [Fact]
    public async Task CEP_formatado_e_consultado_e_CEP_desconhecido_nao_traz_endereco()
    {
        // This comes from the base class's container, whose default HTTP handler sends requests to
        // the in-process API and its seed data.
        var viaCep = Services.GetRequiredService<ViaCepService>();

        var endereco = await viaCep.Consultar("30.130-010");

        Assert.Equal(("Praça Sete de Setembro", "Centro", "Belo Horizonte", "MG", "3106200"),
            (endereco!.logradouro, endereco.bairro, endereco.localidade, endereco.uf, endereco.ibge));
        Assert.Null(await viaCep.Consultar("99999-999"));
    }

    [Theory]
    [InlineData(false, "Estamos temporariamente offline. Tente novamente daqui a pouco.", "O CalsaLor está temporariamente indisponível. Tente novamente em alguns minutos. 🍻")]
    [InlineData(true, "O servidor demorou para responder. Tente novamente daqui a pouco.", "O servidor demorou para responder. Tente novamente daqui a pouco.")]
    public async Task Servidor_fora_do_ar_ou_lento_da_mensagem_amigavel_no_cadastro_e_no_login(bool lento, string cadastro, string login)
    {
        // HttpRequestException is what an unreachable server produces, and TaskCanceledException
        // is how HttpClient reports a timeout.
        var servicos = new ServiceCollection().AddServicosDaApi(new Uri("http://127.0.0.1:5080"));
        servicos.ConfigureHttpClientDefaults(http => http.ConfigurePrimaryHttpMessageHandler(() =>
            new Rede(lento ? new TaskCanceledException() : new HttpRequestException())));
        using var provedor = servicos.BuildServiceProvider();

        var resultado = await provedor.GetRequiredService<EmpresasService>().CadastrarEmpresa(new EmpresaCadastroDto());
        // ThrowsAsync<Exception> demands exactly Exception, not a subtype. For an offline server
        // the login message differs from the sign-up message, while for a timeout the two are the
        // same.
        var erro = await Assert.ThrowsAsync<Exception>(() => provedor.GetRequiredService<LoginService>().Login("a@b.example", "x"));

        Assert.Equal((false, cadastro), resultado);
        Assert.Equal(login, erro.Message);
    }
}
