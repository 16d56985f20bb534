namespace CalsaLor.Admin.Models;

/// <summary>
/// Shop offered in the participation dialog's search.
/// </summary>
public class EmpresaParticipacaoEmpresaDto
{
    public int Id { get; set; }

    public string NomeFantasia { get; set; } = "";

    public string RazaoSocial { get; set; } = "";
}
