/*
 * Courier details sent when an order leaves; TipoVeiculo is numeric here, unlike PedidoDto's text
 * field.
 */
namespace CalsaLor.Admin.Models
{
    public class SaiuParaEntregaDto
    {
        public int TipoVeiculo { get; set; }

        public string NomeEntregador { get; set; } = "";

        public string Placa { get; set; } = "";
    }
}
