/*
 * Exercises login, logout, role-based access and the public company sign-up form by rendering each
 * page through the shared TestePagina base. A test renders a page with Pagina, fills fields and
 * presses buttons by their visible label, then checks the session object, the navigation URI, the
 * rendered markup, the snackbar warnings in Avisos or the records kept in Dados. Tests that need a
 * logged-in user call Entrar with a role name and a company id before rendering. Steps that depend
 * on an asynchronous call use WaitForAssertion, which retries the check until the page has
 * re-rendered.
 */
using CalsaLor.Admin.Components.Layouts;
using CalsaLor.Admin.Components.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace CalsaLor.Admin.Tests;

public class AcessoTests : TestePagina
{
    [Fact]
    public void Login_leva_cada_perfil_ao_seu_painel()
    {
        // The same Login instance serves both logins, with no logout in between, so the second
        // login must overwrite the role and company id left by the first.
        var cut = Pagina<Login>();
        Preencher(cut, "E-mail", "admin@calsalor.example");
        Preencher(cut, "Senha", "admin123");
        Clicar(cut, "Entrar");

        // Login finishes asynchronously, so the URI is polled until the redirect happens. The
        // admin account lands on its own dashboard as company 1, the same pair the other tests
        // pass to Entrar("Admin", 1).
        cut.WaitForAssertion(() => Assert.EndsWith("/dashboard-admin", Navegacao.Uri));
        Assert.Equal("Admin", Sessao.Role);
        Assert.Equal(1, Sessao.EmpresaId);
        Assert.True(Sessao.IsLogged);

        Preencher(cut, "E-mail", "loja@calsalor.example");
        Preencher(cut, "Senha", "loja123");
        Clicar(cut, "Entrar");

        // The shop account goes to the shop dashboard and replaces EmpresaId 1 with 2, showing
        // that the session is rewritten and not kept from the earlier login.
        cut.WaitForAssertion(() => Assert.EndsWith("/dashboard-conveniencia", Navegacao.Uri));
        Assert.Equal(2, Sessao.EmpresaId);
    }

    [Fact]
    public void Login_com_senha_errada_mostra_a_mensagem_do_servidor()
    {
        var cut = Pagina<Login>();
        Preencher(cut, "E-mail", "admin@calsalor.example");
        Preencher(cut, "Senha", "errada");
        Clicar(cut, "Entrar");

        // The markup must carry the exact rejection text, and the session must stay logged out.
        cut.WaitForAssertion(() => Assert.Contains("E-mail ou senha inválidos.", cut.Markup));
        Assert.False(Sessao.IsLogged);
        // The URI still ends in "/", so a failed login performs no navigation at all.
        Assert.EndsWith("/", Navegacao.Uri);
    }

    [Fact]
    public void Sair_limpa_a_sessao_e_recarrega_o_login()
    {
        Entrar("Admin", 1);
        var cut = Pagina<DashboardAdmin>();

        Clicar(cut, "Sair");

        Assert.False(Sessao.IsLogged);
        Assert.Equal("", Sessao.Role);
        Assert.EndsWith("/login", Navegacao.Uri);
        // History lists the newest navigation first. ForceLoad on the logout entry means the
        // browser reloads the login page instead of routing inside the running app.
        Assert.True(Services.GetRequiredService<Bunit.TestDoubles.BunitNavigationManager>().History.First().Options.ForceLoad);
    }

    [Fact]
    public async Task Menu_da_equipe_so_para_o_papel_Admin_e_pagina_sem_sessao_vai_ao_login()
    {
        // No Entrar call precedes this render, so the admin dashboard is opened without a session
        // and must send the user to /login.
        Pagina<DashboardAdmin>();
        Assert.EndsWith("/login", Navegacao.Uri);
        // The first render is disposed so the shop dashboard below starts from a fresh tree.
        await DisposeComponentsAsync();

        Entrar("Conveniencia", 2);
        var loja = Pagina<DashboardConveniencia>();

        Assert.Contains("Meus Bancos", loja.Markup);
        // "Participações" is an admin-only menu entry. It shows on DashboardAdmin below and must
        // be absent for the shop role.
        Assert.DoesNotContain("Participações", loja.Markup);
    }

