/*
 * Drives the customer pages: searching the list, the details page with its addresses, and the edit
 * page, including the password-change rules. A save that fails because the record has vanished
 * from Dados must show the error warning.
 */
using CalsaLor.Admin.Components.Pages;

namespace CalsaLor.Admin.Tests;

public class ClientesTests : TestePagina
{
    [Fact]
    public async Task Clientes_busca_detalha_com_enderecos_e_edita_com_nova_senha()
    {
        Entrar("Admin", 1);
        var lista = Pagina<Clientes>();
        lista.WaitForAssertion(() => Assert.Equal(3, lista.FindAll("tbody tr").Count));
        Preencher(lista, "Buscar Cliente", "cliente.example");
        // "cliente.example" matches all three rows, so the search also looks at e-mail addresses
        // and not only at names.
        Assert.Equal(3, lista.FindAll("tbody tr").Count);
        Preencher(lista, "Buscar Cliente", "bruno");
        Assert.Contains("Bruno Lima", Assert.Single(lista.FindAll("tbody tr")).TextContent);
        await DisposeComponentsAsync();

        // The page receives the customer id as its Id parameter.
        var detalhes = Pagina<ClienteDetalhes>(("Id", 1));
        detalhes.WaitForAssertion(() => Assert.Contains("Trabalho", detalhes.Markup));
        Assert.Contains("Casa", detalhes.Markup);
        Assert.Contains("Principal", detalhes.Markup);
        Assert.Contains("Avenida Paulista, 1000", detalhes.Markup);
        await DisposeComponentsAsync();

        var edicao = Pagina<ClienteEditar>(("Id", 1));
        Preencher(edicao, "Nome", "Ana Souza Lima");
        // The checkbox only appears once the customer has loaded, so unticking it (Ativo = false)
        // is retried until it exists.
        edicao.WaitForAssertion(() => edicao.Find("input[type=checkbox]").Change(false));
        Preencher(edicao, "Nova Senha", "nova1");
        Preencher(edicao, "Confirmar Nova Senha", "nova1");
        Clicar(edicao, "Salvar");

        // A successful save navigates to that customer's details route.
        edicao.WaitForAssertion(() => Assert.EndsWith("/clientes/1", Navegacao.Uri));
        var cliente = Dados.Clientes.Single(c => c.Id == 1);
        Assert.Equal(("Ana Souza Lima", false, "nova1"), (cliente.Nome, cliente.Ativo, cliente.Senha));
    }

    [Fact]
    public void ClienteEditar_nao_salva_com_senhas_diferentes_e_salva_sem_trocar_a_senha()
    {
        Entrar("Admin", 1);
        var cut = Pagina<ClienteEditar>(("Id", 2));
        Preencher(cut, "Nome", "Bruno L.");
        Preencher(cut, "Nova Senha", "x1");
        Clicar(cut, "Salvar");

        // Only the new password is filled and the confirmation is empty, so the passwords do not
        // match and the rename is not saved.
        Assert.Contains("As senhas não conferem.", Avisos);
        Assert.Equal("Bruno Lima", Dados.Clientes.Single(c => c.Id == 2).Nome);

        Preencher(cut, "Nova Senha", "");
        Clicar(cut, "Salvar");

        cut.WaitForAssertion(() => Assert.Contains("Cliente atualizado com sucesso.", Avisos));
        var cliente = Dados.Clientes.Single(c => c.Id == 2);
        // With the new password left blank, the rename is saved and the old password "bruno123" is
        // kept.
        Assert.Equal(("Bruno L.", "bruno123"), (cliente.Nome, cliente.Senha));

        // Removing the record from Dados makes the next save fail, so the page must report the
        // error.
        Dados.Clientes.Remove(cliente);
        Clicar(cut, "Salvar");
        cut.WaitForAssertion(() => Assert.Contains(Avisos, a => a!.StartsWith("Erro ao salvar:")));
    }
}
