/*
 * Handles company administration against the Empresas endpoints: listing, loading and editing a
 * company, approving or blocking it, and registering a new one. The reads and AtualizarEmpresa let
 * HTTP errors propagate as exceptions, while CadastrarEmpresa turns each outcome into a success
 * flag plus a message the page can display.
 */
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services;

public class EmpresasService
{
    private readonly HttpClient _http;

    public EmpresasService(HttpClient http)
    {
        _http = http;
    }

    public async Task<List<EmpresaDto>> ObterEmpresas()
    {
        var empresas = await _http
            .GetFromJsonAsync<List<EmpresaDto>>(
                "https://api.painel-entregas.example/api/Empresas");

        return empresas
               ?? new List<EmpresaDto>();
    }

    public async Task Aprovar(int id)
    {
        // Sends a PUT with no body, where the route suffix selects the action; the response is not
        // inspected.
        await _http.PutAsync(
            $"https://api.painel-entregas.example/api/Empresas/{id}/aprovar",
            null);
    }

    public async Task Bloquear(int id)
    {
        await _http.PutAsync(
            $"https://api.painel-entregas.example/api/Empresas/{id}/bloquear",
            null);
    }

    public async Task<EmpresaDetalheDto?> ObterEmpresa(int id)
    {
        return
            await _http.GetFromJsonAsync<EmpresaDetalheDto>(
                $"https://api.painel-entregas.example/api/Empresas/{id}");
    }

    /// <summary>
    /// Throws HttpRequestException when the PUT is rejected, so callers can show the error.
    /// </summary>
    public async Task AtualizarEmpresa(
    int id,
    EmpresaDetalheDto empresa)
    {
        var response = await _http.PutAsJsonAsync(
            $"https://api.painel-entregas.example/api/Empresas/{id}",
            empresa);

        response.EnsureSuccessStatusCode();
    }

    public async Task<(bool sucesso, string mensagem)>
        CadastrarEmpresa(EmpresaCadastroDto empresa)
    {
        try
        {
            var response =
                await _http.PostAsJsonAsync(
                    "https://api.painel-entregas.example/api/Empresas",
                    empresa);

            Console.WriteLine(
                $"STATUS: {response.StatusCode}");

            // The body is read whatever the status, so when the server rejects the request its own
            // error text becomes the returned message.
            var mensagem =
                await response.Content.ReadAsStringAsync();

            Console.WriteLine(mensagem);

            return (
                response.IsSuccessStatusCode,
                mensagem
            );
        }
        catch (HttpRequestException)
        {
            // Raised when the request cannot reach the server, for example on a refused
            // connection, and reported as an offline message.
            return (
                false,
                "Estamos temporariamente offline. Tente novamente daqui a pouco."
            );
        }
        catch (TaskCanceledException)
        {
            // HttpClient reports a timeout as TaskCanceledException, so this branch tells the user
            // the server was slow.
            return (
                false,
                "O servidor demorou para responder. Tente novamente daqui a pouco."
            );
        }
        catch (Exception ex)
        {
            // This catch-all comes last so that the two specific cases above are matched first;
            // the full exception is written to the console.
            Console.WriteLine(ex.ToString());

            return (
                false,
                "Ocorreu um erro inesperado. Tente novamente daqui a pouco."
            );
        }
    }
}
