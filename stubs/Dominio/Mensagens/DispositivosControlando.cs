// Stand-in for the record store's vehicle (controlling device) data: sections, electronics, component slots.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;

public sealed record IdentidadeDispositivoControlando(IdentidadeDispositivo IdentidadeDispositivo);

public sealed record IdentidadeEletronica(Guid Valor)
{
    public IdentidadeEletronica() : this(Guid.NewGuid()) { }
}

public class Secao(Metre largura)
{
    public Metre Largura { get; } = largura;
}

public class DispositivoControlando(IdentidadeDispositivoControlando identidade, IdentidadeEletronica identidadeEletronica,
    IReadOnlyList<Secao> secoes, ComponenteTeorico componenteTeoricoSensorPosicao, ComponenteTeorico componenteTeorico1)
{
    public IdentidadeDispositivoControlando Identidade { get; } = identidade;

    public IdentidadeEletronica IdentidadeEletronica { get; } = identidadeEletronica;

    public IReadOnlyList<Secao> Secoes { get; } = secoes;

    /// <summary>Slot of the position sensor (plain or precise).</summary>
    public ComponenteTeorico ComponenteTeoricoSensorPosicao { get; } = componenteTeoricoSensorPosicao;

    /// <summary>Slot of the second component (the pilot); not required in simulation.</summary>
    public ComponenteTeorico ComponenteTeorico1 { get; } = componenteTeorico1;
}
