namespace CalsaLor.Admin.Models;

/// <summary>
/// Bank account of a shop; Codigo 0 marks an account not yet saved.
/// </summary>
public class EmpresaBancoDto
{
    public int Codigo { get; set; }

    public int CodigoDaEmpresa { get; set; }

    public int CodigoDoBanco { get; set; }

    public string Agencia { get; set; } = "";

    public string Conta { get; set; } = "";

    public string DV { get; set; } = "";

    public string? AccountID { get; set; }

    public bool Ativo { get; set; }
}
