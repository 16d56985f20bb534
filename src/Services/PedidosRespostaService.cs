/*
 * Loads the data for an order-response screen in a single GET, addressed by order id and company
 * id; a JSON null body gives null and a failing status throws.
 */
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services;

public class PedidosRespostaService
{
    private readonly HttpClient _http;

    public PedidosRespostaService(HttpClient http)
    {
        _http = http;
    }

    public async Task<PedidoRespostaTelaDto?> ObterDados(
        int pedidoId,
        int empresaId)
    {
        return
            await _http.GetFromJsonAsync<PedidoRespostaTelaDto>(
                $"https://api.painel-entregas.example/api/Pedidos/resposta/{pedidoId}/{empresaId}");
    }
}
