/*
 * Lists, creates, updates and deletes a company's WhatsDto records through the API. Only the
 * listing reads a body; the other calls ignore the response status. Any thrown error reaches the
 * caller, because nothing is caught here.
 */
using CalsaLor.Admin.Models;
using System.Net.Http.Json;

namespace CalsaLor.Admin.Services
{
    public class WhatsService
    {
        private readonly HttpClient _httpClient;

        public WhatsService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<List<WhatsDto>> ObterPorEmpresa(int empresaId)
        {
            var lista = await _httpClient.GetFromJsonAsync<List<WhatsDto>>(
                $"https://api.calsalor.example/api/Whats/empresa/{empresaId}"
            );

            // A JSON null body gives an empty list; a failed GET throws instead.
            return lista ?? new List<WhatsDto>();
        }

        public async Task Criar(WhatsDto dto)
        {
            await _httpClient.PostAsJsonAsync(
                "https://api.calsalor.example/api/Whats",
                dto
            );
        }

        public async Task Atualizar(WhatsDto dto)
        {
            // The record's own Id picks the resource, so dto.Id must be set before updating.
            await _httpClient.PutAsJsonAsync(
                $"https://api.calsalor.example/api/Whats/{dto.Id}",
                dto
            );
        }

        public async Task Excluir(int id)
        {
            await _httpClient.DeleteAsync(
                $"https://api.calsalor.example/api/Whats/{id}"
            );
        }
    }
}
