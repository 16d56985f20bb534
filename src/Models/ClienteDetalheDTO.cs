namespace CalsaLor.Admin.Models;

/// <summary>
/// Customer record for details and editing; an empty NovaSenha keeps the current password.
/// </summary>
public class ClienteDetalheDto
{
    public int Id { get; set; }

    public string Nome { get; set; } = "";

    public string WhatsApp { get; set; } = "";

    public string Email { get; set; } = "";

    public DateTime DataCadastro { get; set; }

    public bool Ativo { get; set; }

    public string NovaSenha { get; set; } = "";
}
