/*
 * One product as priced by a company: catalogue data plus the company's unit value and stock flag.
 */
namespace CalsaLor.Admin.Models
{
    public class ProdutoEmpresaDto
    {
        public int ProdutoId { get; set; }

        public string Nome { get; set; } = "";

        public string GTIN13 { get; set; } = "";

        public string CategoriaProduto { get; set; } = "";

        public int CategoriaProdutoId { get; set; }

        public decimal ValorUnitario { get; set; }

        public bool EmEstoque { get; set; }
    }
}
