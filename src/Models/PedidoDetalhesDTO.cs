/*
 * Full order view returned by PedidosService.ObterDetalhesPedido. It holds the customer and
 * address, the money breakdown and the payment link. Two item lists are kept side by side: Itens
 * holds what was asked for, and ItensResposta holds the priced lines of the company's answer.
 */
namespace CalsaLor.Admin.Models;

public class PedidoDetalhesDto
{
    public int PedidoId { get; set; }

    public string Cliente { get; set; } = "";

    public string Telefone { get; set; } = "";

    public string Endereco { get; set; } = "";

    public string Observacoes { get; set; } = "";

    public decimal Subtotal { get; set; }

    public decimal TaxaEntrega { get; set; }

    public decimal ValorTotal { get; set; }

    public int PrazoEntregaMinutos { get; set; }

    public string LinkPagamento { get; set; } = "";

    public List<ItemPedidoDto> Itens { get; set; } = new();

    public List<ItemRespostaPedidoDto> ItensResposta { get; set; } = new();
}
