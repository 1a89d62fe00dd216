/*
 * Sets up and checks an electric-pilot navigation controller on top of the generic vehicle
 * controller. The constructor tags the instance with the electric-pilot controller type.
 * ConfigurarAutomaticamente asks the bus for the position sensors of the vehicle's microcontroller
 * and stores the chosen sensor id on the controlled device. ChecarConfiguracao later resolves that
 * stored id, trying the plain sensor query before the precise one, and outside mock mode also
 * requires a second component id. The lifecycle and position-change hooks only hand off to the
 * base class.
 */
using System.Threading;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;

/// <summary>
/// Declares no fields; DispositivoControlando, Bus, Solicitante and Mock, which its methods read,
/// are inherited.
/// </summary>
public class ControladorVeiculoPilotoEletrico : ModeloControladorVeiculoGenerico
{
    public ControladorVeiculoPilotoEletrico
    (
        Bus bus,
        SynchronizationContext synchronizationContext,
        ControlLinhasVeiculo controlLinhas, 
        ControlBoraduraVeiculo controlBordadura, 
        ControlRealinhar controlRealinhar, 
        ControlBandeira controlBandeira,
        ControlCheckpoint? controlCheckpoint = null
    ) : base
    (
        bus,
        synchronizationContext,
        controlLinhas,
        controlBordadura,
        controlRealinhar,
        controlBandeira,
        controlCheckpoint
    )
    {
        // Sets the inherited type id from the electric-pilot enum value, the same value the
        // factory maps to this class.
        IdentidadeTipoControlador = ServicoTipoControladorNavegacao.TipoControlador(
            IdentidadeTipoControladorNavegacao.NavegacaoPilotoEletrico);
    }

    /// <summary>
    /// Returns true only when a controlled device exists, its position sensor id is set and
    /// resolves over the bus, and, outside mock mode, its ComponenteTeorico1 id is set; the first
    /// failing step returns false with no further queries.
    /// </summary>
    public override async Task<bool> ChecarConfiguracao(CancellationToken cancellationToken = default)
    {
        if (DispositivoControlando == null)
            return false;

        if (DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente is null)
            return false;

        {
            // Looks the stored id up as a plain position sensor first; a miss is not final,
            // because ConfigurarAutomaticamente may have stored the id of a precise sensor
            // instead.
            var query = new ObterSensorPosicao(Solicitante, DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente, true, true);
            var resultado = await Bus.Send(query, cancellationToken).WithSync();
            if (!resultado.TryGetValue(out _, out _))
            {
                // This fallback query is keyed by the device's own id rather than Solicitante;
                // only when it also misses is the configuration rejected.
                var queryPreciso = new ObterSensorPosicaoPreciso(DispositivoControlando.Identidade.IdentidadeDispositivo, 
                    DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente, true, true);
                var resultadoPreciso = await Bus.Send(queryPreciso, cancellationToken).NoSync();
                if (!resultadoPreciso.TryGetValue(out _, out _))
                    return false;
            }
        }

        // In mock mode the check ends here, so the ComponenteTeorico1 requirement below applies
        // only to a real vehicle.
        if (Mock)
            return true;

        {
            if (DispositivoControlando.ComponenteTeorico1.IdentidadeComponente is null)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Picks the first plain position sensor of the vehicle's microcontroller, or else its first
    /// precise sensor, and stores its id as the position sensor. Returns false when there is no
    /// vehicle or neither query returns a sensor.
    /// </summary>
    public override async Task<bool> ConfigurarAutomaticamente(CancellationToken cancellationToken = default)
    {
        if (DispositivoControlando == null)
            return false;

        // Obter o identificador do microcontrolador...
        var identidadeMicrocontrolador = await ServicoSessaoDeTrabalho.ObterMicrocontrolador(
            Bus, Solicitante, DispositivoControlando.IdentidadeEletronica, cancellationToken).WithSync();
        {
            var query = new ObterTodosSensoresPosicao(Solicitante, identidadeMicrocontrolador);
            var resultado = await Bus.Send(query, cancellationToken).WithSync();
            // An empty array counts as a miss, so a microcontroller with zero plain sensors falls
            // back to the precise list; with two plain sensors, the first one's id is stored and
            // the precise query is never sent.
            if (!resultado.TryGetValue(out SensorPosicao[]? sensoresPosicao, out _) || sensoresPosicao.Length == 0)
            {
                var queryPreciso = new ObterTodosSensoresPosicaoPreciso(Solicitante, identidadeMicrocontrolador);
                var resultadoPreciso = await Bus.Send(queryPreciso, cancellationToken).WithSync();
                if (!resultadoPreciso.TryGetValue(out SensorPosicaoPreciso[]? sensoresPosicaoPreciso, out _) || sensoresPosicaoPreciso.Length == 0)
                    return false;
                // Overwrites any id already stored; this is the id ChecarConfiguracao resolves
                // later, so running this first lets that check pass its sensor step.
                DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente = sensoresPosicaoPreciso[0].Identidade;
            }
            else
            {
                DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente = sensoresPosicao[0].Identidade;
            }
        }

        if (Mock)
        {
            return true;
        }

        return true;
    }

    protected override async Task ControladorInicializado(CancellationToken cancellationToken)
    {
        // Adds nothing to the base start-up; awaiting keeps the base's completion and exceptions
        // inside this task.
        await base.ControladorInicializado(cancellationToken).WithSync();
    }

    protected override async Task ControladorFinalizado(CancellationToken cancellationToken)
    {
        await base.ControladorFinalizado(cancellationToken).WithSync();
    }

    /// <summary>
    /// Starts the base position-change handling and returns an already completed task, so a caller
    /// awaiting this does not wait for the base work to finish.
    /// </summary>
    protected override Task TrocouPosicao(CancellationToken cancellationToken)
    {
        base.TrocouPosicao(cancellationToken).NoSync();
        return Task.CompletedTask;
    }


}
