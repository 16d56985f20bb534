/*
 * Provides create, read, update and delete over company participation entries, plus a lookup list
 * of companies, all under the one base route held in Api. Reads fall back to empty lists on a null
 * body, and writes throw HttpRequestException through EnsureSuccessStatusCode when the server
 * rejects them.
 */
namespace CalsaLor.Admin.Services;

using CalsaLor.Admin.Models;
using System.Net.Http.Json;

public class EmpresaParticipacaoService
{
    private readonly HttpClient _http;

    /// <summary>
    /// Base route for every call in this class; the sub-paths /empresas and /{id} are appended to
    /// it.
    /// </summary>
    private string Api =>
        "https://api.painel-entregas.example/api/EmpresasParticipacao";

    public EmpresaParticipacaoService(HttpClient http)
    {
        _http = http;
    }

    public async Task<List<EmpresaParticipacaoDto>> ObterTodas()
    {
        var retorno = await _http
            .GetFromJsonAsync<
                List<EmpresaParticipacaoDto>>(Api);

        return retorno ?? new();
    }

    public async Task<List<EmpresaParticipacaoEmpresaDto>>
       ObterEmpresas()
    {
        var retorno =
            await _http.GetFromJsonAsync<
                List<EmpresaParticipacaoEmpresaDto>>(
                $"{Api}/empresas");

        return retorno ?? new();
    }

    public async Task Criar(EmpresaParticipacaoDto dto)
    {
        var response =
            await _http.PostAsJsonAsync(Api, dto);

        response.EnsureSuccessStatusCode();
    }

    public async Task Atualizar(EmpresaParticipacaoDto dto)
    {
        // The DTO's Id, placed in the route, picks the entry to replace.
        var response =
            await _http.PutAsJsonAsync(
                $"{Api}/{dto.Id}",
                dto);

        response.EnsureSuccessStatusCode();
    }

    public async Task Excluir(int id)
    {
        var response =
            await _http.DeleteAsync(
                $"{Api}/{id}");

        response.EnsureSuccessStatusCode();
    }
}
