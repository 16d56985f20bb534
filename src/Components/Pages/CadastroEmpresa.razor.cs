/*
 * Renders a company sign-up page built entirely in code from MudBlazor components, collecting an
 * EmpresaCadastroDto plus a password confirmation and submitting it through EmpresasService.
 * BuildRenderTree shows either the form, which Formulario and Acoes assemble from small
 * region-wrapped helpers, or a success panel once cadastroRealizado is set. Every input writes
 * straight into the shared empresa object through its ValueChanged callback, and that object
 * decides which fields are disabled on the next render. Leaving the CEP field calls BuscarCep,
 * which cleans the code, asks ViaCepService for the address, then fills and locks the address
 * fields. Cadastrar checks the fields in a fixed order and stops at the first problem with a
 * snackbar warning; only when every check passes does it call the service.
 */
namespace CalsaLor.Admin.Components.Pages
{
    using global::System;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.AspNetCore.Components.Rendering;
    using global::Microsoft.AspNetCore.Components.Web;
    using CalsaLor.Admin.Models;
    using CalsaLor.Admin.Services;
    using MudBlazor;

    /// <summary>
    /// Served at /cadastre-sua-empresa inside MainLayout; the render-mode attribute makes it run
    /// interactively on the server, so button clicks and blur events reach these C# handlers over
    /// the live connection.
    /// </summary>
    [global::Microsoft.AspNetCore.Components.RouteAttribute("/cadastre-sua-empresa")]
    [global::Microsoft.AspNetCore.Components.LayoutAttribute(typeof(global::CalsaLor.Admin.Components.Layout.MainLayout))]
    [InteractiveServerRenderMode]
    public class CadastroEmpresa : ComponentBase
    {
        /// <summary>
        /// SVG markup passed as the StartIcon of the submit button; IconeVoltar plays the same role
        /// for the back button.
        /// </summary>
        private const string IconeCadastrar = "<path d=\"M0 0h24v24H0z\" fill=\"none\" fill-rule=\"evenodd\"/><g fill-rule=\"evenodd\"><path d=\"M9 17l3-2.94c-.39-.04-.68-.06-1-.06-2.67 0-8 1.34-8 4v2h9l-3-3zm2-5c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4\"/><path d=\"M15.47 20.5L12 17l1.4-1.41 2.07 2.08 5.13-5.17 1.4 1.41z\"/></g>";
        private const string IconeVoltar = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.41-1.41L7.83 13H20v-2z\"/>";

        /// <summary>
        /// Dependency injection fills these before the component renders, so the default!
        /// initializers only silence nullable warnings; Snackbar shows every validation and service
        /// message.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private ISnackbar Snackbar { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private ViaCepService ViaCepService { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private NavigationManager Navigation { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private EmpresasService EmpresasService { get; set; } = default!;

        /// <summary>
        /// Once true, BuildRenderTree drops the form and shows only the success panel; nothing in
        /// this class sets it back to false.
        /// </summary>
        private bool cadastroRealizado = false;
        /// <summary>
        /// True while Cadastrar awaits the service call; it disables the submit button, swaps its
        /// label for a spinner and adds the info alert in Acoes.
        /// </summary>
        private bool carregando = false;
        /// <summary>
        /// Set by a successful CEP lookup and used as the Disabled value of Logradouro, Bairro,
        /// Cidade and UF; it is never cleared here, so after one lookup those four fields stay
        /// locked and only later lookups change them.
        /// </summary>
        private bool enderecoCarregado = false;
        /// <summary>
        /// Kept outside the DTO, so Cadastrar compares the confirmation against the password but
        /// never sends it to EmpresasService.
        /// </summary>
        private string confirmarSenha = "";

        /// <summary>
        /// Starts as a legal entity ("J"), so the CPF field begins disabled. It also starts with
        /// establishment code 0, which matches the placeholder option and which Cadastrar rejects
        /// until a real type is picked.
        /// </summary>
        private EmpresaCadastroDto empresa = new()
        {
            TipoDePessoa = "J",
            CodigoDoTipoDeEstabelecimento = 0
        };

