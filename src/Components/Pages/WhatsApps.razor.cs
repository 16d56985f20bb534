/*
 * Lists, creates, edits and deletes WhatsApp entries for the company whose EmpresaId is held in
 * the session, sending users who are not logged in to the login page. Carregar refills the list
 * from WhatsService and runs after the first load and after each save or delete. Novo and Editar
 * fill whatsAtual and open the dialog, then Salvar sends it to the service.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages;

public partial class WhatsApps
{
    [Inject] private NavigationManager Navigation { get; set; } = default!;

    [Inject] private ISnackbar Snackbar { get; set; } = default!;

    [Inject] private SessionService Session { get; set; } = default!;

    [Inject] private WhatsService WhatsService { get; set; } = default!;

    private List<WhatsDto> whats = new();

    private WhatsDto whatsAtual = new();

    private bool dialogAberto = false;

    private bool salvando = false;

    private bool carregando = true;

    protected override async Task OnInitializedAsync()
    {
        if (!Session.IsLogged)
        {
            // Passing true forces a full browser load of the login page instead of client-side
            // routing.
            Navigation.NavigateTo("/login", true);
            return;
        }

        carregando = true;

        await Carregar();

        carregando = false;
    }

    private async Task Carregar()
    {
        whats =
            await WhatsService.ObterPorEmpresa(
                Session.EmpresaId);
    }

    private void Novo()
    {
        whatsAtual = new WhatsDto
        {
            EmpresaId = Session.EmpresaId
        };

        dialogAberto = true;
    }

    private void Editar(WhatsDto item)
    {
        // Copying the fields means edits in the dialog leave the listed row unchanged until Salvar
        // reloads the list.
        whatsAtual = new WhatsDto
        {
            Id = item.Id,
            EmpresaId = item.EmpresaId,
            Nome = item.Nome,
            WhatsApp = item.WhatsApp
        };

        dialogAberto = true;
    }

    private async Task Salvar()
    {
        try
        {
            salvando = true;

            // An Id of 0, as set by Novo, means the entry is new, so it is created; any other Id
            // is updated.
            if (whatsAtual.Id == 0)
            {
                await WhatsService.Criar(
                    whatsAtual);

                Snackbar.Add(
                    "WhatsApp cadastrado com sucesso!",
                    Severity.Success);
            }
            else
            {
                await WhatsService.Atualizar(
                    whatsAtual);

                Snackbar.Add(
                    "WhatsApp atualizado com sucesso!",
                    Severity.Success);
            }

            // The dialog closes only after the service call succeeds, so an exception leaves it
            // open with its input kept.
            dialogAberto = false;

            await Carregar();
        }
        finally
        {
            // Runs even when a service call throws, so the saving flag never stays set.
            salvando = false;
        }
    }

    private async Task Excluir(int id)
    {
        await WhatsService.Excluir(id);

        Snackbar.Add(
            "WhatsApp removido com sucesso!",
            Severity.Success);

        await Carregar();
    }
}
