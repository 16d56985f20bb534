namespace CalsaLor.Admin.Models;

/// <summary>
/// Shop row of the staff list; Status is 1 Pendente, 2 Aprovada, 3 Rejeitada, 4 Bloqueada.
/// </summary>
public class EmpresaDto
{
    public int Id { get; set; }

    public string NomeFantasia { get; set; } = "";

    public string Bairro { get; set; } = "";

    public string Cidade { get; set; } = "";

    public string UF { get; set; } = "";

    public int Status { get; set; }

    public int Regiao { get; set; }
}
