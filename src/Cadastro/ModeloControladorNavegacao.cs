/*
 * Extends the generic controller model for navigation. It seeds the controller configuration and
 * shows the line-distance layer with a fixed legend on the map. On each position change it copies
 * the controller's speed into every section sensor and appends the sensor set to the line while
 * working. It then rebuilds the area, time and yield indicators from the work session. Whenever
 * the electronic configuration changes, it opens, counts or closes a communication alarm record,
 * and any failed save goes through ErroBancoDado to open or count a second alarm.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersImutaveis;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Alarmes;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Indicadores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.Sensores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioOperacao.ApontamentosAlarmeResumido;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;
using Solribex.Mathematics.Model.Dimensions;
using Solribex.Mathematics.Model.Dimensions.Area;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Dimensions.Time;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;

public abstract class ModeloControladorNavegacao : ModeloControladorGenerico<MetasSensorNavegacao, MetasAlarmeNavegacao, MetasIndicadorNavegacao, MediaSensorNavegacao, MediaAlarmeNavegacao,
    MediaIndicadorNavegacao, ParametroTipoAplicacaoNavegacao, IndicadoresNavegacao, SensoresNavegacao>
{

    /// <summary>
    /// Starts at 1 km/h and keeps that value until the setter assigns one read from a position
    /// sensor.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private KilometrePerHour velocidadeMinima = new KilometrePerHour(1.0f);

    protected ModeloControladorNavegacao(Bus bus, SynchronizationContext synchronizationContext) : base(bus, synchronizationContext)
    {
        // Navigation defaults: launching may start with no distance travelled and no waiting time,
        // but needs at least 0.5 km/h. Automatic cut stays on, even while the machine is stopped.
        Configuracao = new ConfiguracaoControlador(intervaloMinimoHorimetroParaIniciarLancamento: new Minute(1.0f), tempoMinimoMobilidadeParaParadaTrabalhando: new Second(2.0f),
            iniciaINdependenteHorimetro: false,
            percentualPatinamentoLimite: new Percent(99.0f), distanciaMinimaParaIniciarLancamento: new Metre(0.0),
            tempoEsperaParaIniciarLancamento: new Millisecond(0.0f),
            velocidadeMinimaParaIniciarLancamento: new KilometrePerHour(0.5f), corteAutomatico: true, aceitaCorteAutomaticoCasoParado: true,
            desaceleracaoAntecipada: false, setarAlturaMaximaEngataAoTrabalho: false, iniciaNegativoLadoOpostoTabela: false, percentualLimiteParaTabela: 3.0f);
    }
    /// <summary>
    /// Assumes the identity held by the generic base is a navigation controller identity and
    /// exposes it with that type.
    /// </summary>
    public IdentidadeTipoControladorNavegacao Identidade
    {
        get { return (IdentidadeTipoControladorNavegacao)IdentidadeTipoControlador.Valor; }
    }
    protected KilometrePerHour VelocidadeMinima
    {
        get { return velocidadeMinima; }
        set
        {
            // The equality guard keeps PropertyChanged from firing when the same speed is assigned
            // again.
            if (velocidadeMinima == value)
                return;
            velocidadeMinima = value;
            RaisePropertyChanged(nameof(VelocidadeMinima));
        }
    }

    /// <summary>
    /// The layer must be switched first, because the legend message targets LayerContinua, which
    /// the switch sets to the line-distance sensor.
    /// </summary>
    protected override async Task InicializarMapaEspecifico(Solribex.Mapa.Mensagens.Mapas.Dados.IdentidadeMapa mapaIdentidade, CancellationToken cancellationToken)
    {
        await this.TrocarLayerContinua(mapaIdentidade, FabricaIdentidadeSensorNavegacao.DistanciaLinha, cancellationToken).WithSync();

        // A fixed legend gives the continuous layer one colour and one matching paint, whatever
        // the values.
        await Bus.Send(new AlterarLegendaImutavel(LayerContinua,
                        new LegendaFixa(new Color(150, 118, 253, 158), new Paint(0, new Color(0,  118,  253,  158), true))), cancellationToken).WithSync();
    }
    protected override Task FinalizarMapaEspecifico(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
    protected override Task ControladorFinalizado(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
    protected override Task Controlando()
    {
        return Task.CompletedTask;
    }
    /// <summary>
    /// The work session must exist, because the time indicators below read all their intervals from
    /// it.
    /// </summary>
    protected override async Task TrocouPosicao(CancellationToken cancellationToken)
    {
        Requires.NotNull(SessaoDeTrabalho, nameof(SessaoDeTrabalho));
        // The base handling is awaited before the loop reads StatusControladorEditavel and the
        // section sensors.
        await base.TrocouPosicao(cancellationToken).WithSync();
        // Assumes SensoresSecaoEditavel holds at least one entry per section of the controlled
        // device.
        for (int i = 0; i < DispositivoControlando.Secoes.Count; i++)
        {

            // Each section receives the controller's current linear and angular speed.
            this.SensoresSecaoEditavel[i].Velocidade = StatusControladorEditavel.SensorPosicao.Velocidade.Value;
            this.SensoresSecaoEditavel[i].VelocidadeAngular = (float)StatusControladorEditavel.VelocidadeAngular.Value;
            // The aggregate sensors are overwritten on every pass, so after the loop they hold the
            // last section's values. While the status is on, the line gets one entry per section.
            SensoresEditavel.DistanciaLinha.Atualizar(SensoresSecaoEditavel[i].DistanciaLinha.Value, StatusControlador.Status);
            SensoresEditavel.Velocidade.Atualizar(SensoresSecaoEditavel[i].Velocidade.Value, StatusControlador.Status);
            SensoresEditavel.VelocidadeAngular.Atualizar(SensoresSecaoEditavel[i].VelocidadeAngular.Value, StatusControlador.Status);
            if (StatusControladorEditavel.Status)
                this.SensoresEditavelLinha.AdicionarValor(SensoresEditavel);
        }
        // Area only accumulates while the controller status is on. Positions reported while it is
        // off add nothing.
        if (StatusControlador.Status)
        {
            Indicadores.AreaTrabalhada += (float)StatusControlador.Area.ToHectare().Value;
        }
        // Each time nests the previous one: translado adds transit during work to worked time, and
        // produtivo also adds stops during work. Improdutivo sums stops and transit before and
        // after work.
        Indicadores.TempoTrabalhado = SessaoDeTrabalho.TempoTrabalhado.Value;
        Indicadores.TempoTranslado = (SessaoDeTrabalho.TempoTrabalhado+SessaoDeTrabalho.TempoTransladoDuranteTrabalho).Value;
        Indicadores.TempoProdutivo = (SessaoDeTrabalho.TempoTrabalhado+SessaoDeTrabalho.TempoTransladoDuranteTrabalho+SessaoDeTrabalho.TempoParadoDuranteTrabalho).Value;
        Indicadores.TempoImprodutivo = (SessaoDeTrabalho.TempoParadoAntesTrabalho+SessaoDeTrabalho.TempoParadoDepoisTrabalho+SessaoDeTrabalho.TempoTransladoAntesTrabalho+
            SessaoDeTrabalho.TempoTransladoDepoisTrabalho).Value;
        // Each yield is area times 3600 over its time, and 0 when that time is zero so there is no
        // division by zero. With AreaTrabalhada 2 and TempoTrabalhado 7200, the result is
        // 2*3600/7200 = 1.
        Indicadores.RendimentoTrabalhado = Indicadores.TempoTrabalhado > 0 ? (Indicadores.AreaTrabalhada*3600)/Indicadores.TempoTrabalhado : 0;
        Indicadores.RendimentoOperacional = Indicadores.TempoTranslado > 0 ? (Indicadores.AreaTrabalhada*3600)/Indicadores.TempoTranslado : 0;
        Indicadores.RendimentoGerencial = Indicadores.TempoProdutivo > 0 ? (Indicadores.AreaTrabalhada*3600)/Indicadores.TempoProdutivo : 0;
        // The global yield divides by productive plus unproductive time. For the same area, it can
        // never exceed the managerial yield while both times are non-negative.
        Indicadores.RendimentoGlobal = (Indicadores.TempoProdutivo+Indicadores.TempoImprodutivo) > 0 ? (Indicadores.AreaTrabalhada*3600)/(Indicadores.TempoProdutivo+Indicadores.TempoImprodutivo) : 0;

    }

    protected override async Task ConfiguracaoEletronicaControladorAlterada()
    {
        // Only one communication alarm is open at a time; it is found in the in-memory list by its
        // alarm identity.
        ApontamentoAlarmeResumido? alarmeExistente = ApontamentosAlarmeResumido.FirstOrDefault(x => x.Identidade.IdentidadeAlarme == FabricaIdentidadeAlarmeNavegacao.PilotoSemComunicacao);
        // The duration is measured from the alarm's own start time to the current controller time.
        // It is refreshed before either branch saves the record.
        if (alarmeExistente != null)
            alarmeExistente.Duracao = StatusControlador.DataHora - alarmeExistente.Identidade.DataHora;
        // Being configured again closes the open communication alarm. A successful save drops it
        // from the list, so the next loss opens a new record. With no open alarm there is nothing
        // to close.
        if (Configurado)
        {
            if (alarmeExistente != null)
            {
                // The record is removed from the list only after the store confirms the update.
                // Otherwise the database error alarm is raised and the record stays open.
                AvisosApontamentoAlarmeResumido result = await ServicoApontamentoAlarmeResumido.Alterar(Bus, DispositivoAplicando.Identidade.IdentidadeDispositivo, alarmeExistente).NoSync();
                
                if (result == AvisosApontamentoAlarmeResumido.Sucesso)
                    ApontamentosAlarmeResumido.Remove(alarmeExistente);
                else
                    await ErroBancoDado().NoSync();
            }
        }        
        else
        {
            // The first loss of configuration creates a new record. It starts at the current time
            // and position with zero duration and a count of zero.
            if (alarmeExistente == null)
            {
                IdentidadeApontamentoAlarmeResumido identidade =
                                      new IdentidadeApontamentoAlarmeResumido(DispositivoAplicando.Identidade, FabricaIdentidadeAlarmeNavegacao.PilotoSemComunicacao, StatusControlador.DataHora);
                ApontamentoAlarmeResumido apontamentoAlarmeResumido = new ApontamentoAlarmeResumido(identidade, SessaoDeTrabalho.Identidade, StatusControlador.SensorPosicao.Posicao, new Second(0), 0);
                // The record joins the list only after it is stored, so a failed save leaves no
                // open alarm. The next call will try to create it again.
                AvisosApontamentoAlarmeResumido result = await ServicoApontamentoAlarmeResumido.Cadastrar(Bus, DispositivoAplicando.Identidade.IdentidadeDispositivo, apontamentoAlarmeResumido).NoSync();
                if (result == AvisosApontamentoAlarmeResumido.Sucesso)
                    ApontamentosAlarmeResumido.Add(apontamentoAlarmeResumido);
                else
                    await ErroBancoDado().NoSync();
            }
            else
            {
                // While still unconfigured with an alarm already open, the repeat count is raised
                // and saved.
                alarmeExistente.Valor++;
                // The record stays in the list after the count is raised. On success the same
                // object is removed and added back.
                AvisosApontamentoAlarmeResumido result = await ServicoApontamentoAlarmeResumido.Alterar(Bus, DispositivoAplicando.Identidade.IdentidadeDispositivo, alarmeExistente).NoSync();
                if (result == AvisosApontamentoAlarmeResumido.Sucesso)
                {
                    ApontamentosAlarmeResumido.Remove(alarmeExistente);
                    ApontamentosAlarmeResumido.Add(alarmeExistente);
                }
                else
                {
                    await ErroBancoDado().NoSync();
                }
            }
        }
    }
    /// <summary>
    /// Applies the same open-or-count pattern to the database error alarm. An open one gets its
    /// count raised and its duration refreshed before it is saved. Otherwise a new one starts with
    /// zero duration and zero count.
    /// </summary>
    protected async Task ErroBancoDado()
    {
        ApontamentoAlarmeResumido? alarmeExistente = ApontamentosAlarmeResumido.FirstOrDefault(x => x.Identidade.IdentidadeAlarme == FabricaIdentidadeAlarmeNavegacao.ErroPiloto);
        if (alarmeExistente != null)
        {
            alarmeExistente.Valor++;
            alarmeExistente.Duracao = StatusControlador.DataHora - alarmeExistente.Identidade.DataHora;
            // The result of this save is only compared; no further error alarm is raised here, so
            // a failing store cannot start a loop of error records.
            AvisosApontamentoAlarmeResumido result = await ServicoApontamentoAlarmeResumido.Alterar(Bus, DispositivoAplicando.Identidade.IdentidadeDispositivo, alarmeExistente).NoSync();
            if (result != AvisosApontamentoAlarmeResumido.Sucesso)
            {
                ApontamentosAlarmeResumido.Remove(alarmeExistente);
                ApontamentosAlarmeResumido.Add(alarmeExistente);
            }
        }
        else
        {
            IdentidadeApontamentoAlarmeResumido identidade =
                  new IdentidadeApontamentoAlarmeResumido(DispositivoAplicando.Identidade, FabricaIdentidadeAlarmeNavegacao.ErroPiloto, StatusControlador.DataHora);
            // The new record takes its start time from the controller status and its position from
            // the position sensor, like the communication alarm.
            ApontamentoAlarmeResumido apontamentoAlarmeResumido = new ApontamentoAlarmeResumido(identidade, SessaoDeTrabalho.Identidade, StatusControlador.SensorPosicao.Posicao, new Second(0), 0);

            AvisosApontamentoAlarmeResumido result = await ServicoApontamentoAlarmeResumido.Cadastrar(Bus, DispositivoAplicando.Identidade.IdentidadeDispositivo, apontamentoAlarmeResumido).NoSync();

            if (result == AvisosApontamentoAlarmeResumido.Sucesso)
            {
                ApontamentosAlarmeResumido.Add(apontamentoAlarmeResumido);
            }
            else
            {
                ApontamentosAlarmeResumido.Remove(apontamentoAlarmeResumido);
                ApontamentosAlarmeResumido.Add(apontamentoAlarmeResumido);
            }

        }
    }
    /// <summary>
    /// Reads the minimum speed from the controlled device's theoretical position sensor component.
    /// If that sensor cannot be read, it asks the precise variant of the same component. If both
    /// fail, it returns and VelocidadeMinima keeps its previous value.
    /// </summary>
    private async Task ObterVelocidadeMinima(CancellationToken cancellationToken)
    {
        var solicitante = DispositivoControlando.Identidade.IdentidadeDispositivo;
        // The request names the controlled device as the requester and passes two true flags, both
        // kept identical in the fallback request.
        Result<SensorPosicao, AvisosSensorPosicao> resultadoSensorPosicao = await Bus
                   .Send(new ObterSensorPosicao(solicitante, DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente, true, true), cancellationToken).NoSync();
        if (!resultadoSensorPosicao.TryGetValue(out SensorPosicao? sensorPosicao, out AvisosSensorPosicao avisosSensorPosicao))
        {
            Result<SensorPosicaoPreciso, AvisosSensorPosicaoPreciso> resultadoSensorPosicaoPreciso = await Bus
                   .Send(new ObterSensorPosicaoPreciso(solicitante, DispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente, true, true), cancellationToken).NoSync();
            if (!resultadoSensorPosicaoPreciso.TryGetValue(out SensorPosicaoPreciso? sensorPosicaoPreciso, out AvisosSensorPosicaoPreciso avisosSensorPosicaoPreciso))
                return;
            // This branch only runs when the basic sensor read failed, so the precise sensor's
            // configuration supplies the speed.
            VelocidadeMinima = sensorPosicaoPreciso.Configuracao.VelocidadeMinima;
        }
        else
        {
            VelocidadeMinima = sensorPosicao.Configuracao.VelocidadeMinima;
        }
    }
}
