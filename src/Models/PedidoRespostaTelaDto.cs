/*
 * Screen data for answering an order: the distance, a suggested time and delivery fee, and the
 * answer's item lines.
 */
using System.Collections.Generic;

namespace CalsaLor.Admin.Models
{
    public class PedidoRespostaTelaDto
    {
        public int PedidoId { get; set; }

        public decimal DistanciaKm { get; set; }

        public int PrazoSugerido { get; set; }

        public decimal TaxaEntregaSugerida { get; set; }

        public List<PedidoRespostaTelaItemDto> Itens { get; set; } = new();
    }
}
