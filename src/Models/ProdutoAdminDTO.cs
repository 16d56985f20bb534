/*
 * Product row listed by ProdutosAdminService.ObterProdutos, with both the category's display name
 * and its id.
 */
namespace CalsaLor.Admin.Models
{
    public class ProdutoAdminDto
    {
        public int Id { get; set; }

        public string Nome { get; set; } = "";

        public string GTIN13 { get; set; } = "";

        public string CategoriaProduto { get; set; } = "";

        public int CategoriaProdutoId { get; set; }

        public bool Ativo { get; set; }

        public string Foto { get; set; } = "";
    }
}
