// Stand-in for the record store's sensor limits: min/max per sensor identity.
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores;

namespace Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;

public class MetaSensor
{
    public float Maximo { get; set; }

    public float Minimo { get; set; }
}

public class ColecaoMetaSensor
{
    public Dictionary<IdentidadeSensor, MetaSensor> Metas { get; } = new();
}
