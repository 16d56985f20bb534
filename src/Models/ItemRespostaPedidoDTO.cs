/*
 * One priced answer line, giving both the unit value and the line total.
 */
namespace CalsaLor.Admin.Models;

public class ItemRespostaPedidoDto
{
    public string Produto { get; set; } = "";

    public int Quantidade { get; set; }

    public decimal ValorUnitario { get; set; }

    public decimal ValorTotalItem { get; set; }

    public string Observacao { get; set; } = "";
}
