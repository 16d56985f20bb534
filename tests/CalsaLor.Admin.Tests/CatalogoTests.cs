/*
 * Covers the product catalogue from both sides. The admin page creates products with a photo
 * upload, edits them, and inactivates and reactivates them. The shop page chooses which products
 * it stocks and at what price. The upload goes through bUnit's InputFile support, and the results
 * are read back from Dados.Produtos, Dados.Fotos and Dados.Precos.
 */
using CalsaLor.Admin.Components.Pages;
using Microsoft.AspNetCore.Components.Forms;

namespace CalsaLor.Admin.Tests;

public class CatalogoTests : TestePagina
{
    [Fact]
    public void ProdutosAdmin_cria_com_foto_edita_inativa_e_reativa()
    {
        Entrar("Admin", 1);
        var cut = Pagina<ProdutosAdmin>();
        cut.WaitForAssertion(() => Assert.Contains("Vodka 1L", cut.Markup));

        Clicar(cut, "Novo Produto");
        Preencher(cut, "Nome", "Energético 250ml");
        Preencher(cut, "GTIN13", "7891000000080");
        Preencher(cut, "Categoria", 2);
        // The uploaded bytes must reach Dados.Fotos unchanged, keyed by the new product's id.
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary([1, 2, 3], "foto.jpg"));
        Clicar(cut, "Salvar");

        cut.WaitForAssertion(() => Assert.Contains("Produto cadastrado com sucesso!", Avisos));
        var novo = Dados.Produtos.Single(p => p.Nome == "Energético 250ml");
        Assert.Equal((2, true, "8.jpg"), (novo.CategoriaProdutoId, novo.Ativo, novo.Foto));
        Assert.Equal([1, 2, 3], Dados.Fotos[novo.Id]);

        DialogoFechado(cut);
        Clicar(cut, "Editar");
        Preencher(cut, "Nome", "Energético 269ml");
        Clicar(cut, "Salvar");
        cut.WaitForAssertion(() => Assert.Contains("Produto atualizado com sucesso!", Avisos));
        Assert.Equal("Energético 269ml", Dados.Produtos.Single(p => p.Id == novo.Id).Nome);
        DialogoFechado(cut);

        Clicar(cut, "Inativar");
        // Inactivating needs a "Sim" confirmation; reactivating below does not.
        Clicar(cut, "Sim");
        cut.WaitForAssertion(() => Assert.Contains("Produto inativado com sucesso!", Avisos));
        Assert.False(Dados.Produtos.Single(p => p.Id == novo.Id).Ativo);
        DialogoFechado(cut);

        Clicar(cut, "Reativar");
        cut.WaitForAssertion(() => Assert.Contains("Produto reativado com sucesso!", Avisos));
        Assert.True(Dados.Produtos.Single(p => p.Id == novo.Id).Ativo);
    }

    [Fact]
    public void ProdutosAdmin_foto_grande_demais_mostra_erro_e_salvar_de_novo_nao_duplica()
    {
        Entrar("Admin", 1);
        var cut = Pagina<ProdutosAdmin>();
        Clicar(cut, "Novo Produto");
        Preencher(cut, "Nome", "Energético 250ml");
        Preencher(cut, "Categoria", 2);
        // An 11 MiB file makes the save fail with an "Erro ao salvar:" warning.
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[11 * 1024 * 1024], "foto.jpg"));
        Clicar(cut, "Salvar");
        // The items in Avisos are nullable, hence the null-forgiving operator.
        cut.WaitForAssertion(() => Assert.Contains(Avisos, a => a!.StartsWith("Erro ao salvar:")));

        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary([1, 2, 3], "foto.jpg"));
        Clicar(cut, "Salvar");
        // The retry reports "atualizado", not "cadastrado", and Assert.Single finds just one
        // product with that name. The failed first save therefore already created the product, and
        // the retry updates it instead of adding a duplicate.
        cut.WaitForAssertion(() => Assert.Contains("Produto atualizado com sucesso!", Avisos));
        var novo = Assert.Single(Dados.Produtos, p => p.Nome == "Energético 250ml");
        Assert.Equal([1, 2, 3], Dados.Fotos[novo.Id]);
    }

    [Fact]
    public void Produtos_da_loja_marca_desmarca_muda_preco_e_salva()
    {
        Entrar("Conveniencia", 2);
        var cut = Pagina<Produtos>();
        cut.WaitForAssertion(() => Assert.Contains("Produtos encontrados:", cut.Markup));
        // Only part of the catalogue is offered to this shop, and the ice product is not in it.
        Assert.DoesNotContain("Gelo em Cubos 5kg", cut.Markup);

        Clicar(cut, "Desmarcar Todos");
        // Unticking all products disables every price field.
        Assert.All(cut.FindComponents<MudBlazor.MudNumericField<decimal>>(), c => Assert.True(c.Instance.Disabled));

        Clicar(cut, "Marcar Todos");
        // The vodka's price field is found by its seeded price, 45.00. Its ValueChanged callback
        // is then invoked directly, as if the user had typed a new price.
        var vodka = cut.FindComponents<MudBlazor.MudNumericField<decimal>>().Single(c => c.Instance.Value == 45.00m).Instance;
        cut.InvokeAsync(() => vodka.ValueChanged.InvokeAsync(49.90m));
        Clicar(cut, "Salvar");

        cut.WaitForAssertion(() => Assert.Contains("Produtos atualizados com sucesso!", Avisos));
        var precos = Dados.Precos.Where(p => p.EmpresaId == 2).ToList();
        Assert.Equal(6, precos.Count(p => p.EmEstoque));
        Assert.Equal(49.90m, precos.Single(p => p.ProdutoId == 5).ValorUnitario);
    }
}
