/*
 * Renders a page where a logged-in company user lists, adds, edits and deletes the company's bank
 * accounts, building the MudBlazor UI directly in C#. On initialization it checks the session,
 * loads the company's accounts through EmpresaBancoService, and only then clears the loading flag
 * so the list replaces the spinner. One bancoAtual DTO backs the dialog form: Novo and Editar fill
 * it and open the dialog, and Salvar trims and validates it, creates or updates it based on
 * Codigo, then reloads the list. Excluir deletes by account code and company and reloads. Service
 * failures are caught and shown as snackbar messages.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages;

[Layout(typeof(Layouts.AdminLayout))]
[Route("/meus-bancos")]
public class MeusBancos : ComponentBase
{
    /// <summary>
    /// Banks the user can pick in the form. The list also drives NomeBanco's display names, and its
    /// first entry is the default bank for a new record.
    /// </summary>
    private static readonly (int Codigo, string Nome)[] BancosDisponiveis =
    [
        (290, "290 - PagBank (PagSeguro)"),
        (461, "461 - ASAAS")
    ];

    /// <summary>
    /// Accounts shown in the list. It starts empty, so a failed load shows the empty-list alert.
    /// </summary>
    private List<EmpresaBancoDto> bancos = new();
    /// <summary>
    /// Working copy bound to the dialog form. Editar replaces it with a copy, so edits reach the
    /// list only after a successful save and reload.
    /// </summary>
    private EmpresaBancoDto bancoAtual = new();
    /// <summary>
    /// Starts true so the first render shows the spinner. OnInitializedAsync clears it only after
    /// the load attempt finishes, and leaves it set when it redirects.
    /// </summary>
    private bool carregando = true;
    /// <summary>
    /// True while Salvar awaits the service. It disables both dialog buttons so a second click
    /// cannot start an overlapping save.
    /// </summary>
    private bool salvando;
    private bool dialogAberto;

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    [Inject]
    private SessionService Session { get; set; } = default!;

    [Inject]
    private EmpresaBancoService EmpresaBancoService { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While loading, only the spinner card is emitted and the method returns early. The
        // header, list and dialog do not exist until carregando is false.
        if (carregando)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "pa-10 mt-6");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(3);
                paper.AddComponentParameter(4, "AlignItems", (AlignItems?)AlignItems.Center);
                paper.AddComponentParameter(5, "Spacing", 3);
                paper.AddAttribute(6, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudProgressCircular>(7);
                    stack.AddComponentParameter(8, "Color", Color.Secondary);
                    stack.AddComponentParameter(9, "Indeterminate", true);
                    stack.AddComponentParameter(10, "Size", Size.Large);
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(11);
                    stack.AddComponentParameter(12, "Typo", Typo.h5);
                    stack.AddAttribute(13, "ChildContent", (RenderFragment)(t => t.AddContent(14, "Meus Bancos")));
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(15);
                    stack.AddComponentParameter(16, "Typo", Typo.subtitle1);
                    stack.AddAttribute(17, "ChildContent", (RenderFragment)(t => t.AddContent(18, "Carregando contas bancárias...")));
                    stack.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudText>(19);
        builder.AddComponentParameter(20, "Typo", Typo.h4);
        builder.AddComponentParameter(21, "Class", "mb-4");
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(t => t.AddContent(23, "Meus Bancos")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(24);
        builder.AddComponentParameter(25, "Variant", Variant.Filled);
        builder.AddComponentParameter(26, "Color", Color.Success);
        builder.AddComponentParameter(27, "Class", "mb-4");
        // EventCallback.Factory with this as the receiver makes Blazor re-render the page after
        // Novo runs, which is what makes the dialog appear.
        builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Novo));
        builder.AddAttribute(29, "ChildContent", (RenderFragment)(t => t.AddContent(30, "Cadastrar banco")));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(31);
        builder.AddComponentParameter(32, "Class", "pa-4");
        // The card's content is delegated to RenderLista. Blazor calls it on each render, so it
        // always reflects the current bancos list.
        builder.AddAttribute(33, "ChildContent", (RenderFragment)RenderLista);
        builder.CloseComponent();

        builder.OpenComponent<MudDialog>(34);
        builder.AddComponentParameter(35, "Visible", dialogAberto);
        // Keeps dialogAberto in step when MudDialog closes itself, for example by clicking outside
        // it. Without this, the next render would pass the stale true value and reopen it.
        builder.AddComponentParameter(36, "VisibleChanged", EventCallback.Factory.Create<bool>(this, valor => dialogAberto = valor));
        builder.AddAttribute(37, "DialogContent", (RenderFragment)RenderFormulario);
        builder.AddAttribute(38, "DialogActions", (RenderFragment)RenderAcoes);
        builder.CloseComponent();
    }

    private void RenderLista(RenderTreeBuilder builder)
    {
        // An empty list covers both a company with no accounts and a failed load in Carregar,
        // since that leaves bancos empty.
        if (!bancos.Any())
        {
            builder.OpenComponent<MudAlert>(0);
            builder.AddComponentParameter(1, "Severity", Severity.Info);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, "Nenhum banco cadastrado.")));
            builder.CloseComponent();
            return;
        }

        // Each account becomes a card. The same sequence numbers repeat on every iteration, which
        // the render tree diff treats as siblings of one source position.
        foreach (var banco in bancos)
        {
            builder.OpenComponent<MudPaper>(4);
            builder.AddComponentParameter(5, "Class", "pa-4 mb-3");
            builder.AddComponentParameter(6, "Elevation", 2);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudGrid>(8);
                card.AddAttribute(9, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(10);
                    grid.AddComponentParameter(11, "xs", 12);
                    grid.AddComponentParameter(12, "md", 8);
                    grid.AddAttribute(13, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudText>(14);
                        item.AddComponentParameter(15, "Typo", Typo.h6);
                        // Shows the friendly name for the two known codes. Any other code falls
                        // back to the bare number; see NomeBanco.
                        item.AddAttribute(16, "ChildContent", (RenderFragment)(t => t.AddContent(17, NomeBanco(banco.CodigoDoBanco))));
                        item.CloseComponent();

                        // The chip appears only for accounts flagged as active.
                        if (banco.Ativo)
                        {
                            item.OpenComponent<MudChip<string>>(18);
                            item.AddComponentParameter(19, "Color", (Color?)Color.Success);
                            item.AddComponentParameter(20, "Size", (Size?)Size.Small);
                            item.AddAttribute(21, "ChildContent", (RenderFragment)(t => t.AddContent(22, "Banco ativo")));
                            item.CloseComponent();
                        }

                        item.OpenComponent<MudText>(23);
                        item.AddAttribute(24, "ChildContent", (RenderFragment)(t =>
                        {
                            t.AddContent(25, "Agência: ");
                            t.AddContent(26, banco.Agencia);
                        }));
                        item.CloseComponent();

                        item.OpenComponent<MudText>(27);
                        item.AddAttribute(28, "ChildContent", (RenderFragment)(t =>
                        {
                            t.AddContent(29, "Conta: ");
                            t.AddContent(30, banco.Conta);
                            t.AddContent(31, " - DV: ");
                            t.AddContent(32, banco.DV);
                        }));
                        item.CloseComponent();

                        // The Account ID line is skipped when the value is null, empty or
                        // whitespace, matching the form field labelled optional.
                        if (!string.IsNullOrWhiteSpace(banco.AccountID))
                        {
                            item.OpenComponent<MudText>(33);
                            item.AddAttribute(34, "ChildContent", (RenderFragment)(t =>
                            {
                                t.AddContent(35, "Account ID: ");
                                t.AddContent(36, banco.AccountID);
                            }));
                            item.CloseComponent();
                        }
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(37);
                    grid.AddComponentParameter(38, "xs", 12);
                    grid.AddComponentParameter(39, "md", 4);
                    grid.AddAttribute(40, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudButton>(41);
                        item.AddComponentParameter(42, "Variant", Variant.Outlined);
                        item.AddComponentParameter(43, "Color", Color.Primary);
                        item.AddComponentParameter(44, "Class", "mr-2");
                        // The lambda captures this iteration's banco, so each Editar button opens
                        // its own account. Editar receives the list object but copies it.
                        item.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Editar(banco)));
                        item.AddAttribute(46, "ChildContent", (RenderFragment)(t => t.AddContent(47, "Editar")));
                        item.CloseComponent();

                        item.OpenComponent<MudButton>(48);
                        item.AddComponentParameter(49, "Variant", Variant.Outlined);
                        item.AddComponentParameter(50, "Color", Color.Error);
                        // Deletion fires immediately on click with the account's Codigo. The
                        // company id is added inside Excluir from the session.
                        item.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Excluir(banco.Codigo)));
                        item.AddAttribute(52, "ChildContent", (RenderFragment)(t => t.AddContent(53, "Excluir")));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Dialog body. Each field reads from bancoAtual and writes back through ValueChanged, so
    /// bancoAtual always holds what the user typed. MaxLength limits input length in the fields
    /// only, not in Salvar.
    /// </summary>
    private void RenderFormulario(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelect<int>>(0);
        builder.AddComponentParameter(1, "Label", "Banco");
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Class", "mb-4");
        builder.AddComponentParameter(4, "Value", bancoAtual.CodigoDoBanco);
        // The select offers only the codes in BancosDisponiveis. A record loaded with another code
        // keeps that value until the user picks a listed one.
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<int>(this, valor => bancoAtual.CodigoDoBanco = valor));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(select =>
        {
            foreach (var opcao in BancosDisponiveis)
            {
                select.OpenComponent<MudSelectItem<int>>(7);
                select.AddComponentParameter(8, "Value", opcao.Codigo);
                select.AddAttribute(9, "ChildContent", (RenderFragment)(t => t.AddContent(10, opcao.Nome)));
                select.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(11);
        builder.AddComponentParameter(12, "Label", "Agência");
        builder.AddComponentParameter(13, "Variant", Variant.Outlined);
        builder.AddComponentParameter(14, "MaxLength", 20);
        builder.AddComponentParameter(15, "Class", "mb-3");
        builder.AddComponentParameter(16, "Value", bancoAtual.Agencia);
        builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => bancoAtual.Agencia = valor));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(18);
        builder.AddComponentParameter(19, "Label", "Conta");
        builder.AddComponentParameter(20, "Variant", Variant.Outlined);
        builder.AddComponentParameter(21, "MaxLength", 30);
        builder.AddComponentParameter(22, "Class", "mb-3");
        builder.AddComponentParameter(23, "Value", bancoAtual.Conta);
        builder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => bancoAtual.Conta = valor));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(25);
        builder.AddComponentParameter(26, "Label", "DV");
        builder.AddComponentParameter(27, "Variant", Variant.Outlined);
        builder.AddComponentParameter(28, "MaxLength", 5);
        builder.AddComponentParameter(29, "Class", "mb-3");
        builder.AddComponentParameter(30, "Value", bancoAtual.DV);
        builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => bancoAtual.DV = valor));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(32);
        builder.AddComponentParameter(33, "Label", "Account ID");
        builder.AddComponentParameter(34, "HelperText", "Opcional");
        builder.AddComponentParameter(35, "Variant", Variant.Outlined);
        builder.AddComponentParameter(36, "MaxLength", 100);
        builder.AddComponentParameter(37, "Value", bancoAtual.AccountID);
        builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => bancoAtual.AccountID = valor));
        builder.CloseComponent();

        builder.OpenComponent<MudCheckBox<bool>>(39);
        builder.AddComponentParameter(40, "Label", "Usar como banco ativo para receber pagamentos");
        builder.AddComponentParameter(41, "Value", bancoAtual.Ativo);
        builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<bool>(this, valor => bancoAtual.Ativo = valor));
        builder.CloseComponent();
    }

    /// <summary>
    /// Dialog buttons. Both take their Disabled state from salvando, so they are locked for the
    /// whole time a save is awaited.
    /// </summary>
    private void RenderAcoes(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Color", Color.Success);
        builder.AddComponentParameter(2, "Disabled", salvando);
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Salvar));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(botao =>
        {
            if (salvando)
            {
                botao.OpenComponent<MudProgressCircular>(5);
                botao.AddComponentParameter(6, "Indeterminate", true);
                botao.AddComponentParameter(7, "Size", Size.Small);
                botao.AddComponentParameter(8, "Class", "mr-2");
                botao.CloseComponent();
                // Markup content is emitted as raw HTML, so only the fixed literal strings here
                // are passed to it.
                botao.AddMarkupContent(9, "<span>Salvando...</span>");
                return;
            }

            botao.AddMarkupContent(10, "<span>Salvar</span>");
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(11);
        builder.AddComponentParameter(12, "Color", Color.Error);
        builder.AddComponentParameter(13, "Disabled", salvando);
        builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancelar));
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(t => t.AddContent(16, "Cancelar")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs once when the page is created. It gates access, loads the data, and only then hides the
    /// spinner.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Sessions that are not logged in, and sessions whose Role equals "Admin", are sent to
        // /login. The true argument forces a full page load rather than client-side routing.
        if (!Session.IsLogged || Session.Role == "Admin")
        {
            Navigation.NavigateTo("/login", true);
            return;
        }

        // Carregar swallows its own exceptions, so carregando is always cleared afterwards, even
        // when the load fails.
        await Carregar();

        carregando = false;
    }

    /// <summary>
    /// Loads the accounts of the session's company. Failures show an error snackbar and leave
    /// bancos as it was, so a page with an empty list can mean either no accounts or a failed load.
    /// </summary>
    private async Task Carregar()
    {
        try
        {
            bancos = await EmpresaBancoService.ObterPorEmpresa(Session.EmpresaId);
        }
        catch
        {
            Snackbar.Add("Não foi possível carregar os bancos cadastrados.", Severity.Error);
        }
    }

    /// <summary>
    /// FirstOrDefault on the tuple array returns the default tuple (0, null) when nothing matches,
    /// so Nome is null and ?? yields the code as text. For example, code 290 gives "290 - PagBank
    /// (PagSeguro)", while code 341 gives "341".
    /// </summary>
    private static string NomeBanco(int codigo)
        => BancosDisponiveis.FirstOrDefault(x => x.Codigo == codigo).Nome ?? codigo.ToString();

    /// <summary>
    /// Opens the dialog with a fresh record tied to the session's company and preset to the first
    /// listed bank. Codigo is not set, and Salvar uses that to choose Criar.
    /// </summary>
    private void Novo()
    {
        bancoAtual = new EmpresaBancoDto
        {
            CodigoDaEmpresa = Session.EmpresaId,
            CodigoDoBanco = BancosDisponiveis[0].Codigo
        };

        dialogAberto = true;
    }

    private void Editar(EmpresaBancoDto banco)
    {
        // A field-by-field copy means typing in the dialog does not change the card in the list.
        // Cancelar can then just hide the dialog, and the copy is dropped.
        bancoAtual = new EmpresaBancoDto
        {
            Codigo = banco.Codigo,
            CodigoDaEmpresa = banco.CodigoDaEmpresa,
            CodigoDoBanco = banco.CodigoDoBanco,
            Agencia = banco.Agencia,
            Conta = banco.Conta,
            DV = banco.DV,
            AccountID = banco.AccountID,
            Ativo = banco.Ativo
        };

        dialogAberto = true;
    }

    /// <summary>
    /// Only hides the dialog. bancoAtual is left as is and is overwritten by the next Novo or
    /// Editar.
    /// </summary>
    private void Cancelar()
    {
        dialogAberto = false;
    }

    /// <summary>
    /// Trims and validates the form, then creates or updates the record. On success it closes the
    /// dialog and reloads. On failure the dialog stays open with the user's input.
    /// </summary>
    private async Task Salvar()
    {
        // Trimming before the checks means a field holding only spaces becomes empty and is
        // rejected. Trimmed values are also what gets saved. AccountID uses ?. because it is
        // optional.
        bancoAtual.Agencia = bancoAtual.Agencia.Trim();
        bancoAtual.Conta = bancoAtual.Conta.Trim();
        bancoAtual.DV = bancoAtual.DV.Trim();
        bancoAtual.AccountID = bancoAtual.AccountID?.Trim();

        // Validation runs before salvando is set, so a rejected form never locks the buttons.
        // Account ID is not required.
        if (string.IsNullOrWhiteSpace(bancoAtual.Agencia) ||
            string.IsNullOrWhiteSpace(bancoAtual.Conta) ||
            string.IsNullOrWhiteSpace(bancoAtual.DV))
        {
            Snackbar.Add("Preencha Agência, Conta e DV.", Severity.Warning);
            return;
        }

        try
        {
            // Set inside try so the finally block always resets it. Because the handler awaits,
            // Blazor renders once at the first await, and the "Salvando..." spinner shows during
            // the service call.
            salvando = true;

            // A Codigo of 0 means a record not yet stored, as built by Novo. Any other value comes
            // from Editar and is sent as an update.
            if (bancoAtual.Codigo == 0)
            {
                await EmpresaBancoService.Criar(bancoAtual);
                Snackbar.Add("Banco cadastrado com sucesso.", Severity.Success);
            }
            else
            {
                await EmpresaBancoService.Atualizar(bancoAtual);
                Snackbar.Add("Banco atualizado com sucesso.", Severity.Success);
            }

            // The dialog closes only after the service call succeeds. It closes before the reload,
            // so a failed reload still leaves it closed and shows only Carregar's own message.
            dialogAberto = false;
            // Reloading from the service, rather than patching the list locally, picks up the
            // stored result of the create or update.
            await Carregar();
        }
        catch
        {
            Snackbar.Add("Não foi possível salvar o banco.", Severity.Error);
        }
        finally
        {
            // Always re-enables the buttons, whether the save succeeded or threw.
            salvando = false;
        }
    }

    /// <summary>
    /// Deletes the account with the given code, then reloads the list. A failure shows an error
    /// snackbar and leaves the list unchanged.
    /// </summary>
    private async Task Excluir(int codigo)
    {
        try
        {
            // The session's company id is passed along with the account code, scoping the delete
            // to the current company's accounts.
            await EmpresaBancoService.Excluir(codigo, Session.EmpresaId);
            Snackbar.Add("Banco excluído.", Severity.Success);
            await Carregar();
        }
        catch
        {
            Snackbar.Add("Não foi possível excluir o banco.", Severity.Error);
        }
    }
}
