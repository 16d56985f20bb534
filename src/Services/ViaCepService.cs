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

        // Invalid input is sent as is; any HTTP error throws from here. An unknown CEP answers
        // {"erro": true}, which becomes null so callers keep the address already typed.
        var response =
            await _http.GetFromJsonAsync<ViaCepResponse>(
                $"https://viacep.com.br/ws/{cep}/json/"
            );

        return response?.erro == true ? null : response;
    }
}

/// <summary>
/// Keeps the look-up's own lower-case field names; erro is set only for an unknown CEP.
/// </summary>
public class ViaCepResponse
{
    public bool erro { get; set; }

    public string logradouro { get; set; } = "";

    public string bairro { get; set; } = "";

    public string localidade { get; set; } = "";

    public string uf { get; set; } = "";

    public string ibge { get; set; } = "";
}
