/*
 * Reads two dashboard payloads from the API: per-company counters for the convenience shop, and a
 * system tip. Both are independent GETs deserialized into the DTOs declared below, so a
 * non-success status throws and a JSON null body comes back as null.
 */
namespace CalsaLor.Admin.Services;

using System.Net.Http.Json;

public class DashboardService
{
    private readonly HttpClient _httpClient;

    public DashboardService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<DashboardConvenienciaDto?>
        ObterDashboardConveniencia(int empresaId)
    {
        return
            await _httpClient.GetFromJsonAsync<DashboardConvenienciaDto>(
                $"https://api.painel-entregas.example/api/Dashboard/conveniencia/{empresaId}");
    }

    public async Task<DicaSistemaDto?> ObterDica()
    {
        return
            await _httpClient.GetFromJsonAsync<DicaSistemaDto>(
                "https://api.painel-entregas.example/api/Dashboard/dica");
    }
}

public class DashboardConvenienciaDto
{
    public int PedidosRecebidos { get; set; }

    public int RespostasEnviadas { get; set; }

    public int PedidosGanhos { get; set; }

    public decimal Faturamento { get; set; }

    /// <summary>
    /// Defaults to an empty string, so a field missing from the JSON leaves no null for the page to
    /// handle.
    /// </summary>
    public string StatusConveniencia { get; set; } = "";
}

/// <summary>
/// Tip shown on the shop dashboard.
/// </summary>
public class DicaSistemaDto
{
    public string Titulo { get; set; } = "";

    public string Texto { get; set; } = "";
}
