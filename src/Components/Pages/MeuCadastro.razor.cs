/*
 * Lets the signed-in user view and edit their company's registration. On first render it sends
 * anonymous visitors to login, otherwise loads the company by the session's EmpresaId into the
 * shared empresa object that the form edits. Changing the CEP can fill the address from ViaCep,
 * and changing person type blanks the document fields of the other type. Salvar checks the
 * pickup/delivery choice, then sends the same object back under that EmpresaId.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages;

public partial class MeuCadastro
{
    [Inject]
    private NavigationManager? Navigation { get; set; }

    [Inject]
    private SessionService? Session { get; set; }

    [Inject]
    private ISnackbar? Snackbar { get; set; }

    [Inject]
    private ViaCepService? ViaCepService { get; set; }

    [Inject]
    private EmpresasService? EmpresasService { get; set; }

    private bool carregando = true;

    private bool cadastroRealizado;

    private bool carregando_tela = true;

    private bool salvando;

    private EmpresaDetalheDto empresa = new();

    private bool enderecoCarregado;

    private async Task Salvar()
    {
        var retiradaEntrega = empresa.RetiradaEntrega;

        // Only 0, 1 or 2 pass; null or any other value shows a warning and nothing is sent.
        if (retiradaEntrega is null ||
            (retiradaEntrega != 0 &&
             retiradaEntrega != 1 &&
             retiradaEntrega != 2))
        {
            Snackbar!.Add(
                "Selecione uma opção em Retirada | Entrega.",
                Severity.Warning);

            return;
        }

        // finally clears salvando even when AtualizarEmpresa throws, so the Salvar button is not
        // left disabled; a rejected save shows an error instead of the success message.
        try
        {
            salvando = true;

            await EmpresasService!
                .AtualizarEmpresa(
                    Session!.EmpresaId,
                    empresa);

            Snackbar!.Add(
                "Cadastro atualizado com sucesso!",
                Severity.Success);
        }
        catch (Exception)
        {
            Snackbar!.Add(
                "Não foi possível salvar o cadastro.",
                Severity.Error);
        }
        finally
        {
            salvando = false;
        }
    }

    private async Task BuscarCep()
    {
        // Strips hyphens, dots and outer spaces, so "12.345-678" becomes "12345678" before the
        // length check.
        empresa.CEP = empresa.CEP
            .Replace("-", "")
            .Replace(".", "")
            .Trim();

        // Any other length skips the lookup and leaves the address fields as they are.
        if (empresa.CEP.Length != 8)
            return;

        var result = await ViaCepService!.Consultar(
            empresa.CEP);

        // With no result, the address and enderecoCarregado keep their current values.
        if (result is null)
            return;

        empresa.Logradouro = result.logradouro;
        empresa.Bairro = result.bairro;
        empresa.Cidade = result.localidade;
        empresa.UF = result.uf;

        enderecoCarregado = true;

        StateHasChanged();
    }

    private void TipoPessoaAlterada(string valor)
    {
        empresa.TipoDePessoa = valor;

        // Only "F" clears CNPJ and IE; every other value clears CPF.
        if (valor == "F")
        {
            empresa.CNPJ = "";
            empresa.IE = "";
        }
        else
        {
            empresa.CPF = "";
        }
    }

    protected override async Task OnInitializedAsync()
    {
        if (!Session!.IsLogged)
        {
            // The true argument forces a full page load rather than in-app navigation.
            Navigation!.NavigateTo("/login", true);
            return;
        }

        carregando_tela = true;

        var emp = await EmpresasService!
            .ObterEmpresa(Session.EmpresaId);

        carregando_tela = false;

        // When nothing is returned, empresa stays the blank instance created with the field.
        if (emp is not null)
        {
            empresa = emp;
            enderecoCarregado = true;
        }
    }
}
