/*
 * Covers the admin company pages and the shop's own profile page. The list page runs status
 * changes, with the blocking step going through a stubbed JavaScript confirm. The edit pages fill
 * the address from the CEP, enforce the delivery option and password confirmation, and report an
 * error when the record has gone from Dados. Status numbers are tied to the labels the list shows:
 * 2 Aprovada, 4 Bloqueada.
 */
using CalsaLor.Admin.Components.Pages;

namespace CalsaLor.Admin.Tests;

public class EmpresasTests : TestePagina
{
    [Fact]
    public void Empresas_busca_aprova_bloqueia_com_confirmacao_e_libera()
    {
        Entrar("Admin", 1);
        // The stub answers the browser's confirm with true. SetResult changes that answer later in
        // the test.
        var confirmacao = JSInterop.Setup<bool>("confirm", _ => true);
        var cut = Pagina<Empresas>();
        cut.WaitForAssertion(() => Assert.Equal(5, cut.FindAll("tbody tr").Count));

        Preencher(cut, "Buscar | Nome Fantasia", "adega");
        var linha = () => Assert.Single(cut.FindAll("tbody tr")).TextContent;
        Assert.Contains("Pendente", linha());

        Clicar(cut, "Aprovar");
        cut.WaitForAssertion(() => Assert.Contains("Aprovada", linha()));
        // Approving company 3 sets its stored Status to 2.
        Assert.Equal(2, Dados.Empresas.Single(e => e.Id == 3).Status);

        confirmacao.SetResult(false);
        Clicar(cut, "Bloquear");
        // With confirm answering false, the block request is dropped and the status stays 2.
        Assert.Equal(2, Dados.Empresas.Single(e => e.Id == 3).Status);

        confirmacao.SetResult(true);
        Clicar(cut, "Bloquear");
        cut.WaitForAssertion(() => Assert.Contains("Bloqueada", linha()));
        Assert.Equal(4, Dados.Empresas.Single(e => e.Id == 3).Status);

        Clicar(cut, "Liberar");
        // "Liberar" takes a blocked company back to approved.
        cut.WaitForAssertion(() => Assert.Contains("Aprovada", linha()));
    }

    [Fact]
    public void EmpresaDetalhes_mostra_o_cadastro_da_loja()
    {
        Entrar("Admin", 1);

        var cut = Pagina<EmpresaDetalhes>(("Id", 3));

        cut.WaitForAssertion(() => Assert.Contains("#3 - Adega Noturna", cut.Markup));
        Assert.Contains("Rio de Janeiro / RJ", cut.Markup);
        Assert.Contains("Somente Retirada", cut.Markup);
        Assert.Contains("123.456.789-09", cut.Markup);
        Assert.Contains("PENDENTE", cut.Markup);
    }

    [Fact]
    public void EmpresaEditar_salva_dados_endereco_do_CEP_e_nova_senha()
    {
        Entrar("Admin", 1);
        var cut = Pagina<EmpresaEditar>(("Id", 2));
        cut.WaitForAssertion(() => Assert.Contains("Editando #2", cut.Markup));

        Preencher(cut, "Nome Fantasia", "Central 24h");
        Preencher(cut, "CEP", "30130-010");
        // Blurring the CEP runs the look-up, which fills Cidade, Logradouro, UF and the
        // municipality code.
        SairDoCampo(cut, "CEP");
        cut.WaitForAssertion(() => Assert.Equal("Belo Horizonte", Campo<string>(cut, "Cidade").Value));
        Preencher(cut, "Nova Senha", "nova123");
        Preencher(cut, "Confirmar Nova Senha", "nova123");
        Clicar(cut, "SALVAR");

        // A successful save navigates to the company's details page.
        cut.WaitForAssertion(() => Assert.EndsWith("/empresas/2", Navegacao.Uri));
        Assert.Contains("Empresa atualizada com sucesso!", Avisos);
        var empresa = Dados.Empresas.Single(e => e.Id == 2);
        Assert.Equal(("Central 24h", "Praça Sete de Setembro", "MG", "3106200", "nova123"),
            (empresa.NomeFantasia, empresa.Logradouro, empresa.UF, empresa.CodigoDoMunicipio, empresa.Senha));

        Dados.Empresas.Remove(empresa);
        Clicar(cut, "SALVAR");
        cut.WaitForAssertion(() => Assert.Contains(Avisos, a => a!.StartsWith("Erro ao salvar:")));
    }

    [Fact]
    public void EmpresaEditar_exige_retirada_ou_entrega_e_senha_confirmada()
    {
        Entrar("Admin", 1);
        var cut = Pagina<EmpresaEditar>(("Id", 6));
        cut.WaitForAssertion(() => Assert.Contains("Editando #6", cut.Markup));

        Clicar(cut, "SALVAR");
        Assert.Contains("Selecione uma opção em Retirada | Entrega.", Avisos);

        // The explicit int? type argument matches the nullable select behind this field.
        Preencher<int?>(cut, "Retirada | Entrega", 1);
        Preencher(cut, "Nova Senha", "abc");
        Clicar(cut, "SALVAR");
        // A new password without its confirmation is refused.
        Assert.Contains("A confirmação da senha não confere.", Avisos);

        var empresa = Dados.Empresas.Single(e => e.Id == 6);
        // Neither attempt saved anything: the delivery option is still null and the old password
        // is unchanged.
        Assert.Equal((null, "sol123"), (empresa.RetiradaEntrega, empresa.Senha));
    }

    [Fact]
    public void MeuCadastro_salva_os_dados_da_propria_loja_com_o_CEP()
    {
        Entrar("Conveniencia", 2);
        var cut = Pagina<MeuCadastro>();
        // The form loads asynchronously, so the test waits for a seeded value before typing.
        cut.WaitForAssertion(() => Assert.Equal("Marcos Pereira", Campo<string>(cut, "Responsável").Value));

        Preencher(cut, "Responsável", "Marcos P. Pereira");
        Preencher(cut, "CEP", "30130-010");
        SairDoCampo(cut, "CEP");
        cut.WaitForAssertion(() => Assert.Equal("Belo Horizonte", Campo<string>(cut, "Cidade").Value));
        Clicar(cut, "Salvar Alterações");

        cut.WaitForAssertion(() => Assert.Contains("Cadastro atualizado com sucesso!", Avisos));
        var empresa = Dados.Empresas.Single(e => e.Id == 2);
        // The CEP is stored without its mask, and the password is left as it was, since this page
        // did not change it.
        Assert.Equal(("Marcos P. Pereira", "30130010", "Praça Sete de Setembro", "loja123"),
            (empresa.Responsavel, empresa.CEP, empresa.Logradouro, empresa.Senha));

        Dados.Empresas.Remove(empresa);
        Clicar(cut, "Salvar Alterações");
        // This page words its failure differently from the admin edit page.
        cut.WaitForAssertion(() => Assert.Contains("Não foi possível salvar o cadastro.", Avisos));
    }
}