        /// <summary>
        /// Each branch uses its own sequence numbers (0–3 for the success view, 4–7 for the form),
        /// so the diff treats the two layouts as different content instead of patching one into the
        /// other.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (cadastroRealizado)
            {
                builder.OpenComponent<MudContainer>(0);
                builder.AddComponentParameter(1, "MaxWidth", MaxWidth.Small);
                builder.AddComponentParameter(2, "Class", "mt-10");
                builder.AddComponentParameter(3, "ChildContent", (RenderFragment)MensagemDeSucesso);
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudContainer>(4);
            builder.AddComponentParameter(5, "MaxWidth", MaxWidth.Large);
            builder.AddComponentParameter(6, "Class", "mt-6 mb-10");
            // The form paper and the action row are siblings inside one container; this row
            // MudStack wraps Acoes, which builds its own inner stack.
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(conteudo =>
            {
                conteudo.OpenComponent<MudPaper>(0);
                conteudo.AddComponentParameter(1, "Elevation", 12);
                conteudo.AddComponentParameter(2, "Class", "pa-6");
                conteudo.AddComponentParameter(3, "Style", "border-radius:24px;");
                conteudo.AddComponentParameter(4, "ChildContent", (RenderFragment)Formulario);
                conteudo.CloseComponent();

                conteudo.OpenComponent<MudStack>(5);
                conteudo.AddComponentParameter(6, "Row", true);
                conteudo.AddComponentParameter(7, "Spacing", 2);
                conteudo.AddComponentParameter(8, "ChildContent", (RenderFragment)Acoes);
                conteudo.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Success view: a heading, two paragraphs, a spam-folder warning, the contact line, and a
        /// centered button that leads to the login page through IrParaLogin.
        /// </summary>
        private void MensagemDeSucesso(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "pa-8");
            builder.AddComponentParameter(2, "Elevation", 5);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(papel =>
            {
                papel.OpenComponent<MudText>(0);
                papel.AddComponentParameter(1, "Typo", Typo.h4);
                papel.AddComponentParameter(2, "Color", Color.Success);
                papel.AddComponentParameter(3, "GutterBottom", true);
                papel.AddComponentParameter(4, "ChildContent", Texto("✅ CADASTRO COM SUCESSO!"));
                papel.CloseComponent();

                Paragrafo(papel, 5, Texto("Recebemos os dados da empresa, tudo foi encaminhado para análise da nossa equipe."));

                Paragrafo(papel, 6, Texto("Em breve você receberá um e-mail informando o resultado da avaliação e os próximos passos para utilização da plataforma CalsaLor."));

                papel.OpenComponent<MudAlert>(7);
                papel.AddComponentParameter(8, "Severity", Severity.Warning);
                papel.AddComponentParameter(9, "Dense", true);
                papel.AddComponentParameter(10, "Class", "mb-4");
                papel.AddComponentParameter(11, "ChildContent", Texto("Verifique também sua caixa de Spam, Lixo Eletrônico, Promoções ou Atualizações, pois alguns provedores podem direcionar nossa mensagem para essas pastas."));
                papel.CloseComponent();

                // This paragraph is built inline because it mixes escaped text from AddContent
                // with raw markup from AddMarkupContent for the line break and the bold contact
                // line.
                Paragrafo(papel, 12, contato =>
                {
                    contato.AddContent(0, "Caso não receba nenhum e-mail em até 10 minutos, entre em contato conosco.");
                    contato.AddMarkupContent(1, "<br>");
                    contato.AddMarkupContent(2, "<strong>contato@plataforma.example</strong>");
                });

                papel.OpenElement(13, "div");
                papel.AddAttribute(14, "style", "display:flex; justify-content:center;");
                papel.OpenComponent<MudButton>(15);
                papel.AddComponentParameter(16, "Color", Color.Primary);
                papel.AddComponentParameter(17, "Variant", Variant.Filled);
                papel.AddComponentParameter(18, "Size", Size.Large);
                papel.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, IrParaLogin));
                papel.AddComponentParameter(20, "ChildContent", Texto("Ir para o Login"));
                papel.CloseComponent();
                papel.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each input reads its current value from empresa and writes back through a lambda, so the
        /// DTO is the single source of truth, and every render recomputes the Disabled flags below
        /// from it.
        /// </summary>
        private void Formulario(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div style=\"text-align:center\"><img src=\"images/logo-calsalor.png\" style=\"max-width:300px;width:100%;margin-bottom:10px;\"></div>");

            builder.OpenComponent<MudText>(1);
            builder.AddComponentParameter(2, "Typo", Typo.h4);
            builder.AddComponentParameter(3, "Align", Align.Center);
            builder.AddComponentParameter(4, "GutterBottom", true);
            builder.AddComponentParameter(5, "ChildContent", Texto("Cadastre-se para ser nosso parceiro!"));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(6);
            builder.AddComponentParameter(7, "Typo", Typo.body1);
            builder.AddComponentParameter(8, "Align", Align.Center);
            builder.AddComponentParameter(9, "Class", "mb-6");
            builder.AddComponentParameter(10, "ChildContent", Texto("Preencha seus dados para fazer parte do CalsaLor."));
            builder.CloseComponent();

            CampoTexto(builder, 11, "Razão Social", empresa.RazaoSocial, valor => empresa.RazaoSocial = valor, classe: "mb-4");

            CampoTexto(builder, 12, "Nome Fantasia", empresa.NomeFantasia, valor => empresa.NomeFantasia = valor, classe: "mb-4");

            // Columns use md widths 3+3+3+3 here and 9+3 or 6+6 in later rows, so each row fills
            // MudBlazor's twelve-column grid on medium screens.
            Grade(builder, 13, linha =>
            {
                Coluna(linha, 0, 3, item =>
                {
                    item.OpenComponent<MudSelect<string>>(0);
                    item.AddComponentParameter(1, "Label", "Tipo de Pessoa");
                    item.AddComponentParameter(2, "Variant", Variant.Outlined);
                    item.AddComponentParameter(3, "Value", empresa.TipoDePessoa);
                    // The change goes through TipoPessoaAlterada instead of a plain setter, so the
                    // documents of the other person type are cleared at the same time.
                    item.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, TipoPessoaAlterada));
                    item.AddComponentParameter(5, "ChildContent", (RenderFragment)(opcoes =>
                    {
                        Opcao(opcoes, 0, "J", "J - Jurídica");
                        Opcao(opcoes, 1, "F", "F - Física");
                    }));
                    item.CloseComponent();
                });

                // CNPJ and IE are disabled for "F" and CPF for "J", so only the documents of the
                // chosen type can be edited; the inputId values give these inputs fixed HTML ids.
                Coluna(linha, 1, 3, item =>
                    CampoTexto(item, 0, "CNPJ", empresa.CNPJ, valor => empresa.CNPJ = valor,
                        desabilitado: empresa.TipoDePessoa == "F", inputId: "cnpj"));

                Coluna(linha, 2, 3, item =>
                    CampoTexto(item, 0, "Inscrição Estadual", empresa.IE, valor => empresa.IE = valor,
                        desabilitado: empresa.TipoDePessoa == "F"));

                Coluna(linha, 3, 3, item =>
                    CampoTexto(item, 0, "CPF", empresa.CPF, valor => empresa.CPF = valor,
                        desabilitado: empresa.TipoDePessoa == "J", inputId: "cpf"));
            });

            Grade(builder, 14, linha =>
            {
                Coluna(linha, 0, 9, item =>
                {
                    item.OpenComponent<MudSelect<int>>(0);
                    item.AddComponentParameter(1, "Label", "Tipo de Estabelecimento");
                    item.AddComponentParameter(2, "Variant", Variant.Outlined);
                    item.AddComponentParameter(3, "Class", "mb-4");
                    item.AddComponentParameter(4, "Value", empresa.CodigoDoTipoDeEstabelecimento);
                    item.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<int>(this, valor => empresa.CodigoDoTipoDeEstabelecimento = valor));
                    item.AddComponentParameter(6, "ChildContent", (RenderFragment)(opcoes =>
                    {
                        // Value 0 is the placeholder; Cadastrar refuses to submit while it is
                        // still selected.
                        Opcao(opcoes, 0, 0, "Escolha o Tipo de Estabelecimento");
                        Opcao(opcoes, 1, 1, "Conveniência");
                        Opcao(opcoes, 2, 2, "Depósito de Bebidas");
                        Opcao(opcoes, 3, 3, "Mercado");
                        Opcao(opcoes, 4, 4, "Restaurante");
                        Opcao(opcoes, 5, 5, "Outro");
                    }));
                    item.CloseComponent();
                });

                // The lookup runs when the CEP field loses focus, not on each keystroke, so a
                // partly typed code never triggers a request.
                Coluna(linha, 1, 3, item =>
                    CampoTexto(item, 0, "CEP", empresa.CEP, valor => empresa.CEP = valor,
                        inputId: "cep", aoSairDoCampo: async _ => await BuscarCep()));
            });

