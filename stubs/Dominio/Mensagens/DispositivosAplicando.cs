// Stand-in for the record store's implement (applying device) data.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;

public sealed record IdentidadeDispositivoAplicando(IdentidadeDispositivo IdentidadeDispositivo);

public class DispositivoAplicando(IdentidadeDispositivoAplicando identidade)
{
    public IdentidadeDispositivoAplicando Identidade { get; } = identidade;

    /// <summary>Sensor limits of the implement (speed, distance to line).</summary>
    public ColecaoMetaSensor ColecaoMetaSensor { get; set; } = new();
}
