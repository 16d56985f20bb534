/*
 * Order summary row returned by PedidosService.ObterPedidosDaEmpresa and
 * ObterPedidosAtivosDaEmpresa. It covers the customer, status, distance, suggested time, total and
 * creation time, plus courier, vehicle and plate text for orders out for delivery.
 */
namespace CalsaLor.Admin.Models
{
    public class PedidoDto
    {
        public int PedidoId { get; set; }

        public string Cliente { get; set; } = "";

        public string Status { get; set; } = "";

        public decimal DistanciaKm { get; set; }

        public int PrazoSugerido { get; set; }

        public string Observacao { get; set; } = "";

        public decimal ValorTotal { get; set; }

        public DateTime CriadoEm { get; set; }
        public string NomeEntregador { get; set; } = "";

        public string TipoVeiculo { get; set; } = "";

        public string Placa { get; set; } = "";
    }
}
