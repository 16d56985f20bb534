/*
 * Fetches the product category list from the API's CategoriasProdutos endpoint over the injected
 * HttpClient, and returns an empty list when the JSON body is null.
 */
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services;

public class CategoriasProdutosService
{
    private readonly HttpClient _http;

    public CategoriasProdutosService(HttpClient http)
    {
        _http = http;
    }

    public async Task<List<CategoriaProdutoDto>> ObterCategorias()
    {
        var categorias =
            await _http.GetFromJsonAsync<List<CategoriaProdutoDto>>(
                "https://api.painel-entregas.example/api/CategoriasProdutos");

        return categorias ?? new List<CategoriaProdutoDto>();
    }
}
