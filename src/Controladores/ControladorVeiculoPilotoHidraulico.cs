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
/// Navigation controller for a vehicle steered by a hydraulic autopilot; its checks match the
/// electric autopilot controller, and only the controller type differs.
/// </summary>
public class ControladorVeiculoPilotoHidraulico : ModeloControladorVeiculoGenerico
{
    public ControladorVeiculoPilotoHidraulico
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
        IdentidadeTipoControlador = ServicoTipoControladorNavegacao.TipoControlador(
            IdentidadeTipoControladorNavegacao.NavegacaoPilotoHidraulico);
    }

    /// <summary>
    /// Returns true only when a vehicle is set, its position sensor id is filled, and that id is
    /// found either as a plain or as a precise position sensor. Outside Mock, ComponenteTeorico1
    /// must also be filled.
    /// </summary>
    public override async Task<bool> ChecarConfiguracao(CancellationToken cancellationToken = default)
    {
        if (DispositivoControlando == null)
            return false;

        if (DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente is null)
            return false;

        {
            // The plain sensor is tried first; the precise sensor is queried only when this lookup
            // yields no value.
            var query = new ObterSensorPosicao(Solicitante, DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente, true, true);
            var cst = await Bus.Send(query, cancellationToken).WithSync();
            if (!cst.TryGetValue(out var v, out var a))
            {
                var queryPreciso = new ObterSensorPosicaoPreciso(DispositivoControlando.Identidade.IdentidadeDispositivo, 
                    DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente, true, true);
                var cstPreciso = await Bus.Send(queryPreciso, cancellationToken).NoSync();
                if (!cstPreciso.TryGetValue(out var v2, out var a2))
                    return false;
            }
        }

        // In Mock mode the check stops here, so ComponenteTeorico1 is not required.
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

        // Obter o idenficiador microcontrolador...
        var mcu = await ServicoSessaoDeTrabalho.ObterMicrocontrolador(
            Bus, Solicitante, DispositivoControlando.IdentidadeEletronica, cancellationToken).WithSync();
        {
            var query = new ObterTodosSensoresPosicao(Solicitante, mcu);
            var cst = await Bus.Send(query, cancellationToken).WithSync();
            // A failed query and an empty array are handled alike; both fall through to the
            // precise sensors.
            if (!cst.TryGetValue(out SensorPosicao[]? v, out var a) || v.Length == 0)
            {
                var queryPreciso = new ObterTodosSensoresPosicaoPreciso(Solicitante, mcu);
                var cstPreciso = await Bus.Send(queryPreciso, cancellationToken).WithSync();
                if (!cstPreciso.TryGetValue(out SensorPosicaoPreciso[]? v2, out var a2) || v2.Length == 0)
                    return false;
                // Index 0 is taken as returned by the query; no other choice among several sensors
                // is made.
                DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente = v2[0].Identidade;
            }
            else
            {
                DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente = v[0].Identidade;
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
        await base.ControladorInicializado(cancellationToken).WithSync();
    }

    protected override async Task ControladorFinalizado(CancellationToken cancellationToken)
    {
        await base.ControladorFinalizado(cancellationToken).WithSync();
    }

    protected override Task TrocouPosicao(CancellationToken cancellationToken)
    {
        // The base task is started but not awaited, so this override completes at once and does
        // not wait for the base handling.
        base.TrocouPosicao(cancellationToken).NoSync();
        return Task.CompletedTask;
    }

}
