/*
 * Runs the create, edit and delete cycle for four list pages with form dialogs: canned messages
 * and participations for the admin, bank accounts and WhatsApp numbers for a shop. Each test
 * checks the snackbar warning, the record now held in Dados and, where it matters, the rendered
 * table. Between steps DialogoFechado is called before the next row button is pressed. Each
 * validation case also asserts that the record count did not change.
 */
using CalsaLor.Admin.Components.Pages;
using CalsaLor.Admin.Models;

namespace CalsaLor.Admin.Tests;

public class CadastrosTests : TestePagina
{
    [Fact]
    public void Mensagens_cria_edita_e_exclui()
    {
        Entrar("Admin", 1);
        var cut = Pagina<Mensagens>();

        Clicar(cut, "Nova mensagem");
        // The type is typed with spaces around it and is expected back trimmed in the saved
        // record.
        Preencher(cut, "Tipo", " Saudação ");
        Preencher(cut, "Mensagem", "Obrigado pela preferência!");
        Clicar(cut, "Salvar");
        cut.WaitForAssertion(() => Assert.Contains("Mensagem cadastrada com sucesso.", Avisos));
        // Three messages are seeded (three rows remain after the delete), so the new one gets
        // Codigo 4.
        Assert.Contains(Dados.Mensagens, m => m is { Codigo: 4, Tipo: "Saudação", Mensagem: "Obrigado pela preferência!" });

        DialogoFechado(cut);
        Clicar(cut, "Editar");
        Preencher(cut, "Mensagem", "Obrigado e volte sempre!");
        Clicar(cut, "Salvar");
        cut.WaitForAssertion(() => Assert.Contains("Mensagem atualizada com sucesso.", Avisos));
        Assert.Equal("Obrigado e volte sempre!", Dados.Mensagens.Single(m => m.Codigo == 4).Mensagem);

        DialogoFechado(cut);
        Clicar(cut, "Excluir");
        cut.WaitForAssertion(() => Assert.Contains("Mensagem excluída.", Avisos));
        Assert.DoesNotContain(Dados.Mensagens, m => m.Codigo == 4);
        // The table is re-read after the delete, and it must show only the three seeded rows.
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("tbody tr").Count));
    }

    [Fact]
    public void Participacoes_cria_edita_e_exclui()
    {
        Entrar("Admin", 1);
        var cut = Pagina<Participacoes>();

        Clicar(cut, "Nova participação");
        // The company field is an autocomplete bound to a DTO, so the test selects an object
        // rather than typing a name.
        Preencher(cut, "Empresa", new EmpresaParticipacaoEmpresaDto { Id = 5, NomeFantasia = "Bebidas Express" });
        Preencher(cut, "Valor Fixo", 2.50m);
        Clicar(cut, "Salvar");
        cut.WaitForAssertion(() => Assert.Contains("Participação cadastrada com sucesso.", Avisos));
        // CodigoDoBanco 290, Split "NAO" and TipoParticipacao "ValorFixo" were never set by the
        // test, so they are the form's defaults. Id 2 follows the single seeded participation.
        Assert.Contains(Dados.Participacoes, p => p is { Id: 2, IdDaEmpresa: 5, CodigoDoBanco: 290, Split: "NAO", TipoParticipacao: "ValorFixo", ValorFixo: 2.50m });
        // The list shows a participation's company as "Id - NomeFantasia".
        cut.WaitForAssertion(() => Assert.Contains("5 - Bebidas Express", cut.Markup));

        DialogoFechado(cut);
        Clicar(cut, "Editar");
        Preencher(cut, "Banco", 461);
        Clicar(cut, "Salvar");
        cut.WaitForAssertion(() => Assert.Contains("Participação atualizada com sucesso.", Avisos));
        Assert.Equal(461, Dados.Participacoes.Single(p => p.Id == 2).CodigoDoBanco);

        DialogoFechado(cut);
        Clicar(cut, "Excluir");
        cut.WaitForAssertion(() => Assert.Contains("Participação excluída.", Avisos));
        Assert.DoesNotContain(Dados.Participacoes, p => p.Id == 2);
    }

    [Fact]
    public void Participacao_exige_empresa_e_percentual_ate_100()
    {
        Entrar("Admin", 1);
        var cut = Pagina<Participacoes>();

        Clicar(cut, "Nova participação");
        Clicar(cut, "Salvar");
        Assert.Contains("Selecione uma empresa.", Avisos);

        Preencher(cut, "Empresa", new EmpresaParticipacaoEmpresaDto { Id = 5 });
        Preencher(cut, "Valor Percentual", 100.01m);
        Clicar(cut, "Salvar");
        Assert.Contains("O valor percentual não pode ser maior que 100.", Avisos);
        Assert.Single(Dados.Participacoes);

        Preencher(cut, "Valor Percentual", 100m);
        Clicar(cut, "Salvar");
        cut.WaitForAssertion(() => Assert.Contains("Participação cadastrada com sucesso.", Avisos));
        Assert.Equal(2, Dados.Participacoes.Count);
    }

    [Fact]
    public void MeusBancos_exige_agencia_conta_e_dv_depois_cria_edita_e_exclui()
    {
        Entrar("Conveniencia", 2);
        var cut = Pagina<MeusBancos>();

        Clicar(cut, "Cadastrar banco");
        Preencher(cut, "Agência", "1234");
        Preencher(cut, "Conta", "98765");
        // A DV made only of spaces counts as empty, so the form refuses to save.
        Preencher(cut, "DV", "  ");
        Clicar(cut, "Salvar");
        Assert.Contains("Preencha Agência, Conta e DV.", Avisos);
        Assert.Single(Dados.Bancos);

        Preencher(cut, "DV", "0");
        Preencher(cut, "Banco", 461);
        Clicar(cut, "Salvar");
        cut.WaitForAssertion(() => Assert.Contains("Banco cadastrado com sucesso.", Avisos));
        // CodigoDaEmpresa comes from the session that Entrar set up (company 2), not from any form
        // field.
        Assert.Contains(Dados.Bancos, b => b is { Codigo: 2, CodigoDaEmpresa: 2, CodigoDoBanco: 461, Agencia: "1234", Conta: "98765", DV: "0" });
        // The list labels a bank as "code - name".
        cut.WaitForAssertion(() => Assert.Contains("461 - ASAAS", cut.Markup));

        DialogoFechado(cut);
        Clicar(cut, "Editar");
        // Account ID is trimmed before it is saved.
        Preencher(cut, "Account ID", " ACC-9 ");
        Clicar(cut, "Salvar");
        cut.WaitForAssertion(() => Assert.Contains("Banco atualizado com sucesso.", Avisos));
        Assert.Equal("ACC-9", Dados.Bancos.Single(b => b.Codigo == 2).AccountID);

        DialogoFechado(cut);
        Clicar(cut, "Excluir");
        cut.WaitForAssertion(() => Assert.Contains("Banco excluído.", Avisos));
        Assert.DoesNotContain(Dados.Bancos, b => b.Codigo == 2);
    }

    [Fact]
    public void WhatsApps_cria_edita_e_exclui()
    {
        Entrar("Conveniencia", 2);
        var cut = Pagina<WhatsApps>();

        Clicar(cut, "Novo WhatsApp");
        Preencher(cut, "Nome", "Entregas");
        Preencher(cut, "WhatsApp", "11-97777-6666");
        Clicar(cut, "Salvar");
        cut.WaitForAssertion(() => Assert.Contains("WhatsApp cadastrado com sucesso!", Avisos));
        // EmpresaId 2 is again taken from the session, and the new entry follows the single seeded
        // WhatsApp, so it gets Id 2.
        Assert.Contains(Dados.Whats, w => w is { Id: 2, EmpresaId: 2, Nome: "Entregas", WhatsApp: "11-97777-6666" });

        DialogoFechado(cut);
        Clicar(cut, "Editar");
        Preencher(cut, "Nome", "Entregas noturnas");
        Clicar(cut, "Salvar");
        cut.WaitForAssertion(() => Assert.Contains("WhatsApp atualizado com sucesso!", Avisos));
        Assert.Equal("Entregas noturnas", Dados.Whats.Single(w => w.Id == 2).Nome);

        DialogoFechado(cut);
        Clicar(cut, "Excluir");
        cut.WaitForAssertion(() => Assert.Contains("WhatsApp removido com sucesso!", Avisos));
        Assert.DoesNotContain(Dados.Whats, w => w.Id == 2);
    }
}
