/*
 * One requested order line: product name, quantity and free-text note.
 */
namespace CalsaLor.Admin.Models;

public class ItemPedidoDto
{
    public string Produto { get; set; } = "";

    public int Quantidade { get; set; }

    public string Observacao { get; set; } = "";
}
