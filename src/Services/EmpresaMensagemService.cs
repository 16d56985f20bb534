/*
 * Lists, creates, updates and deletes company messages through the EmpresasMensagens endpoints,
 * each as one request on the shared HttpClient. Every write checks the status code and throws
 * HttpRequestException on a non-success reply.
 */
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services;

public class EmpresaMensagemService
{
    private readonly HttpClient _http;

    public EmpresaMensagemService(HttpClient http)
    {
        _http = http;
    }

    public async Task<List<EmpresaMensagemDto>> ObterTodas()
    {
        var response = await _http
            .GetFromJsonAsync<List<EmpresaMensagemDto>>(
                "https://api.painel-entregas.example/api/EmpresasMensagens");

        // The target-typed new builds an empty List<EmpresaMensagemDto> when the body deserializes
        // to null.
        return response ?? new();
    }

    public async Task Criar(EmpresaMensagemDto dto)
    {
        var response = await _http.PostAsJsonAsync(
            "https://api.painel-entregas.example/api/EmpresasMensagens",
            dto);

        response.EnsureSuccessStatusCode();
    }

    public async Task Atualizar(EmpresaMensagemDto dto)
    {
        // The route id comes from dto.Codigo, so the DTO must already carry the key of the message
        // to replace.
        var response = await _http.PutAsJsonAsync(
            $"https://api.painel-entregas.example/api/EmpresasMensagens/{dto.Codigo}",
            dto);

        response.EnsureSuccessStatusCode();
    }

    public async Task Excluir(int codigo)
    {
        var response = await _http.DeleteAsync(
            $"https://api.painel-entregas.example/api/EmpresasMensagens/{codigo}");

        response.EnsureSuccessStatusCode();
    }
}
