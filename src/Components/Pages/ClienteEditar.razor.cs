/*
 * Edits one client, redirecting to login without a session. On initialization it loads the client
 * for the route id into a field the form binds to. Saving checks the password confirmation, sends
 * the whole record to the client service, and navigates away only after the update succeeds.
 */
using Microsoft.AspNetCore.Components;

using MudBlazor;

using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages;

[Layout(typeof(Layouts.AdminLayout))]
[Route("/clientes/{Id:int}/editar")]
public partial class ClienteEditar
{
    [Parameter]
    public int Id { get; set; }
    [Inject] private SessionService Session { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private ClientesService ClientesService { get; set; } = default!;
    /// <summary>
    /// Stays null until loading completes, and Salvar does nothing while it is null.
    /// </summary>
    private ClienteDetalheDto? cliente;
    private string confirmarSenha = "";

    protected override async Task OnInitializedAsync()
    {
        if (!Session.IsLogged)
        {
            // forceLoad reloads the whole page rather than navigating inside the app.
            Navigation.NavigateTo("/login", forceLoad: true);

            return;
        }

        cliente = await ClientesService.ObterCliente(Id);
    }

    private async Task Salvar()
    {
        if (cliente is null)
        {
            return;
        }

        // A mismatch stops the save before any service call.
        if (cliente.NovaSenha != confirmarSenha)
        {
            Snackbar.Add("As senhas não conferem.", Severity.Error);

            return;
        }

        try
        {
            await ClientesService.AtualizarCliente(cliente.Id, cliente);
        }
        catch (Exception ex)
        {
            // A rejected update stays on the form with the error, as the shop edit page does.
            Snackbar.Add("Erro ao salvar: " + ex.Message, Severity.Error);

            return;
        }
        Snackbar.Add("Cliente atualizado com sucesso.", Severity.Success);
        // Reached only when the update did not throw.
        Navigation.NavigateTo($"/clientes/{cliente.Id}");
    }
}
