// Stand-in data of the platform's API: read once from dados.json and then kept, and changed, in
// memory. The shapes follow the panel's DTOs; the extra fields are what the API keeps to itself.
using System.Text.Json;

namespace ApiSimulada;

public class Dados
{
    public List<Empresa> Empresas { get; set; } = new();
    public List<Categoria> Categorias { get; set; } = new();
    public List<Produto> Produtos { get; set; } = new();
    public List<PrecoEmpresa> Precos { get; set; } = new();
    public List<Cliente> Clientes { get; set; } = new();
    public List<Pedido> Pedidos { get; set; } = new();
    public List<MensagemPronta> Mensagens { get; set; } = new();
    public List<Participacao> Participacoes { get; set; } = new();
    public List<Banco> Bancos { get; set; } = new();
    public List<Whats> Whats { get; set; } = new();
    public List<Dica> Dicas { get; set; } = new();
    public List<Cep> Ceps { get; set; } = new();

    /// <summary>
    /// Uploaded product photos by product id.
    /// </summary>
    public Dictionary<int, byte[]> Fotos { get; } = new();

    public static Dados Carregar(string caminho) =>
        JsonSerializer.Deserialize<Dados>(File.ReadAllText(caminho), JsonSerializerOptions.Web)!;

    public static int ProximoId<T>(IEnumerable<T> lista, Func<T, int> id) =>
        lista.Select(id).DefaultIfEmpty(0).Max() + 1;
}

public record Empresa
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
    public int? RetiradaEntrega { get; set; }
    public decimal TaxaEntrega { get; set; }
    public int CodigoDaRede { get; set; }
    public int Status { get; set; }
    public int Role { get; set; }
    public bool Ativo { get; set; }
    public bool ReceberSomentePedidosComProdutosEmEstoque { get; set; }
}

public record Categoria(int Id, string Nome);

public record Produto
{
    public int Id { get; set; }
    public string Nome { get; set; } = "";
    public string GTIN13 { get; set; } = "";
    public int CategoriaProdutoId { get; set; }
    public bool Ativo { get; set; }
    public string Foto { get; set; } = "";
}

public record PrecoEmpresa
{
    public int EmpresaId { get; set; }
    public int ProdutoId { get; set; }
    public decimal ValorUnitario { get; set; }
    public bool EmEstoque { get; set; }
}

public record Cliente
{
    public int Id { get; set; }
    public string Nome { get; set; } = "";
    public string WhatsApp { get; set; } = "";
    public string Email { get; set; } = "";
    public DateTime DataCadastro { get; set; }
    public bool Ativo { get; set; }
    public string Senha { get; set; } = "";
    public List<Endereco> Enderecos { get; set; } = new();
}

public record Endereco(string Nome, bool Principal, string Rua, string Numero, string Bairro, string Cidade, string Estado, string CEP);

/// <summary>
/// An order offered to the shops in EmpresasOfertadas. RespostaAceitaId is the proposal the
/// customer accepted and paid (set in the seed data: the customer app is not part of this
/// program); from then on Status belongs to the shop that sent it.
/// </summary>
public record Pedido
{
    public int Id { get; set; }
    public int ClienteId { get; set; }
    public DateTime CriadoEm { get; set; }
    public decimal DistanciaKm { get; set; }
    public int PrazoSugerido { get; set; }
    public string Observacao { get; set; } = "";
    public List<int> EmpresasOfertadas { get; set; } = new();
    public List<ItemPedido> Itens { get; set; } = new();
    public List<Resposta> Respostas { get; set; } = new();
    public int? RespostaAceitaId { get; set; }
    public string Status { get; set; } = "";
    public string NomeEntregador { get; set; } = "";
    public string TipoVeiculo { get; set; } = "";
    public string Placa { get; set; } = "";
}

public record ItemPedido(int ProdutoId, int Quantidade, string Observacao);

public record Resposta
{
    public int Id { get; set; }
    public int PedidoId { get; set; }
    public int EmpresaId { get; set; }
    public decimal ValorTotal { get; set; }
    public decimal TaxaEntrega { get; set; }
    public int PrazoEntregaMinutos { get; set; }
    public bool AceitaRetirada { get; set; }
    public string LinkPagamento { get; set; } = "";
    public string Observacao { get; set; } = "";
    public List<ItemResposta> Itens { get; set; } = new();
}

public record ItemResposta(int ProdutoId, int Quantidade, decimal ValorUnitario, string Observacao);

public record MensagemPronta(int Codigo, string Tipo, string Mensagem);

public record Participacao(int Id, int IdDaEmpresa, int CodigoDoBanco, string Split, string TipoParticipacao, decimal ValorFixo, decimal ValorPercentual);

public record Banco(int Codigo, int CodigoDaEmpresa, int CodigoDoBanco, string Agencia, string Conta, string DV, string? AccountID, bool Ativo);

public record Whats(int Id, int EmpresaId, string Nome, string WhatsApp);

public record Dica(string Titulo, string Texto);

public record Cep(string CEP, string Logradouro, string Bairro, string Localidade, string UF, string Ibge);

/// <summary>
/// Body of PUT /api/clientes/{id}; a non-empty NovaSenha replaces the password.
/// </summary>
public record ClienteAlterado(string Nome, string WhatsApp, string Email, bool Ativo, string? NovaSenha);

/// <summary>
/// Body of PUT /api/Pedidos/{id}/saiu-entrega; TipoVeiculo is the vehicle's number.
/// </summary>
public record SaidaEntrega(int TipoVeiculo, string NomeEntregador, string Placa);

/// <summary>
/// Body of POST /api/Produtos/empresa.
/// </summary>
public record ProdutosSalvos(int EmpresaId, bool ReceberSomentePedidosComProdutosEmEstoque, List<PrecoEmpresa> Produtos);

public record Credenciais(string Email, string Senha);