    [Fact]
    public void DashboardAdmin_mostra_o_painel_da_equipe()
    {
        Entrar("Admin", 1);

        var cut = Pagina<DashboardAdmin>();

        Assert.Contains("Dashboard Administrador", cut.Markup);
        Assert.Contains("Participações", cut.Markup);
    }

    [Fact]
    public void DashboardConveniencia_mostra_numeros_status_e_dica()
    {
        Entrar("Conveniencia", 2);

        var cut = Pagina<DashboardConveniencia>();

        cut.WaitForAssertion(() => Assert.Contains("Conveniência Aprovada", cut.Markup));
        var numeros = cut.FindAll(".mud-typography-h3").Select(x => x.TextContent.Trim()).ToList();
        // The four big counters must appear in this order for company 2's seeded data. The last
        // one is a sum formatted as Brazilian currency, so it uses a comma for the decimal part.
        Assert.Equal(["5", "4", "3", "R$ 238,40"], numeros);
        // The check passes if any one tip title from Dados.Dicas is in the markup, so it does not
        // depend on which tip the page shows.
        Assert.Contains(Dados.Dicas.Select(d => d.Titulo), t => cut.Markup.Contains(t));
    }
}

/// <summary>
/// Covers the sign-up form: filling the address from the CEP, the order in which validation runs,
/// switching between person types, and keeping the typed address when the CEP look-up gives
/// nothing.
/// </summary>
public class CadastroEmpresaTests : TestePagina
{
    [Fact]
    public void Cadastro_com_endereco_do_CEP_entra_como_pendente()
    {
        var cut = Pagina<CadastroEmpresa>();
        Preencher(cut, "Razão Social", "Nova Loja Ltda");
        Preencher(cut, "Nome Fantasia", "Nova Loja");
        Preencher(cut, "CNPJ", "66.777.888/0001-40");
        // This select takes a numeric value rather than a label, so the test passes 3.
        Preencher(cut, "Tipo de Estabelecimento", 3);
        Preencher(cut, "CEP", "01001-000");
        // Tab comes up in Logradouro, which holds the focus while the CEP's blur runs the look-up.
        var logradouro = CampoDeTexto(cut, "Logradouro");
        logradouro.Find("input").KeyUp(new KeyboardEventArgs { Key = "Tab" });
        SairDoCampo(cut, "CEP");
        // The look-up for 01001-000 fills Logradouro, and the filled field is then locked
        // (Disabled) so the user cannot overwrite it.
        cut.WaitForAssertion(() => Assert.Equal("Praça da Sé", logradouro.Find("input").GetAttribute("value")));
        Assert.True(Campo<string>(cut, "Logradouro").Disabled);
        Preencher(cut, "Número", "10");
        Preencher(cut, "Senha", "abc123");
        Preencher(cut, "Confirmar Senha", "abc123");
        Preencher(cut, "E-mail", "loja@calsalor.example");
        Preencher(cut, "Responsável", "Fulano");
        Preencher(cut, "WhatsApp", "11-91111-2222");

        Clicar(cut, "Cadastrar Empresa");
        // The first attempt reuses the e-mail of the seeded shop account, so the server rejects
        // it. The rest of the form stays filled, which is why only the e-mail is changed before
        // the retry.
        cut.WaitForAssertion(() => Assert.Contains("Este e-mail já está cadastrado.", Avisos));

        Preencher(cut, "E-mail", "nova@loja.example");
        Clicar(cut, "Cadastrar Empresa");

        cut.WaitForAssertion(() => Assert.Contains("CADASTRO COM SUCESSO!", cut.Markup));
        var nova = Dados.Empresas.Single(e => e.Email == "nova@loja.example");
        // Cidade and CodigoDoMunicipio were never typed; they come from the CEP look-up. Status 1
        // is the state the test name calls pending, and the password is stored exactly as it was
        // typed.
        Assert.Equal((1, 2, "São Paulo", "3550308", "abc123"), (nova.Status, nova.Role, nova.Cidade, nova.CodigoDoMunicipio, nova.Senha));

        Clicar(cut, "Ir para o Login");
        Assert.EndsWith("/login", Navegacao.Uri);
    }

