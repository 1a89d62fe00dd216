// Stand-in for the record store's job data: the job (its AB line) and serialized planning blobs.
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;

public sealed record IdentidadeTrabalho(Guid Valor)
{
    public IdentidadeTrabalho() : this(Guid.NewGuid()) { }
}

public class Trabalho(IdentidadeTrabalho identidade)
{
    public IdentidadeTrabalho Identidade { get; } = identidade;

    public GeoPolyLine2D? LinhaAB { get; set; }
}

public class InformacaoSerializada(byte[] data)
{
    /// <summary>Empty data = nothing stored.</summary>
    public InformacaoSerializada() : this([]) { }

    public byte[] Data { get; } = data;
}
