namespace CalsaLor.Admin.Services;

public class ViaCepService
{
    private readonly HttpClient _http;

    public ViaCepService(HttpClient http)
    {
        _http = http;
    }

    /// <summary>
    /// Strips "-" and "." so a formatted code such as 01001-000 becomes 01001000 before lookup.
    /// </summary>
    public async Task<ViaCepResponse?> Consultar(string cep)
    {
        cep = cep
            .Replace("-", "")
            .Replace(".", "")
            .Trim();

        // Invalid input is sent as is; any HTTP error throws from here.
        var response =
            await _http.GetFromJsonAsync<ViaCepResponse>(
                $"https://viacep.com.br/ws/{cep}/json/"
            );

        return response;
    }
}
