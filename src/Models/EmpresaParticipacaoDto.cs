/*
 * Holds how a company takes part in payments: bank code, a split flag, and a participation type
 * with a fixed or percentage value. The bank code, split and type start from preset values, so an
 * object that is never filled still sends them.
 */
namespace CalsaLor.Admin.Models
{
    public class EmpresaParticipacaoDto
    {
        public int Id { get; set; }

        public int IdDaEmpresa { get; set; }

        public int CodigoDoBanco { get; set; } = 290;

        public string Split { get; set; } = "NAO";

        public string TipoParticipacao {
            get; set; } = "ValorFixo";

        public decimal ValorFixo {
            get; set; }

        public decimal ValorPercentual {
            get; set; }
    }
}
