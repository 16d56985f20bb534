/*
 * Code-behind for an admin page that lists, creates, edits and deletes company messages through
 * EmpresaMensagemService. Initialization sends anyone but a logged-in Admin to the login page;
 * everyone else gets the list loaded. Nova and Editar fill mensagemAtual and open the dialog.
 * Salvar validates that object, then creates or updates it and reloads the list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using CalsaLor.Admin.Components.Layouts;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages;

[Route("/mensagens")]
[Layout(typeof(AdminLayout))]
public partial class Mensagens
{
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private SessionService Session { get; set; } = default!;
    [Inject] private EmpresaMensagemService EmpresaMensagemService { get; set; } = default!;

    private List<EmpresaMensagemDto> mensagens = new();
    private EmpresaMensagemDto mensagemAtual = new();

    private bool carregando = true;
    private bool salvando;
    private bool dialogAberto;

    protected override async Task OnInitializedAsync()
    {
        // Only a session whose role is exactly "Admin" continues. Others get a full page reload to
        // /login, and carregando stays true because loading is skipped.
        if (!Session.IsLogged || Session.Role != "Admin")
        {
            Navigation.NavigateTo("/login", forceLoad: true);
            return;
        }

        await Carregar();
        carregando = false;
    }

    private async Task Carregar()
    {
        try
        {
            // On failure the previous list is kept and only a snackbar is shown.
            mensagens = await EmpresaMensagemService.ObterTodas();
        }
        catch
        {
            Snackbar.Add("Não foi possível carregar as mensagens.", Severity.Error);
        }
    }

    private void Nova()
    {
        mensagemAtual = new EmpresaMensagemDto();
        dialogAberto = true;
    }

    private void Editar(EmpresaMensagemDto mensagem)
    {
        // Copying the fields means dialog edits leave the listed row untouched until a save
        // reloads it, so Cancelar only needs to close the dialog.
        mensagemAtual = new EmpresaMensagemDto
        {
            Codigo = mensagem.Codigo,
            Tipo = mensagem.Tipo,
            Mensagem = mensagem.Mensagem
        };

        dialogAberto = true;
    }

    private void Cancelar()
    {
        dialogAberto = false;
    }

    private async Task Salvar()
    {
        // Trimming comes before the checks, so all-space input counts as empty and the 100/300
        // limits apply to the trimmed length.
        mensagemAtual.Tipo = mensagemAtual.Tipo.Trim();
        mensagemAtual.Mensagem = mensagemAtual.Mensagem.Trim();

        if (mensagemAtual.Tipo.Length == 0 || mensagemAtual.Mensagem.Length == 0)
        {
            Snackbar.Add("Preencha o texto/tipo e a mensagem.", Severity.Warning);
            return;
        }

        if (mensagemAtual.Tipo.Length > 100 || mensagemAtual.Mensagem.Length > 300)
        {
            Snackbar.Add("O texto/tipo aceita até 100 caracteres e a mensagem até 300.", Severity.Warning);
            return;
        }

        try
        {
            salvando = true;

            // A Codigo of 0 means a new record, as from Nova; any other value updates.
            if (mensagemAtual.Codigo == 0)
            {
                await EmpresaMensagemService.Criar(mensagemAtual);
                Snackbar.Add("Mensagem cadastrada com sucesso.", Severity.Success);
            }
            else
            {
                await EmpresaMensagemService.Atualizar(mensagemAtual);
                Snackbar.Add("Mensagem atualizada com sucesso.", Severity.Success);
            }

            // The dialog closes only on success; after a failure it stays open with the input.
            dialogAberto = false;
            await Carregar();
        }
        catch
        {
            Snackbar.Add("Não foi possível salvar a mensagem.", Severity.Error);
        }
        finally
        {
            salvando = false;
        }
    }

    private async Task Excluir(int codigo)
    {
        try
        {
            await EmpresaMensagemService.Excluir(codigo);
            Snackbar.Add("Mensagem excluída.", Severity.Success);
            // Carregar handles its own errors, so the catch below only reports delete failures.
            await Carregar();
        }
        catch
        {
            Snackbar.Add("Não foi possível excluir a mensagem.", Severity.Error);
        }
    }
}
