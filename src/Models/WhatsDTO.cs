namespace CalsaLor.Admin.Models;

/// <summary>
/// WhatsApp contact of a shop; Id 0 marks a contact not yet saved.
/// </summary>
public class WhatsDto
{
    public int Id { get; set; }

    public int EmpresaId { get; set; }

    public string Nome { get; set; } = "";

    public string WhatsApp { get; set; } = "";
}
