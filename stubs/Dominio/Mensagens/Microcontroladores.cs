// Stand-in for the embedded electronics' query: the microcontroller of a vehicle's electronics.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores.Dados;

namespace Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores;

public sealed record ObterMicrocontroladorDaEletronica(IdentidadeDispositivo Solicitante, IdentidadeEletronica IdentidadeEletronica)
    : IMessage<Result<IdentidadeMicrocontrolador, AvisosMicrocontrolador>>;

public enum AvisosMicrocontrolador { Sucesso, NaoEncontrado }