    [Fact]
    public void Cadastro_valida_na_ordem_e_nao_envia_com_senhas_diferentes()
    {
        var cut = Pagina<CadastroEmpresa>();
        var snackbar = Services.GetRequiredService<MudBlazor.ISnackbar>();
        // Clearing the snackbar before each click, together with Assert.Single, proves that one
        // submit reports only the first missing field.
        void Espera(string aviso)
        {
            snackbar.Clear();
            Clicar(cut, "Cadastrar Empresa");
            Assert.Equal(aviso, Assert.Single(Avisos));
        }

        Espera("Informe a Razão Social.");
        Preencher(cut, "Razão Social", "Loja");
        Espera("Informe o Nome Fantasia.");
        Preencher(cut, "Nome Fantasia", "Loja");
        Espera("Informe o CNPJ.");
        // Switching to person type "F" makes CPF the required document, so the next warning asks
        // for the CPF.
        Preencher(cut, "Tipo de Pessoa", "F");
        Espera("Informe o CPF.");
        Preencher(cut, "CPF", "123.456.789-09");
        Espera("Selecione o Tipo de Estabelecimento.");
        Preencher(cut, "Tipo de Estabelecimento", 1);
        Espera("Informe o CEP.");
        // The CEP is never blurred here, so no look-up fills anything and each address field must
        // be typed by hand, one warning at a time.
        Preencher(cut, "CEP", "99999999");
        Espera("Informe o Logradouro.");
        Preencher(cut, "Logradouro", "Rua A");
        Espera("Informe o Número.");
        Preencher(cut, "Número", "1");
        Espera("Informe o Bairro.");
        Preencher(cut, "Bairro", "Centro");
        Espera("Informe a Cidade.");
        Preencher(cut, "Cidade", "Lins");
        Espera("Informe a UF.");
        Preencher(cut, "UF", "SP");
        Espera("Informe um e-mail válido.");
        Preencher(cut, "E-mail", "a@b.example");
        Espera("Informe o Responsável.");
        Preencher(cut, "Responsável", "Ana");
        Espera("Informe o WhatsApp.");
        Preencher(cut, "WhatsApp", "14-99999-0000");
        Espera("Informe a Senha.");
        Preencher(cut, "Senha", "abc");
        // The two passwords differ only in letter case, and that is enough for the comparison to
        // reject them.
        Preencher(cut, "Confirmar Senha", "ABC");
        Espera("As senhas não conferem.");

        // The seeded data holds six companies, so the count shows that none of the failed submits
        // created a record.
        Assert.Equal(6, Dados.Empresas.Count);
    }

    [Fact]
    public void Trocar_o_tipo_de_pessoa_limpa_os_documentos_do_outro_tipo()
    {
        var cut = Pagina<CadastroEmpresa>();
        Preencher(cut, "CNPJ", "66.777.888/0001-40");
        Preencher(cut, "Inscrição Estadual", "123");

        Preencher(cut, "Tipo de Pessoa", "F");
        // Switching to "F" clears both legal-entity documents and disables CNPJ, while CPF becomes
        // editable.
        Assert.Equal(("", ""), (Campo<string>(cut, "CNPJ").Value, Campo<string>(cut, "Inscrição Estadual").Value));
        Assert.True(Campo<string>(cut, "CNPJ").Disabled);
        Assert.False(Campo<string>(cut, "CPF").Disabled);

        Preencher(cut, "CPF", "123.456.789-09");
        Preencher(cut, "Tipo de Pessoa", "J");
        // Switching back to "J" clears the CPF in the same way and disables it again.
        Assert.Equal("", Campo<string>(cut, "CPF").Value);
        Assert.True(Campo<string>(cut, "CPF").Disabled);
    }

    [Fact]
    public void CEP_desconhecido_ou_incompleto_mantem_o_endereco_digitado()
    {
        var cut = Pagina<CadastroEmpresa>();
        Preencher(cut, "Logradouro", "Rua Digitada");

        Preencher(cut, "CEP", "99999-999");
        SairDoCampo(cut, "CEP");
        // Once the field is blurred, the CEP is stored without its mask, 99999-999 becomes
        // 99999999, and the look-up finds no address for it.
        cut.WaitForAssertion(() => Assert.Equal("99999999", Campo<string>(cut, "CEP").Value));

        // Only seven digits, so this incomplete CEP must not replace the typed address either.
        Preencher(cut, "CEP", "0100100");
        SairDoCampo(cut, "CEP");

        Assert.Equal("Rua Digitada", Campo<string>(cut, "Logradouro").Value);
        // Logradouro stays enabled because no look-up filled it.
        Assert.False(Campo<string>(cut, "Logradouro").Disabled);
    }
}
