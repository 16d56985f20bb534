namespace CalsaLor.Admin.Models;

/// <summary>
/// Customer row of the staff list.
/// </summary>
public class ClienteDto
{
    public int Id { get; set; }

    public string Nome { get; set; } = "";

    public string WhatsApp { get; set; } = "";

    public string Email { get; set; } = "";

    public int QuantidadeEnderecos { get; set; }

    public DateTime DataCadastro { get; set; }

    public bool Ativo { get; set; }
}
