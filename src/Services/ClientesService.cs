/*
 * Wraps the API's client endpoints: listing clients, loading one client's detail and its address
 * list, and saving an edited client with PUT. Each method is a single request on the injected
 * HttpClient with no shared state, so the calls can be made in any order.
 */
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services;

public class ClientesService
{
    private readonly HttpClient _http;

    public ClientesService(HttpClient http)
    {
        _http = http;
    }

    public async Task<List<ClienteDto>> ObterClientes()
    {
        var clientes =
            await _http.GetFromJsonAsync<List<ClienteDto>>(
                "https://api.painel-entregas.example/api/clientes");

        // GetFromJsonAsync yields null for a JSON null body, and this fallback hands callers an
        // empty list instead.
        return clientes
               ?? new List<ClienteDto>();
    }

    /// <summary>
    /// Returns null when the server answers with a JSON null, while a non-success status throws
    /// HttpRequestException from GetFromJsonAsync.
    /// </summary>
    public async Task<ClienteDetalheDto?> ObterCliente(int id)
    {
        return
            await _http.GetFromJsonAsync<ClienteDetalheDto>(
                $"https://api.painel-entregas.example/api/clientes/{id}");
    }

    public async Task<List<EnderecoClienteDto>> ObterEnderecos(
    int clienteId)
    {
        var enderecos =
            await _http.GetFromJsonAsync<
                List<EnderecoClienteDto>>(
                $"https://api.painel-entregas.example/api/clientes/{clienteId}/enderecos");

        return enderecos
            ?? new List<EnderecoClienteDto>();
    }

    /// <summary>
    /// A rejected update throws HttpRequestException, so the caller can show the error.
    /// </summary>
    public async Task AtualizarCliente(
    int id,
    ClienteDetalheDto cliente)
    {
        var response = await _http.PutAsJsonAsync(
            $"https://api.painel-entregas.example/api/clientes/{id}",
            cliente);

        response.EnsureSuccessStatusCode();
    }
}
