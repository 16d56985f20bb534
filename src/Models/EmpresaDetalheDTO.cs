namespace CalsaLor.Admin.Models;

/// <summary>
/// Full shop record for details and editing; Senha goes out only when a new password is typed.
/// </summary>
public class EmpresaDetalheDto
{
    public int Id { get; set; }

    public DateTime DataCadastro { get; set; }

    public string TipoDePessoa { get; set; } = "";

    public string RazaoSocial { get; set; } = "";

    public string NomeFantasia { get; set; } = "";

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

    public int Regiao { get; set; }

    public string Senha { get; set; } = "";

    public string Email { get; set; } = "";

    public string Responsavel { get; set; } = "";

    public string WhatsApp { get; set; } = "";

    public string Observacao { get; set; } = "";

    /// <summary>
    /// 0 Somente Retirada, 1 Somente Entrega, 2 Retirada e Entrega; null when never chosen.
    /// </summary>
    public int? RetiradaEntrega { get; set; }

    public decimal TaxaEntrega { get; set; }

    public int CodigoDaRede { get; set; }

    public int Status { get; set; }

    /// <summary>
    /// 1 Administrador, 2 Conveniência.
    /// </summary>
    public int Role { get; set; }

    public bool Ativo { get; set; }
}