            Grade(builder, 15, linha =>
            {
                // Logradouro, Bairro, Cidade and UF become read-only after a successful lookup;
                // Número and Complemento always stay editable because the lookup does not fill
                // them.
                Coluna(linha, 0, 9, item =>
                    CampoTexto(item, 0, "Logradouro", empresa.Logradouro, valor => empresa.Logradouro = valor,
                        classe: "mb-4", desabilitado: enderecoCarregado));

                Coluna(linha, 1, 3, item =>
                    CampoTexto(item, 0, "Número", empresa.Numero, valor => empresa.Numero = valor,
                        classe: "mb-4"));
            });

            CampoTexto(builder, 16, "Bairro", empresa.Bairro, valor => empresa.Bairro = valor,
                classe: "mb-4", desabilitado: enderecoCarregado);

            Grade(builder, 17, linha =>
            {
                Coluna(linha, 0, 9, item =>
                    CampoTexto(item, 0, "Cidade", empresa.Cidade, valor => empresa.Cidade = valor,
                        classe: "mb-4", desabilitado: enderecoCarregado));

                Coluna(linha, 1, 3, item =>
                    CampoTexto(item, 0, "UF", empresa.UF, valor => empresa.UF = valor,
                        classe: "mb-4", desabilitado: enderecoCarregado));
            });

