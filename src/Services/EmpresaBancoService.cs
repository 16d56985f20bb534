/*
 * Manages a company's bank records through the EmpresasBancos endpoints: list by company, create,
 * update and delete. Every write calls EnsureSuccessStatusCode, so a rejected request reaches the
 * caller as an HttpRequestException.
 */
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services;

public class EmpresaBancoService
{
    private readonly HttpClient _http;

    public EmpresaBancoService(HttpClient http)
    {
        _http = http;
    }

    public async Task<List<EmpresaBancoDto>> ObterPorEmpresa(int codigoDaEmpresa)
    {
        var response =
            await _http.GetFromJsonAsync<List<EmpresaBancoDto>>(
                $"https://api.painel-entregas.example/api/EmpresasBancos/empresa/{codigoDaEmpresa}");

        return response ?? new List<EmpresaBancoDto>();
    }

    public async Task Criar(EmpresaBancoDto dto)
    {
        var response =
            await _http.PostAsJsonAsync(
                "https://api.painel-entregas.example/api/EmpresasBancos",
                dto);

        response.EnsureSuccessStatusCode();
    }

    public async Task Atualizar(EmpresaBancoDto dto)
    {
        // The route carries both the record's Codigo and its CodigoDaEmpresa, taken from the DTO,
        // so both must be set before the call; the same DTO is also sent as the body.
        var response =
            await _http.PutAsJsonAsync(
                $"https://api.painel-entregas.example/api/EmpresasBancos/{dto.Codigo}/empresa/{dto.CodigoDaEmpresa}",
                dto);

        response.EnsureSuccessStatusCode();
    }

    public async Task Excluir(
        int codigo,
        int codigoDaEmpresa)
    {
        var response =
            await _http.DeleteAsync(
                $"https://api.painel-entregas.example/api/EmpresasBancos/{codigo}/empresa/{codigoDaEmpresa}");

        response.EnsureSuccessStatusCode();
    }
}
