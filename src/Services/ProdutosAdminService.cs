/*
 * Admin catalogue calls: list, create, update, deactivate (a DELETE), reactivate, and photo
 * upload. No response status is checked, and errors propagate to the caller. UploadFoto takes a
 * product id, such as the one Criar returns, and sends the file as multipart form data.
 */
using Microsoft.AspNetCore.Components.Forms;
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services;

public class ProdutosAdminService
{
    private readonly HttpClient _http;

    public ProdutosAdminService(HttpClient http)
    {
        _http = http;
    }

    public async Task<List<ProdutoAdminDto>> ObterProdutos()
    {
        var lista = await _http.GetFromJsonAsync<List<ProdutoAdminDto>>(
            "https://api.calsalor.example/api/Produtos/admin");

        return lista ?? new List<ProdutoAdminDto>();
    }

    public async Task<int> Criar(ProdutoAdminCadastroDto dto)
    {
        var response = await _http.PostAsJsonAsync(
            "https://api.calsalor.example/api/Produtos/admin",
            dto);

        // The body is read whatever the status was.
        var resultado = await response.Content.ReadFromJsonAsync<ProdutoCriadoDto>();

        // A JSON null body yields 0 as the id.
        return resultado?.Id ?? 0;
    }

    public async Task Atualizar(int id, ProdutoAdminCadastroDto dto)
    {
        await _http.PutAsJsonAsync(
            $"https://api.calsalor.example/api/Produtos/admin/{id}",
            dto);
    }

    public async Task Inativar(int id)
    {
        await _http.DeleteAsync(
            $"https://api.calsalor.example/api/Produtos/admin/{id}");
    }

    public async Task Reativar(int id)
    {
        await _http.PutAsync(
            $"https://api.calsalor.example/api/Produtos/admin/{id}/reativar",
            null);
    }

    public async Task UploadFoto(int produtoId, IBrowserFile arquivo)
    {
        using var content = new MultipartFormDataContent();

        // Limits the read to 10 * 1024 * 1024 = 10,485,760 bytes; IBrowserFile throws when the
        // file exceeds that limit.
        var stream = arquivo.OpenReadStream(10 * 1024 * 1024);

        // Disposing content at the end of the method also disposes this part and its stream.
        var fileContent = new StreamContent(stream);

        content.Add(
            fileContent,
            "arquivo",
            arquivo.Name);

        await _http.PostAsync(
            $"https://api.calsalor.example/api/Produtos/admin/{produtoId}/foto",
            content);
    }
}
