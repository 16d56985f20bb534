using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Config
{
    /// <summary>
    /// Registers the session and every API service with its own HttpClient. The services keep
    /// their absolute URLs; the handler below sends each request to the configured API address.
    /// </summary>
    public static class ServicosDaApi
    {
        public static IServiceCollection AddServicosDaApi(this IServiceCollection services, Uri enderecoApi)
        {
            // One session per circuit: it holds the login state.
            services.AddScoped<SessionService>();

            services.ConfigureHttpClientDefaults(http =>
                http.AddHttpMessageHandler(() => new EnderecoApiHandler(enderecoApi)));

            services.AddHttpClient<CategoriasProdutosService>();
            services.AddHttpClient<ClientesService>();
            services.AddHttpClient<DashboardService>();
            services.AddHttpClient<EmpresaBancoService>();
            services.AddHttpClient<EmpresaMensagemService>();
            services.AddHttpClient<EmpresaParticipacaoService>();
            services.AddHttpClient<EmpresasService>();
            services.AddHttpClient<LoginService>();
            services.AddHttpClient<PedidosRespostaService>();
            services.AddHttpClient<PedidosService>();
            services.AddHttpClient<ProdutoService>();
            services.AddHttpClient<ProdutosAdminService>();
            services.AddHttpClient<RelatoriosService>();
            services.AddHttpClient<ViaCepService>();
            services.AddHttpClient<WhatsService>();

            return services;
        }
    }

    /// <summary>
    /// Keeps the path and query a service asked for and swaps scheme, host and port for the API
    /// address, e.g. https://viacep.com.br/ws/01001000/json/ becomes {ApiUrl}/ws/01001000/json/.
    /// </summary>
    public class EnderecoApiHandler : DelegatingHandler
    {
        private readonly Uri _enderecoApi;

        public EnderecoApiHandler(Uri enderecoApi)
        {
            _enderecoApi = enderecoApi;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.RequestUri = new Uri(_enderecoApi, request.RequestUri!.PathAndQuery);

            return base.SendAsync(request, cancellationToken);
        }
    }
}
