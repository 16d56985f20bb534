/*
 * Backs a Blazor page that sends visitors without a session to the login route with a full reload,
 * and otherwise loads the record for the Id route parameter.
 */
using Microsoft.AspNetCore.Components;

using MudBlazor;

using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages
{
    public partial class EmpresaDetalhes : ComponentBase
    {
        [Parameter] public int Id { get; set; }

        [Inject] private NavigationManager Navigation { get; set; } = null!;

        [Inject] private SessionService Session { get; set; } = null!;

        [Inject] private EmpresasService EmpresasService { get; set; } = null!;

        private EmpresaDetalheDto? empresa;

        protected override async Task OnInitializedAsync()
        {
            if (!Session.IsLogged)
            {
                Navigation.NavigateTo("/login", true);

                // Returning skips the load, so empresa stays null while the forced navigation
                // takes over.
                return;
            }

            empresa = await EmpresasService.ObterEmpresa(Id);
        }
    }
}
