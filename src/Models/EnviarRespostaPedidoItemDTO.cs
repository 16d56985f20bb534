namespace CalsaLor.Admin.Models;

/// <summary>
/// One priced item of the reply a shop sends.
/// </summary>
public class EnviarRespostaPedidoItemDto
{
    public int ProdutoId { get; set; }

    public int Quantidade { get; set; }

    public decimal ValorUnitario { get; set; }

    public string Observacao { get; set; } = "";
}
