namespace CalsaLor.Admin.Models;

/// <summary>
/// Item asked by the customer, with the shop's suggested unit price for the reply screen.
/// </summary>
public class PedidoRespostaTelaItemDto
{
    public int ProdutoId { get; set; }

    public string Produto { get; set; } = "";

    public int Quantidade { get; set; }

    public decimal ValorUnitario { get; set; }

    public string Observacao { get; set; } = "";
}
