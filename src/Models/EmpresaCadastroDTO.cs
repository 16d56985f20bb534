/*
 * Carries a shop's sign-up as one flat object of strings plus one number: identity fields, the
 * address split into its parts with the municipality code, and the login e-mail and password.
 * Every string starts as an empty string, so a field left unset is sent as "" and never as null.
 */
namespace CalsaLor.Admin.Models;

/// <summary>
/// Sign-up payload sent by a shop from the public form.
/// </summary>
public class EmpresaCadastroDto
{
    public string RazaoSocial { get; set; } = "";

    public string NomeFantasia { get; set; } = "";

    public string TipoDePessoa { get; set; } = "";

    public string CNPJ { get; set; } = "";

    public string IE { get; set; } = "";

    public string CPF { get; set; } = "";

    public int CodigoDoTipoDeEstabelecimento { get; set; }

    public string CEP { get; set; } = "";

    public string Logradouro { get; set; } = "";

    public string Numero { get; set; } = "";

    public string Complemento { get; set; } = "";

    public string Bairro { get; set; } = "";

    public string Cidade { get; set; } = "";

    public string UF { get; set; } = "";

    public string CodigoDoMunicipio { get; set; } = "";

    public string Senha { get; set; } = "";

    public string Email { get; set; } = "";

    public string Responsavel { get; set; } = "";

    public string WhatsApp { get; set; } = "";

    public string Observacao { get; set; } = "";
}
