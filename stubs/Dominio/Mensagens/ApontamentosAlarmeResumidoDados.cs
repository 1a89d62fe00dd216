// Stand-in for the record store's summary alarm records (flags, checkpoints, alarms of a work session).
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Mathematics.Model.Dimensions.Time;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.TimeDate;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;

public sealed record IdentidadeAlarme(int Valor);

public sealed record IdentidadeApontamentoAlarmeResumido(IdentidadeDispositivoAplicando IdentidadeDispositivoAplicando,
    IdentidadeAlarme IdentidadeAlarme, CoarseSolribexEpochDateTime DataHora);

public class ApontamentoAlarmeResumido(IdentidadeApontamentoAlarmeResumido identidade, IdentidadeSessaoDeTrabalho identidadeSessaoDeTrabalho,
    Position2D geometria, Second duracao, float valor)
{
    public IdentidadeApontamentoAlarmeResumido Identidade { get; } = identidade;

    public IdentidadeSessaoDeTrabalho IdentidadeSessaoDeTrabalho { get; } = identidadeSessaoDeTrabalho;

    public Position2D Geometria { get; } = geometria;

    public Second Duracao { get; set; } = duracao;

    public float Valor { get; set; } = valor;
}

public enum AvisosApontamentoAlarmeResumido { Sucesso, Nenhum = Sucesso, NaoEncontrado }
