/*
 * Builds a filtered query for paid-order reports and returns the parsed list. Each filter that has
 * a value adds one name=value pair. Dates are sent as yyyy-MM-dd, and the text values are
 * URL-escaped.
 */
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services;

public class RelatoriosService
{
    private readonly HttpClient _http;

    private string Api =>
        "https://api.calsalor.example/api/Relatorios/pedidos-pagos";

    public RelatoriosService(HttpClient http)
    {
        _http = http;
    }

    public async Task<List<PedidoPagoAdminDto>> ObterPedidosPagos(
        DateTime? dataInicial,
        DateTime? dataFinal,
        int? empresaId,
        string? cidade,
        string? uf,
        int? regiao
    )
    {
        // Example: empresaId 5 and uf "SP" with every other filter empty gives Api +
        // "?empresaId=5&uf=SP".
        var parametros = new List<string>();

        if (dataInicial.HasValue)
            parametros.Add($"dataInicial={Uri.EscapeDataString(dataInicial.Value.ToString("yyyy-MM-dd"))}");

        if (dataFinal.HasValue)
            parametros.Add($"dataFinal={Uri.EscapeDataString(dataFinal.Value.ToString("yyyy-MM-dd"))}");

        if (empresaId.HasValue)
            parametros.Add($"empresaId={empresaId.Value}");

        // Null, empty or whitespace-only city and state values are left out, not sent as empty.
        if (!string.IsNullOrWhiteSpace(cidade))
            parametros.Add($"cidade={Uri.EscapeDataString(cidade)}");

        if (!string.IsNullOrWhiteSpace(uf))
            parametros.Add($"uf={Uri.EscapeDataString(uf)}");

        if (regiao.HasValue)
            parametros.Add($"regiao={regiao.Value}");

        // With no filters, the bare endpoint is called without a "?".
        var url = parametros.Count == 0
            ? Api
            : Api + "?" + string.Join("&", parametros);

        var lista = await _http.GetFromJsonAsync<List<PedidoPagoAdminDto>>(url);

        // A JSON null body becomes an empty list; HTTP and parse errors still throw.
        return lista ?? [];
    }
}
