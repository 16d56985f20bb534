/*
 * Loads a company's priced product list and posts its edited prices and stock. Unlike
 * PedidosService, nothing is caught, so network errors, a failed GET and bad JSON reach the
 * caller.
 */
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services
{
    public class ProdutoService
    {
        private readonly HttpClient _httpClient;

        public ProdutoService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<ProdutosEmpresaTelaDto?> ObterProdutos(int empresaId)
        {
            return await _httpClient.GetFromJsonAsync<ProdutosEmpresaTelaDto>(
                $"https://api.calsalor.example/api/Produtos/empresa/{empresaId}"
            );
        }
        /// <summary>
        /// Only transport errors surface here; the POST's status code is never read.
        /// </summary>
        public async Task Salvar(SalvarProdutosEmpresaDto dto)
        {
            await _httpClient.PostAsJsonAsync(
                "https://api.calsalor.example/api/Produtos/empresa",
                dto
            );
        }
    }
}
