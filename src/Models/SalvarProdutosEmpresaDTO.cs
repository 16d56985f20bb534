/*
 * Shapes for a company's product screen. ProdutoService.ObterProdutos reads
 * ProdutosEmpresaTelaDto, with full product rows and the in-stock-only flag. ProdutoService.Salvar
 * posts SalvarProdutosEmpresaDto, whose rows keep only the product id, the stock flag and the
 * price.
 */
using System.Collections.Generic;

namespace CalsaLor.Admin.Models
{
    public class ProdutosEmpresaTelaDto
    {
        public List<ProdutoEmpresaDto> Produtos { get; set; }
            = new();

        public bool ReceberSomentePedidosComProdutosEmEstoque { get; set; }
    }

    public class ProdutoEmpresaSalvarDto
    {
        public int ProdutoId { get; set; }

        public bool EmEstoque { get; set; }

        public decimal ValorUnitario { get; set; }
    }

    public class SalvarProdutosEmpresaDto
    {
        public int EmpresaId { get; set; }

        public bool ReceberSomentePedidosComProdutosEmEstoque { get; set; }

        public List<ProdutoEmpresaSalvarDto> Produtos { get; set; }
            = new();
    }
}
