/*
 * Request body that PedidosService.ResponderPedido posts to answer an order. It carries the
 * company's price, delivery fee, delivery time, pickup option, payment link and per-item lines.
 */
namespace CalsaLor.Admin.Models
{
    public class EnviarRespostaPedidoDto
    {
        public int PedidoId { get; set; }

        public int EmpresaId { get; set; }

        public decimal ValorTotal { get; set; }

        public decimal TaxaEntrega { get; set; }

        public int PrazoEntregaMinutos { get; set; }

        public bool AceitaRetirada { get; set; }

        public string LinkPagamento { get; set; } = "";

        public string Observacao { get; set; } = "";

        public List<EnviarRespostaPedidoItemDto> Itens { get; set; } = new();
    }
}