            CampoTexto(builder, 18, "Complemento", empresa.Complemento, valor => empresa.Complemento = valor, classe: "mb-4");

            Grade(builder, 19, linha =>
            {
                // Both password boxes use InputType.Password; Cadastrar compares their contents
                // with an exact string comparison.
                Coluna(linha, 0, 6, item =>
                    CampoTexto(item, 0, "Senha", empresa.Senha, valor => empresa.Senha = valor,
                        classe: "mb-4", senha: true));

                Coluna(linha, 1, 6, item =>
                    CampoTexto(item, 0, "Confirmar Senha", confirmarSenha, valor => confirmarSenha = valor,
                        classe: "mb-4", senha: true));
            });

            CampoTexto(builder, 20, "E-mail", empresa.Email, valor => empresa.Email = valor, classe: "mb-4");

            Grade(builder, 21, linha =>
            {
                Coluna(linha, 0, 9, item =>
                    CampoTexto(item, 0, "Responsável", empresa.Responsavel, valor => empresa.Responsavel = valor,
                        classe: "mb-4"));

                Coluna(linha, 1, 3, item =>
                    CampoTexto(item, 0, "WhatsApp", empresa.WhatsApp, valor => empresa.WhatsApp = valor,
                        classe: "mb-4", inputId: "whatsapp"));
            });

            // Observação is the only field rendered with four lines; like Complemento and IE,
            // Cadastrar does not check it.
            CampoTexto(builder, 22, "Observação", empresa.Observacao, valor => empresa.Observacao = valor,
                classe: "mb-4", linhas: 4);
        }

        /// <summary>
        /// Builds the submit and back buttons and, while carregando is true, an info alert under
        /// them.
        /// </summary>
        private void Acoes(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "Row", true);
            builder.AddComponentParameter(2, "Spacing", 2);
            builder.AddComponentParameter(3, "Justify", (Justify?)Justify.Center);
            builder.AddComponentParameter(4, "Class", "mt-6");
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(botoes =>
            {
                botoes.OpenComponent<MudButton>(0);
                botoes.AddComponentParameter(1, "Variant", Variant.Filled);
                botoes.AddComponentParameter(2, "Color", Color.Success);
                botoes.AddComponentParameter(3, "Size", Size.Large);
                botoes.AddComponentParameter(4, "StartIcon", IconeCadastrar);
                // Disabling the button while carregando is true stops a second click from starting
                // another submission during the await.
                botoes.AddComponentParameter(5, "Disabled", carregando);
                botoes.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cadastrar));
                botoes.AddComponentParameter(7, "ChildContent", (RenderFragment)(conteudo =>
                {
                    // Both branches write into the same button with different sequence numbers, so
                    // the spinner and the plain label swap cleanly when carregando changes.
                    if (carregando)
                    {
                        conteudo.OpenComponent<MudProgressCircular>(0);
                        conteudo.AddComponentParameter(1, "Indeterminate", true);
                        conteudo.AddComponentParameter(2, "Size", Size.Small);
                        conteudo.AddComponentParameter(3, "Class", "mr-2");
                        conteudo.CloseComponent();
                        conteudo.AddMarkupContent(4, "<span>Cadastrando...</span>");
                        return;
                    }

                    conteudo.AddMarkupContent(5, "<span>Cadastrar Empresa</span>");
                }));
                botoes.CloseComponent();

