/*
 * Loads one company record by its route id, shows it in an editable form and saves it back. On
 * first load, OnInitializedAsync either sends a logged-out user to the login page or fetches the
 * record into the empresa field. BuildRenderTree shows a loading panel while that field is null,
 * then a header, the form and the buttons. The form is assembled in C# through small helpers
 * (Grade, Item, CampoTexto, Selecao, Opcao), and each helper opens its own render region. Every
 * input writes straight into the same empresa object through its ValueChanged callback, and
 * nothing reaches the service until Salvar. Leaving the CEP field triggers an address lookup that
 * fills the read-only address fields.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using CalsaLor.Admin.Components.Layouts;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages;

/// <summary>
/// The route only matches an integer Id. The nested render-mode attribute makes the page
/// interactive on the server, which the form's event callbacks need.
/// </summary>
[Layout(typeof(AdminLayout))]
[Route("/empresas/{Id:int}/editar")]
[EmpresaEditar.InteractiveServerRenderMode]
public class EmpresaEditar : ComponentBase
{
    /// <summary>
    /// Filled from the route segment. It is used to load the record and to build the Cancel link.
    /// </summary>
    [Parameter]
    public int Id { get; set; }

    /// <summary>
    /// Only IsLogged is read, once, in OnInitializedAsync.
    /// </summary>
    [Inject]
    private SessionService Session { get; set; } = null!;

    /// <summary>
    /// Used only by BuscarCep when the CEP field loses focus.
    /// </summary>
    [Inject]
    private ViaCepService ViaCepService { get; set; } = null!;


    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    [Inject]
    private EmpresasService EmpresasService { get; set; } = null!;

    /// <summary>
    /// Stays null until ObterEmpresa returns a value, and the loading panel is rendered while it is
    /// null. Form edits change this object in place, so they exist only in memory until Salvar
    /// sends them.
    /// </summary>
    private EmpresaDetalheDto? empresa;
    /// <summary>
    /// True while AtualizarEmpresa is awaited. Botoes reads it to disable the save button and show
    /// a spinner.
    /// </summary>
    private bool salvando = false;
    /// <summary>
    /// Kept on the component rather than on empresa, so it is never passed to AtualizarEmpresa.
    /// Salvar uses it only to compare against empresa.Senha.
    /// </summary>
    private string confirmarNovaSenha = "";

    /// <summary>
    /// Sequence numbers are fixed literals, and the loaded and loading headers use different ranges
    /// (0–7 versus 8–11). The diff can therefore tell the two branches apart when empresa changes
    /// from null to loaded.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (empresa is not null)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h4);
            // The lambda runs later, during rendering, but it is only created inside the non-null
            // branch, so empresa is set when it runs.
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(titulo =>
            {
                titulo.AddContent(0, "🏪 Editando #");
                titulo.AddContent(1, empresa.Id);
                titulo.AddContent(2, " - ");
                titulo.AddContent(3, empresa.NomeFantasia);
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(3);
            builder.AddComponentParameter(4, "Typo", Typo.subtitle1);
            builder.AddComponentParameter(5, "Color", Color.Secondary);
            builder.AddComponentParameter(6, "Class", "mb-4");
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(local =>
            {
                local.AddContent(0, empresa.Cidade);
                local.AddContent(1, " / ");
                local.AddContent(2, empresa.UF);
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudText>(8);
            builder.AddComponentParameter(9, "Typo", Typo.h4);
            builder.AddComponentParameter(10, "Class", "mb-4");
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(titulo => titulo.AddContent(0, "Editar Conveniência")));
            builder.CloseComponent();
        }

        // The early return ends the render with only the loading panel. This keeps Formulario,
        // which dereferences empresa with no check, from running while it is null.
        if (empresa is null)
        {
            builder.OpenComponent<MudPaper>(12);
            builder.AddComponentParameter(13, "Class", "pa-10 mt-6");
            builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(papel =>
            {
                papel.OpenComponent<MudStack>(0);
                papel.AddComponentParameter(1, "AlignItems", AlignItems.Center);
                papel.AddComponentParameter(2, "Spacing", 3);
                papel.AddComponentParameter(3, "ChildContent", (RenderFragment)(pilha =>
                {
                    pilha.OpenComponent<MudProgressCircular>(0);
                    pilha.AddComponentParameter(1, "Color", Color.Success);
                    pilha.AddComponentParameter(2, "Indeterminate", true);
                    pilha.AddComponentParameter(3, "Size", Size.Large);
                    pilha.CloseComponent();

                    pilha.OpenComponent<MudText>(4);
                    pilha.AddComponentParameter(5, "Typo", Typo.h5);
                    pilha.AddComponentParameter(6, "ChildContent", (RenderFragment)(texto => texto.AddContent(0, "🏪 Conveniência")));
                    pilha.CloseComponent();

                    pilha.OpenComponent<MudText>(7);
                    pilha.AddComponentParameter(8, "Typo", Typo.subtitle1);
                    pilha.AddComponentParameter(9, "ChildContent", (RenderFragment)(texto => texto.AddContent(0, "Carregando cadastro...")));
                    pilha.CloseComponent();
                }));
                papel.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // The loaded layout is one paper panel holding the field grid and then the row of action
        // buttons.
        builder.OpenComponent<MudPaper>(15);
        builder.AddComponentParameter(16, "Class", "pa-6");
        builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(papel =>
        {
            papel.OpenComponent<MudGrid>(0);
            // The method group is cast to RenderFragment, so Formulario builds the grid's child
            // content.
            papel.AddComponentParameter(1, "ChildContent", (RenderFragment)Formulario);
            papel.CloseComponent();

            papel.OpenComponent<MudStack>(2);
            papel.AddComponentParameter(3, "Row", true);
            papel.AddComponentParameter(4, "Spacing", 2);
            papel.AddComponentParameter(5, "ChildContent", (RenderFragment)Botoes);
            papel.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each top-level Grade or CampoTexto call gets its own sequence from 0 to 12. Because the
    /// helpers open regions, the Item calls inside each row restart their numbering at 0. Every
    /// lambda reads empresa without a null check; BuildRenderTree only reaches this method once
    /// empresa is set.
    /// </summary>
    private void Formulario(RenderTreeBuilder builder)
    {
        Grade(builder, 0, "mb-4", linha =>
        {
            Item(linha, 0, 12, 6, 6, item => CampoTexto<string>(item, 0, "Razão Social", empresa.RazaoSocial, v => empresa.RazaoSocial = v));
            Item(linha, 1, 12, 6, 6, item => CampoTexto<string>(item, 0, "Nome Fantasia", empresa.NomeFantasia, v => empresa.NomeFantasia = v));
        });

        Grade(builder, 1, "mb-4", linha =>
        {
            // Uses TipoPessoaAlterada instead of a plain setter, so switching type also clears the
            // document fields of the other type.
            Item(linha, 0, 12, 6, 3, item => Selecao<string>(item, 0, "Tipo de Pessoa", empresa.TipoDePessoa, TipoPessoaAlterada, opcoes =>
            {
                Opcao(opcoes, 0, "J", "J - Jurídica");
                Opcao(opcoes, 1, "F", "F - Física");
            }));
            // The disabled flags are recomputed on every render from TipoDePessoa. With "F", CNPJ
            // and IE are locked; with "J", CPF is locked; with any other value, none of them is.
            Item(linha, 1, 12, 6, 3, item => CampoTexto<string>(item, 0, "CNPJ", empresa.CNPJ, v => empresa.CNPJ = v,
                desabilitado: empresa.TipoDePessoa == "F",
                mascara: new PatternMask("00.000.000/0000-00")));
            Item(linha, 2, 12, 6, 3, item => CampoTexto<string>(item, 0, "Inscrição Estadual", empresa.IE, v => empresa.IE = v,
                desabilitado: empresa.TipoDePessoa == "F"));
            Item(linha, 3, 12, 6, 3, item => CampoTexto<string>(item, 0, "CPF", empresa.CPF, v => empresa.CPF = v,
                desabilitado: empresa.TipoDePessoa == "J",
                mascara: new PatternMask("000.000.000-00")));
        });

        Grade(builder, 2, "mb-4", linha =>
        {
            // Value 0 carries the "choose" prompt text but is an ordinary selectable value, and
            // Salvar does not check this field.
            Item(linha, 0, 12, 6, 9, item => Selecao<int>(item, 0, "Tipo de Estabelecimento", empresa.CodigoDoTipoDeEstabelecimento, v => empresa.CodigoDoTipoDeEstabelecimento = v, opcoes =>
            {
                Opcao(opcoes, 0, 0, "Escolha o Tipo de Estabelecimento");
                Opcao(opcoes, 1, 1, "Conveniência");
                Opcao(opcoes, 2, 2, "Depósito de Bebidas");
                Opcao(opcoes, 3, 3, "Mercado");
                Opcao(opcoes, 4, 4, "Restaurante");
                Opcao(opcoes, 5, 5, "Outro");
            }, classe: "mb-4"));
            // OnBlur starts the CEP lookup each time the field loses focus, whether or not the
            // text changed.
            Item(linha, 1, 12, 6, 3, item => CampoTexto<string>(item, 0, "CEP", empresa.CEP, v => empresa.CEP = v,
                mascara: new PatternMask("00000-000"),
                aoSair: async _ => await BuscarCep()));
        });

        Grade(builder, 3, "mb-4", linha =>
        {
            // Logradouro, Bairro, Cidade and UF are disabled, so in this form only BuscarCep
            // writes them.
            Item(linha, 0, 12, 6, 9, item => CampoTexto<string>(item, 0, "Logradouro", empresa.Logradouro, v => empresa.Logradouro = v,
                classe: "mb-4", desabilitado: true));
            Item(linha, 1, 12, 6, 3, item => CampoTexto<string>(item, 0, "Número", empresa.Numero, v => empresa.Numero = v,
                classe: "mb-4"));
        });

        // Added directly to the form builder rather than inside a Grade, so Bairro spans the full
        // width.
        CampoTexto<string>(builder, 4, "Bairro", empresa.Bairro, v => empresa.Bairro = v, classe: "mb-4", desabilitado: true);

        Grade(builder, 5, "mb-4", linha =>
        {
            Item(linha, 0, 12, 6, 9, item => CampoTexto<string>(item, 0, "Cidade", empresa.Cidade, v => empresa.Cidade = v,
                classe: "mb-4", desabilitado: true));
            Item(linha, 1, 12, 6, 3, item => CampoTexto<string>(item, 0, "UF", empresa.UF, v => empresa.UF = v,
                classe: "mb-4", desabilitado: true));
        });

        Grade(builder, 6, "mb-4", linha =>
        {
            Item(linha, 0, 12, 6, 6, item => CampoTexto<string>(item, 0, "Complemento", empresa.Complemento, v => empresa.Complemento = v,
                classe: "mb-4"));
            // Bound through MudTextField<int>, so the text is converted to and from an integer.
            Item(linha, 1, 12, 6, 6, item => CampoTexto<int>(item, 0, "Região", empresa.Regiao, v => empresa.Regiao = v));
        });

        Grade(builder, 7, "mb-4", linha =>
        {
            // Binds straight to empresa.Senha. Salvar treats a blank value as "no password change"
            // and skips the confirmation check.
            Item(linha, 0, 12, 6, 6, item => CampoTexto<string>(item, 0, "Nova Senha", empresa.Senha, v => empresa.Senha = v,
                classe: "mb-4", tipo: InputType.Password));
            Item(linha, 1, 12, 6, 6, item => CampoTexto<string>(item, 0, "Confirmar Nova Senha", confirmarNovaSenha, v => confirmarNovaSenha = v,
                classe: "mb-4", tipo: InputType.Password));
        });

        CampoTexto<string>(builder, 8, "E-mail", empresa.Email, v => empresa.Email = v, classe: "mb-4");

        Grade(builder, 9, "mb-4", linha =>
        {
            Item(linha, 0, 12, 6, 6, item => CampoTexto<string>(item, 0, "Responsável", empresa.Responsavel, v => empresa.Responsavel = v,
                classe: "mb-4"));
            // The Required flag only shows MudBlazor's message on the field. Salvar repeats the
            // check and blocks saving when the value is null or outside 0–2.
            Item(linha, 1, 12, 6, 3, item => Selecao<int?>(item, 0, "Retirada | Entrega", empresa.RetiradaEntrega, v => empresa.RetiradaEntrega = v, opcoes =>
            {
                Opcao<int?>(opcoes, 0, 0, "Somente Retirada");
                Opcao<int?>(opcoes, 1, 1, "Somente Entrega");
                Opcao<int?>(opcoes, 2, 2, "Retirada e Entrega");
            }, obrigatorio: true, mensagemObrigatorio: "Selecione uma opção de retirada ou entrega."));
            Item(linha, 2, 12, 6, 3, item => CampoTexto<string>(item, 0, "WhatsApp", empresa.WhatsApp, v => empresa.WhatsApp = v,
                classe: "mb-4", mascara: new PatternMask("00-00000-0000")));
        });

        // A null class leaves out the Class parameter, so this row gets no bottom margin.
        Grade(builder, 10, null, linha =>
        {
            Item(linha, 0, 12, 6, 3, item => CampoTexto<int>(item, 0, "Código da Rede", empresa.CodigoDaRede, v => empresa.CodigoDaRede = v));
            Item(linha, 1, 12, 6, 3, item => Selecao<int>(item, 0, "Status", empresa.Status, v => empresa.Status = v, opcoes =>
            {
                Opcao(opcoes, 0, 1, "Pendente");
                Opcao(opcoes, 1, 2, "Aprovada");
                Opcao(opcoes, 2, 3, "Rejeitada");
                Opcao(opcoes, 3, 4, "Bloqueada");
            }));
            Item(linha, 2, 12, 6, 3, item =>
            {
                // Immediate updates TaxaEntrega on every keystroke instead of waiting for blur, so
                // a save started from the button sees the latest value.
                item.OpenComponent<MudNumericField<decimal>>(0);
                item.AddComponentParameter(1, "Label", "Taxa de Entrega");
                item.AddComponentParameter(2, "Variant", Variant.Outlined);
                item.AddComponentParameter(3, "Adornment", Adornment.Start);
                item.AddComponentParameter(4, "AdornmentText", "R$");
                item.AddComponentParameter(5, "Immediate", true);
                item.AddComponentParameter(6, "HideSpinButtons", true);
                item.AddComponentParameter(7, "Value", empresa.TaxaEntrega);
                item.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => empresa.TaxaEntrega = v));
                item.CloseComponent();
            });
            // The listed order does not follow the values: Conveniência is stored as 2 and
            // Administrador as 1.
            Item(linha, 3, 12, 6, 3, item => Selecao<int>(item, 0, "Perfil", empresa.Role, v => empresa.Role = v, opcoes =>
            {
                Opcao(opcoes, 0, 2, "Conveniência");
                Opcao(opcoes, 1, 1, "Administrador");
            }));
        });

        Grade(builder, 11, null, linha =>
        {
            Item(linha, 0, 12, 6, 6, item =>
            {
                item.OpenComponent<MudStack>(0);
                item.AddComponentParameter(1, "AlignItems", AlignItems.Center);
                item.AddComponentParameter(2, "ChildContent", (RenderFragment)(pilha =>
                {
                    pilha.OpenComponent<MudSwitch<bool>>(0);
                    pilha.AddComponentParameter(1, "Label", "Ativo");
                    pilha.AddComponentParameter(2, "Value", empresa.Ativo);
                    pilha.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => empresa.Ativo = v));
                    pilha.CloseComponent();
                }));
                item.CloseComponent();
            });
        });

        Grade(builder, 12, null, linha =>
        {
            // Only xs is given, so the field spans the full width at every size. Lines set to 4
            // makes it a multi-line text area.
            Item(linha, 0, 12, null, null, item => CampoTexto<string>(item, 0, "Observações", empresa.Observacao, v => empresa.Observacao = v,
                linhas: 4));
        });
    }

    /// <summary>
    /// Save calls Salvar. Cancel is only an Href to the detail page and does not call the service.
    /// </summary>
    private void Botoes(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Filled);
        builder.AddComponentParameter(2, "Color", Color.Success);
        builder.AddComponentParameter(3, "Disabled", salvando);
        // Creating the callback with this as receiver makes Blazor re-render the page after Salvar
        // finishes and at its first await. That is how the spinner shown while salvando is true
        // becomes visible.
        builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Salvar));
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(botao =>
        {
            if (salvando)
            {
                // While saving, the label is replaced by a small spinner plus a text span. The
                // early return keeps the normal label out.
                botao.OpenComponent<MudProgressCircular>(0);
                botao.AddComponentParameter(1, "Indeterminate", true);
                botao.AddComponentParameter(2, "Size", Size.Small);
                botao.AddComponentParameter(3, "Class", "mr-2");
                botao.CloseComponent();
                botao.AddMarkupContent(4, "<span>SALVANDO...</span>");
                return;
            }

            botao.AddMarkupContent(5, "<span>SALVAR</span>");
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(6);
        builder.AddComponentParameter(7, "Variant", Variant.Outlined);
        builder.AddComponentParameter(8, "Color", Color.Secondary);
        builder.AddComponentParameter(9, "Href", $"/empresas/{Id}");
        builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(botao => botao.AddContent(0, "CANCELAR")));
        builder.CloseComponent();
    }

    /// <summary>
    /// forceLoad true makes the login redirect a full page load. Returning here leaves empresa
    /// null, so only the loading panel is drawn until navigation happens.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (!Session.IsLogged)
        {
            Navigation.NavigateTo("/login", true);
            return;
        }

        empresa = await EmpresasService.ObterEmpresa(Id);
    }

    /// <summary>
    /// Checks run in a fixed order, and the first failure shows a snackbar and stops. For example,
    /// RetiradaEntrega set to 3 gives the warning. Senha "abc" with confirmation "abd" gives the
    /// error. Blank Senha with any confirmation passes on to the save.
    /// </summary>
    private async Task Salvar()
    {
        if (empresa is null)
        {
            return;
        }

        // The pattern rejects null as well as any value outside 0 to 2, matching the three
        // options.
        if (empresa.RetiradaEntrega is null or < 0 or > 2)
        {
            Snackbar.Add("Selecione uma opção em Retirada | Entrega.", Severity.Warning);
            return;
        }

        if (!string.IsNullOrWhiteSpace(empresa.Senha) && empresa.Senha != confirmarNovaSenha)
        {
            Snackbar.Add("A confirmação da senha não confere.", Severity.Error);
            return;
        }

        try
        {
            // Set inside the try, so the finally always resets it, even when AtualizarEmpresa
            // throws.
            salvando = true;

            await EmpresasService.AtualizarEmpresa(empresa.Id, empresa);

            Snackbar.Add("Empresa atualizada com sucesso!", Severity.Success);

            // Client-side navigation to the detail page of the id that was just saved.
            Navigation.NavigateTo($"/empresas/{empresa.Id}", false);
        }
        catch (Exception ex)
        {
            // The exception text is shown to the user, and the page stays on the form with the
            // edits still in empresa.
            Snackbar.Add(
                "Erro ao salvar: " + ex.Message,
                Severity.Error
            );
        }
        finally
        {
            salvando = false;
        }
    }

    /// <summary>
    /// Any value other than "F" is treated as the "J" case. Choosing "J" clears CPF but keeps CNPJ
    /// and IE; choosing "F" clears CNPJ and IE but keeps CPF.
    /// </summary>
    private void TipoPessoaAlterada(string valor)
    {
        empresa.TipoDePessoa = valor;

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

    /// <summary>
    /// Does nothing for a blank CEP or a null lookup result. Otherwise it overwrites the four
    /// address fields with whatever the lookup returned.
    /// </summary>
    private async Task BuscarCep()
    {
        if (string.IsNullOrWhiteSpace(empresa.CEP))
        {
            return;
        }

        var viacep = await ViaCepService.Consultar(empresa.CEP);

        if (viacep is null)
        {
            return;
        }

        empresa.Logradouro = viacep.logradouro;
        empresa.Bairro = viacep.bairro;
        empresa.Cidade = viacep.localidade;
        empresa.UF = viacep.uf;

        // CodigoDoMunicipio is replaced only when the lookup returns a non-blank ibge code, so an
        // existing code survives an empty one.
        if (!string.IsNullOrWhiteSpace(viacep.ibge))
        {
            empresa.CodigoDoMunicipio = viacep.ibge;
        }

        // Requests a re-render so the disabled address fields show the newly filled values.
        StateHasChanged();
    }

    /// <summary>
    /// The region gives the caller's content its own sequence space. A null classe leaves out the
    /// Class parameter, so MudGrid keeps its default.
    /// </summary>
    private static void Grade(RenderTreeBuilder builder, int sequence, string? classe, RenderFragment conteudo)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudGrid>(0);

        if (classe is not null)
        {
            builder.AddComponentParameter(1, "Class", classe);
        }

        builder.AddComponentParameter(2, "ChildContent", conteudo);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// xs is always set, while sm and md are added only when given. On MudBlazor's 12-column grid,
    /// Item(…, 12, 6, 3, …) is full width on small screens, half width from sm and a quarter from
    /// md.
    /// </summary>
    private static void Item(RenderTreeBuilder builder, int sequence, int xs, int? sm, int? md, RenderFragment conteudo)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", xs);

        if (sm.HasValue)
        {
            builder.AddComponentParameter(2, "sm", sm.Value);
        }

        if (md.HasValue)
        {
            builder.AddComponentParameter(3, "md", md.Value);
        }

        builder.AddComponentParameter(4, "ChildContent", conteudo);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Optional settings are added only when supplied, so the component keeps its own defaults
    /// otherwise. Each conditional parameter keeps its fixed sequence number, so diffing stays
    /// stable when one appears or disappears between renders. Value plus ValueChanged give two-way
    /// binding, with alterar wrapped as a callback on this page so each change re-renders it.
    /// </summary>
    private void CampoTexto<T>(
        RenderTreeBuilder builder,
        int sequence,
        string label,
        T valor,
        Action<T> alterar,
        string? classe = null,
        bool? desabilitado = null,
        IMask? mascara = null,
        InputType? tipo = null,
        int? linhas = null,
        Func<FocusEventArgs, Task>? aoSair = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTextField<T>>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);

        if (desabilitado.HasValue)
        {
            builder.AddComponentParameter(3, "Disabled", desabilitado.Value);
        }

        if (tipo.HasValue)
        {
            builder.AddComponentParameter(4, "InputType", tipo.Value);
        }

        if (linhas.HasValue)
        {
            builder.AddComponentParameter(5, "Lines", linhas.Value);
        }

        if (mascara is not null)
        {
            builder.AddComponentParameter(6, "Mask", mascara);
        }

        if (classe is not null)
        {
            builder.AddComponentParameter(7, "Class", classe);
        }

        if (aoSair is not null)
        {
            builder.AddComponentParameter(8, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, aoSair));
        }

        builder.AddComponentParameter(9, "Value", valor);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<T>(this, alterar));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Required and RequiredError are added only when obrigatorio is true. The opcoes fragment
    /// provides the MudSelectItem children, normally built with Opcao.
    /// </summary>
    private void Selecao<T>(
        RenderTreeBuilder builder,
        int sequence,
        string label,
        T valor,
        Action<T> alterar,
        RenderFragment opcoes,
        string? classe = null,
        bool obrigatorio = false,
        string? mensagemObrigatorio = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSelect<T>>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);

        if (classe is not null)
        {
            builder.AddComponentParameter(3, "Class", classe);
        }

        if (obrigatorio)
        {
            builder.AddComponentParameter(4, "Required", true);
            builder.AddComponentParameter(5, "RequiredError", mensagemObrigatorio);
        }

        builder.AddComponentParameter(6, "Value", valor);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<T>(this, alterar));
        builder.AddComponentParameter(8, "ChildContent", opcoes);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// T must match the enclosing Selecao's T, as the explicit int? calls do, so the item values
    /// compare with the select's value.
    /// </summary>
    private static void Opcao<T>(RenderTreeBuilder builder, int sequence, T valor, string texto)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSelectItem<T>>(0);
        builder.AddComponentParameter(1, "Value", valor);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(item => item.AddContent(0, texto)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Subclasses RenderModeAttribute to give InteractiveServer as the page's render mode, applied
    /// through the attribute on the class.
    /// </summary>
    private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}
