namespace CalsaLor.Admin.Models;

/// <summary>
/// Ready-made message a shop can insert into its reply notes.
/// </summary>
public class EmpresaMensagemDto
{
    public int Codigo { get; set; }

    public string Tipo { get; set; } = "";

    public string Mensagem { get; set; } = "";
}
