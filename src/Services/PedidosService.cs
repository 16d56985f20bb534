/*
 * Calls the orders API for one company: it lists all orders or only active ones, loads an order's
 * details, posts the answer, and marks orders as out for delivery or finished. Every method
 * catches all exceptions itself and returns a neutral value instead: an empty list, null or false.
 * A caller therefore cannot tell a failed call from an empty result.
 */
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services;

public class PedidosService
{
    private readonly HttpClient _http;

    public PedidosService(HttpClient http)
    {
        _http = http;
    }

    public async Task<List<PedidoDto>> ObterPedidosDaEmpresa(int empresaId)
    {
        try
        {
            var lista = await _http.GetFromJsonAsync<List<PedidoDto>>(
                $"https://api.calsalor.example/api/Pedidos/empresa/{empresaId}"
            );

            // A JSON null body also gives an empty list, so callers never receive null.
            return lista ?? new List<PedidoDto>();
        }
        catch
        {
            return new List<PedidoDto>();
        }
    }

    public async Task<List<PedidoDto>> ObterPedidosAtivosDaEmpresa(int empresaId)
    {
        try
        {
            var lista = await _http.GetFromJsonAsync<List<PedidoDto>>(
                $"https://api.calsalor.example/api/Pedidos/empresa/{empresaId}/ativos"
            );

            return lista ?? new List<PedidoDto>();
        }
        catch
        {
            return new List<PedidoDto>();
        }
    }

    /// <summary>
    /// Returns null both for a failed call and for a JSON null body.
    /// </summary>
    public async Task<PedidoDetalhesDto?> ObterDetalhesPedido(int pedidoId, int empresaId)
    {
        try
        {
            return await _http.GetFromJsonAsync<PedidoDetalhesDto>(
                $"https://api.calsalor.example/api/Pedidos/detalhes/{pedidoId}/{empresaId}"
            );
        }
        catch
        {
            return null;
        }
    }

    public async Task<bool> ResponderPedido(EnviarRespostaPedidoDto dto)
    {
        try
        {
            var response = await _http.PostAsJsonAsync(
                "https://api.calsalor.example/api/Pedidos/responder",
                dto
            );

            // Success means only a 2xx status; the response body is not read.
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    public async Task<bool> FinalizarPedido(int pedidoId)
    {
        try
        {
            // A PUT with no body; the order id in the path is all the server gets.
            var response = await _http.PutAsync(
                $"https://api.calsalor.example/api/Pedidos/{pedidoId}/finalizar",
                null);

            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    public async Task<bool> SaiuParaEntrega(int pedidoId, SaiuParaEntregaDto dto)
    {
        try
        {
            // The courier data goes as the JSON body, and the order id goes in the path.
            var response = await _http.PutAsJsonAsync(
                $"https://api.calsalor.example/api/Pedidos/{pedidoId}/saiu-entrega",
                dto
            );

            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }
}
