/*
 * Authenticates a company user by posting the email and password to the login endpoint, then maps
 * the JSON reply into a LoginResult holding the token, role and company id. Network failures and
 * timeouts are rethrown as plain Exceptions carrying user-facing messages, so callers can show
 * ex.Message directly.
 */
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services;

public class LoginResult
{
    public string Token { get; set; } = string.Empty;

    public string Role { get; set; } = string.Empty;

    public int EmpresaId { get; set; }
}

public class LoginService
{
    private readonly HttpClient _httpClient;

    public LoginService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<LoginResult> Login(string email, string senha)
    {
        try
        {
            var response = await _httpClient.PostAsJsonAsync(
                "https://api.painel-entregas.example/api/Empresas/login",
                new
                {
                    Email = email,
                    Senha = senha
                });

            if (!response.IsSuccessStatusCode)
            {
                var erro = await response.Content.ReadAsStringAsync();

                // This plain Exception is not an HttpRequestException, so it escapes the catches
                // below and reaches the caller with the server's error body as its message.
                throw new Exception(erro);
            }

            var result = await response.Content
                .ReadFromJsonAsync<LoginResponse>();

            Console.WriteLine("ROLE RECEBIDA: " + result?.Role);

            // If the reply deserializes to null, the result has an empty Token and Role and
            // EmpresaId 0 instead of being null.
            return new LoginResult
            {
                Token = result?.Token ?? "",
                Role = result?.Role ?? "",
                EmpresaId = result?.EmpresaId ?? 0
            };
        }
        catch (HttpRequestException)
        {
            throw new Exception(
                "O CalsaLor está temporariamente indisponível. Tente novamente em alguns minutos. 🍻");
        }
        catch (TaskCanceledException)
        {
            throw new Exception(
                "O servidor demorou para responder. Tente novamente daqui a pouco.");
        }
    }

    private class LoginResponse
    {
        public string Token { get; set; } = string.Empty;

        public string Role { get; set; } = string.Empty;

        public int EmpresaId { get; set; }
    }
}
