/*
 * Plain carrier for a product category's id and display name.
 */
namespace CalsaLor.Admin.Models;

public class CategoriaProdutoDto
{
    public int Id { get; set; }

    public string Nome { get; set; } = "";
}
