/*
 * Create/update body that ProdutosAdminService.Criar and Atualizar send; Ativo starts true, so new
 * products are active.
 */
namespace CalsaLor.Admin.Models
{
    public class ProdutoAdminCadastroDto
    {
        public int CategoriaProdutoId { get; set; }

        public string Nome { get; set; } = "";

        public string GTIN13 { get; set; } = "";

        public bool Ativo { get; set; } = true;

        public string Foto { get; set; } = "";
    }
}
