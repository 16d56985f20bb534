/*
 * Plain address fields with a Principal flag; each string defaults to an empty string, so an unset
 * field is never null.
 */
namespace CalsaLor.Admin.Models;

/// <summary>
/// One saved address of a customer.
/// </summary>
public class EnderecoClienteDto
{
    public string Nome { get; set; } = "";

    public bool Principal { get; set; }

    public string Rua { get; set; } = "";

    public string Numero { get; set; } = "";

    public string Bairro { get; set; } = "";

    public string Cidade { get; set; } = "";

    public string Estado { get; set; } = "";

    public string CEP { get; set; } = "";
}
