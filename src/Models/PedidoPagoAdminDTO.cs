/*
 * Ties a reply id and an order id to the customer and the shop, each as id plus name, with one
 * total value.
 */
namespace CalsaLor.Admin.Models;

/// <summary>
/// Row of the paid-orders report.
/// </summary>
public class PedidoPagoAdminDto
{
    public int RespostaPedidoId { get; set; }

    public int PedidoId { get; set; }

    public int ClienteId { get; set; }

    public string NomeCliente { get; set; } = "";

    public int EmpresaId { get; set; }

    public string NomeFantasia { get; set; } = "";

    public decimal ValorTotal { get; set; }
}
