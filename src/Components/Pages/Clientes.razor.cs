/*
 * Lists clients on a Blazor admin page. Visitors without a session are sent to the login page;
 * otherwise the list is loaded once from the clients service. The filtered view is recomputed on
 * every read.
 */
using Microsoft.AspNetCore.Components;
using CalsaLor.Admin.Components.Layouts;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages;

[Layout(typeof(AdminLayout))]
[Route("/clientes")]
public partial class Clientes : ComponentBase
{
    [Inject]
    NavigationManager Navigation { get; set; } = default!;

    [Inject]
    SessionService Session { get; set; } = default!;

    [Inject]
    ClientesService ClientesService { get; set; } = default!;

    List<ClienteDto> clientes = new();

    /// <summary>
    /// Stays true after a login redirect, because the early return skips clearing it.
    /// </summary>
    bool carregando = true;

    string busca = "";

    IEnumerable<ClienteDto> clientesFiltrados
    {
        get
        {
            // A blank or whitespace-only search returns the whole list.
            if (!string.IsNullOrWhiteSpace(busca))
            {
                // Null fields count as no match; for example, "ana" matches Nome "Mariana"
                // regardless of case.
                return clientes.Where(x =>
                    (x.Nome?.Contains(busca,
                        StringComparison.OrdinalIgnoreCase) ?? false)
                    ||
                    (x.WhatsApp?.Contains(busca,
                        StringComparison.OrdinalIgnoreCase) ?? false)
                    ||
                    (x.Email?.Contains(busca,
                        StringComparison.OrdinalIgnoreCase) ?? false));
            }

            return clientes;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        if (!Session.IsLogged)
        {
            // Passing true forces a full browser load instead of in-app navigation.
            Navigation.NavigateTo("/login", true);
            return;
        }

        clientes = await ClientesService.ObterClientes();

        carregando = false;
    }
}