                botoes.OpenComponent<MudButton>(8);
                botoes.AddComponentParameter(9, "Variant", Variant.Outlined);
                botoes.AddComponentParameter(10, "Color", Color.Error);
                botoes.AddComponentParameter(11, "Size", Size.Large);
                botoes.AddComponentParameter(12, "StartIcon", IconeVoltar);
                botoes.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, IrParaLogin));
                botoes.AddComponentParameter(14, "ChildContent", Texto("Voltar"));
                botoes.CloseComponent();
            }));
            builder.CloseComponent();

            if (carregando)
            {
                builder.OpenComponent<MudAlert>(6);
                builder.AddComponentParameter(7, "Severity", Severity.Info);
                builder.AddComponentParameter(8, "Class", "mt-4");
                builder.AddComponentParameter(9, "ChildContent", Texto("Cadastrando a empresa e enviando o e-mail de confirmação. Isso pode levar alguns segundos."));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders one outlined MudTextField&lt;string&gt; inside its own region. Optional
        /// parameters are added only when supplied, but each keeps a fixed sequence number (3 to
        /// 8), so the diff still matches parameters across renders. A null desabilitado leaves
        /// Disabled at the component default, while false marks a lockable field that is currently
        /// enabled.
        /// </summary>
        private void CampoTexto(
            RenderTreeBuilder builder,
            int sequencia,
            string rotulo,
            string? valor,
            Action<string> alterar,
            string? classe = null,
            bool? desabilitado = null,
            string? inputId = null,
            bool senha = false,
            int? linhas = null,
            Func<FocusEventArgs, Task>? aoSairDoCampo = null)
        {
            // The region gives this call its own sequence-number space, so the inner numbers can
            // start at 0 wherever the helper is called; Grade, Coluna, Opcao and Paragrafo use the
            // same pattern.
            builder.OpenRegion(sequencia);
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddComponentParameter(1, "Label", rotulo);
            builder.AddComponentParameter(2, "Variant", Variant.Outlined);

            if (classe is not null)
                builder.AddComponentParameter(3, "Class", classe);

            if (desabilitado.HasValue)
                builder.AddComponentParameter(4, "Disabled", desabilitado.Value);

            if (inputId is not null)
                builder.AddComponentParameter(5, "InputId", inputId);

            if (senha)
                builder.AddComponentParameter(6, "InputType", InputType.Password);

            if (linhas.HasValue)
                builder.AddComponentParameter(7, "Lines", linhas.Value);

            if (aoSairDoCampo is not null)
                builder.AddComponentParameter(8, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, aoSairDoCampo));

            // Value and ValueChanged form the two-way binding: the field shows valor and calls
            // alterar with the new text, which writes it into empresa or confirmarSenha.
            builder.AddComponentParameter(9, "Value", valor);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, alterar));

            // A field that the page can lock also shows what the page sets while it has the focus:
            // Tab from CEP lands in Logradouro before the lookup fills it and locks it.
            if (desabilitado.HasValue)
                builder.AddComponentParameter(11, "TextUpdateSuppression", false);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps a row of Coluna calls in a MudGrid with a bottom margin.
        /// </summary>
        private static void Grade(RenderTreeBuilder builder, int sequencia, RenderFragment colunas)
        {
            builder.OpenRegion(sequencia);
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "Class", "mb-4");
            builder.AddComponentParameter(2, "ChildContent", colunas);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Each column is full width on extra-small screens, half width from sm, and md/12 of the
        /// row from md upward; for example, md 9 takes three quarters of the row and md 3 the
        /// remaining quarter.
        /// </summary>
        private static void Coluna(RenderTreeBuilder builder, int sequencia, int md, RenderFragment conteudo)
        {
            builder.OpenRegion(sequencia);
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "sm", 6);
            builder.AddComponentParameter(3, "md", md);
            builder.AddComponentParameter(4, "ChildContent", conteudo);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Generic, so the same helper builds string options for the person type and int options
        /// for the establishment type; T must match the MudSelect&lt;T&gt; the option is placed in.
        /// </summary>
        private static void Opcao<T>(RenderTreeBuilder builder, int sequencia, T valor, string texto)
        {
            builder.OpenRegion(sequencia);
            builder.OpenComponent<MudSelectItem<T>>(0);
            builder.AddComponentParameter(1, "Value", valor);
            builder.AddComponentParameter(2, "ChildContent", Texto(texto));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void Paragrafo(RenderTreeBuilder builder, int sequencia, RenderFragment conteudo)
        {
            builder.OpenRegion(sequencia);
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Class", "mb-4");
            builder.AddComponentParameter(2, "ChildContent", conteudo);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// AddContent inserts the string as text, so any markup characters in it appear literally
        /// instead of being interpreted.
        /// </summary>
        private static RenderFragment Texto(string texto) =>
            builder => builder.AddContent(0, texto);

        /// <summary>
        /// Shared by the Voltar button and the success panel's button.
        /// </summary>
        private void IrParaLogin()
        {
            Navigation.NavigateTo("/login");
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns at the first failure, so the user sees one
        /// warning at a time; for example, with both Razão Social and Nome Fantasia blank, only
        /// "Informe a Razão Social." appears. Once every check passes, the service result decides
        /// between the success view and a warning.
        /// </summary>
        private async Task Cadastrar()
        {
            if (string.IsNullOrWhiteSpace(empresa.RazaoSocial))
            {
                Snackbar.Add(
                    "Informe a Razão Social.",
                    Severity.Warning);

                return;
            }

            if (string.IsNullOrWhiteSpace(empresa.NomeFantasia))
            {
                Snackbar.Add(
                    "Informe o Nome Fantasia.",
                    Severity.Warning);

                return;
            }

            // Which document is required depends on the person type: "J" needs CNPJ and "F" needs
            // CPF; IE is never required.
            if (empresa.TipoDePessoa == "J" &&
                string.IsNullOrWhiteSpace(empresa.CNPJ))
            {
                Snackbar.Add(
                    "Informe o CNPJ.",
                    Severity.Warning);

                return;
            }

            if (empresa.TipoDePessoa == "F" &&
                string.IsNullOrWhiteSpace(empresa.CPF))
            {
                Snackbar.Add(
                    "Informe o CPF.",
                    Severity.Warning);

                return;
            }

            if (empresa.CodigoDoTipoDeEstabelecimento == 0)
            {
                Snackbar.Add(
                    "Selecione o Tipo de Estabelecimento.",
                    Severity.Warning);

                return;
            }

            if (string.IsNullOrWhiteSpace(empresa.CEP))
            {
                Snackbar.Add(
                    "Informe o CEP.",
                    Severity.Warning);

                return;
            }

            if (string.IsNullOrWhiteSpace(empresa.Logradouro))
            {
                Snackbar.Add(
                    "Informe o Logradouro.",
                    Severity.Warning);

                return;
            }

            if (string.IsNullOrWhiteSpace(empresa.Numero))
            {
                Snackbar.Add(
                    "Informe o Número.",
                    Severity.Warning);

                return;
            }

            if (string.IsNullOrWhiteSpace(empresa.Bairro))
            {
                Snackbar.Add(
                    "Informe o Bairro.",
                    Severity.Warning);

                return;
            }

            if (string.IsNullOrWhiteSpace(empresa.Cidade))
            {
                Snackbar.Add(
                    "Informe a Cidade.",
                    Severity.Warning);

                return;
            }

            if (string.IsNullOrWhiteSpace(empresa.UF))
            {
                Snackbar.Add(
                    "Informe a UF.",
                    Severity.Warning);

                return;
            }

            try
            {
                // MailAddress throws for null, empty or malformed input, and the catch below turns
                // every exception into the same warning.
                var email = new System.Net.Mail.MailAddress(empresa.Email);

                // Rejects input that parses but is not a bare address: a name followed by the
                // address in angle brackets parses, but its Address holds only the part inside the
                // brackets, so the comparison fails.
                if (email.Address != empresa.Email)
                    throw new Exception();
            }
            catch
            {
                Snackbar.Add(
                    "Informe um e-mail válido.",
                    Severity.Warning);

                return;
            }

            if (string.IsNullOrWhiteSpace(empresa.Responsavel))
            {
                Snackbar.Add(
                    "Informe o Responsável.",
                    Severity.Warning);

                return;
            }

            if (string.IsNullOrWhiteSpace(empresa.WhatsApp))
            {
                Snackbar.Add(
                    "Informe o WhatsApp.",
                    Severity.Warning);

                return;
            }

            if (string.IsNullOrWhiteSpace(empresa.Email))
            {
                Snackbar.Add(
                    "Informe o E-mail.",
                    Severity.Warning);

                return;
            }

            if (string.IsNullOrWhiteSpace(empresa.Senha))
            {
                Snackbar.Add(
                    "Informe a Senha.",
                    Severity.Warning);

                return;
            }

            // Exact string comparison, so a difference only in letter case or a trailing space
            // counts as a mismatch.
            if (empresa.Senha != confirmarSenha)
            {
                Snackbar.Add(
                    "As senhas não conferem.",
                    Severity.Warning);

                return;
            }

            // The explicit render makes the disabled button, spinner and info alert appear before
            // the service call is awaited.
            carregando = true;
            StateHasChanged();

            try
            {
                var resultado =
                    await EmpresasService.CadastrarEmpresa(empresa);

                // On success the flag is set and the method returns; the finally block still
                // clears carregando, and the render that follows the event handler shows the
                // success panel instead of the form.
                if (resultado.sucesso)
                {
                    cadastroRealizado = true;
                    return;
                }
                else
                {
                    // Shows the service's own message so the user sees why the registration was
                    // refused; the form keeps all its data for another try.
                    Snackbar.Add(
                        resultado.mensagem,
                        Severity.Warning);
                }
            }
            finally
            {
                // Runs on success, on failure and on an exception alike, so the submit button is
                // enabled again whenever the form is still shown; an exception from the service
                // still propagates after this block.
                carregando = false;
            }
        }
        /// <summary>
        /// Cleans the CEP in place, so the field itself shows the cleaned value: "12.345-678"
        /// becomes "12345678". Only an eight-character result is looked up; "1234-567" becomes
        /// seven characters and returns without a request, leaving the address fields untouched and
        /// editable.
        /// </summary>
        private async Task BuscarCep()
        {
            empresa.CEP =
                empresa.CEP
                    .Replace("-", "")
                    .Replace(".", "")
                    .Trim();

            if (empresa.CEP.Length != 8)
                return;

            var endereco =
                await ViaCepService.Consultar(empresa.CEP);

            // A null result leaves every address field and enderecoCarregado as they were.
            if (endereco is null)
                return;

            // The four looked-up values overwrite whatever was typed in these fields.
            empresa.Logradouro = endereco.logradouro;
            empresa.Bairro = endereco.bairro;
            empresa.Cidade = endereco.localidade;
            empresa.UF = endereco.uf;

            // The municipality code is replaced only when the response carries one, so a blank
            // value keeps any earlier code.
            if (!string.IsNullOrWhiteSpace(endereco.ibge))
                empresa.CodigoDoMunicipio =
                    endereco.ibge;

            enderecoCarregado = true;

            StateHasChanged();
        }
        /// <summary>
        /// Called when the person type select changes. Switching to "F" blanks CNPJ and IE, and
        /// switching to any other value blanks CPF, so only the documents of the active type reach
        /// the service; the next render then disables the cleared fields.
        /// </summary>
        private void TipoPessoaAlterada(
            string valor)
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
        /// Supplies InteractiveServer as the render mode through the RenderModeAttribute base.
        /// </summary>
        private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode =>
                global::Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
        }
    }
}
