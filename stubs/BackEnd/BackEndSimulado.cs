// Plain stand-in for the terminal's record store and embedded sensors: in-memory tables that answer,
// on the bus, every back-end message the module and the controller base send.
using System.Reflection;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Cadastro.ModeloAplicacao.Cmds;
using Solribex.Maquina.Cadastro.ModeloAplicacao.QueryModelos.Modelos;
using Solribex.Maquina.Cadastro.ModeloAplicacao.VersaoNotificacaoConsultaAos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicaoPreciso.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.ParametrosTipoAplicacao;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.ComponentesTeorico.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Microcontroladores.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.BackEnd;

/// <summary>
/// Records are stored and answered as copies (so in-memory edits count only once saved with an
/// Alterar message); sensors are live objects. An unknown id is answered with a failure.
/// </summary>
public class BackEndSimulado
{
    private static readonly MethodInfo clonar = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic)!;

    private readonly Bus bus;
    private readonly object trava = new();
    private SessaoDoDispositivo? sessao;
    private readonly Dictionary<IdentidadeDispositivo, DispositivoControlando> veiculos = new();
    private readonly Dictionary<IdentidadeDispositivo, DispositivoAplicando> implementos = new();
    private readonly Dictionary<IdentidadeEletronica, IdentidadeMicrocontrolador> microcontroladores = new();
    private readonly List<(IdentidadeMicrocontrolador Mcu, SensorPosicao Sensor)> sensores = [];
    private readonly List<(IdentidadeMicrocontrolador Mcu, SensorPosicaoPreciso Sensor)> sensoresPrecisos = [];
    private readonly List<SessaoDeTrabalho> sessoes = [];
    private readonly Dictionary<IdentidadeTrabalho, Trabalho> trabalhos = new();
    private readonly Dictionary<IdentidadeTrabalhoPorAplicacao, TrabalhoPorAplicacao> trabalhosPorAplicacao = new();
    private readonly Dictionary<(IdentidadeDispositivo, IdentidadeTipoControlador), object> parametros = new();
    private readonly List<ApontamentoAlarmeResumido> apontamentos = [];

    public BackEndSimulado(Bus bus)
    {
        this.bus = bus;

        Responder((ObterSessaoDoDispositivo _) => Achar(sessao, AvisosSessaoDoDispositivo.NaoEncontrado));

        Responder((ObterDispositivoControlando m) => Achar(Copia(veiculos.GetValueOrDefault(m.IdentidadeDispositivo)), AvisosDispositivoControlando.NaoEncontrado));
        Responder((AlterarDispositivoControlando m) => m.DispositivoControlando is not null
            && Substituir(veiculos, m.DispositivoControlando.Identidade.IdentidadeDispositivo, Copia(m.DispositivoControlando)!)
            ? AvisosDispositivoControlando.Sucesso : AvisosDispositivoControlando.NaoEncontrado);
        Responder((ObterDispositivoAplicando m) => Achar(Copia(implementos.GetValueOrDefault(m.IdentidadeDispositivo)), AvisosDispositivoAplicando.NaoEncontrado));
        Responder((AlterarDispositivoAplicando m) => Substituir(implementos, m.DispositivoAplicando.Identidade.IdentidadeDispositivo, Copia(m.DispositivoAplicando))
            ? AvisosDispositivoAplicando.Sucesso : AvisosDispositivoAplicando.NaoEncontrado);
        ResponderParametros<ParametroTipoAplicacaoNavegacao>();

        Responder((ObterMicrocontroladorDaEletronica m) => Achar(microcontroladores.GetValueOrDefault(m.IdentidadeEletronica), AvisosMicrocontrolador.NaoEncontrado));
        Responder((ObterSensorPosicao m) => Achar(sensores.FirstOrDefault(s => s.Sensor.Identidade == m.IdentidadeSensorPosicao).Sensor, AvisosSensorPosicao.NaoEncontrado));
        Responder((ObterSensorPosicaoPreciso m) => Achar(sensoresPrecisos.FirstOrDefault(s => s.Sensor.Identidade == m.IdentidadeSensorPosicaoPreciso).Sensor,
            AvisosSensorPosicaoPreciso.NaoEncontrado));
        Responder((ObterTodosSensoresPosicao m) => m.IdentidadeMicrocontrolador is { } mcu && microcontroladores.ContainsValue(mcu)
            ? Result<SensorPosicao[], AvisosSensorPosicao>.Success(sensores.Where(s => s.Mcu == mcu).Select(s => s.Sensor).ToArray())
            : Result<SensorPosicao[], AvisosSensorPosicao>.Failure(AvisosSensorPosicao.NaoEncontrado));
        Responder((ObterTodosSensoresPosicaoPreciso m) => Result<SensorPosicaoPreciso[], AvisosSensorPosicaoPreciso>.Success(
            sensoresPrecisos.Where(s => m.IdentidadeMicrocontrolador is null || s.Mcu == m.IdentidadeMicrocontrolador).Select(s => s.Sensor).ToArray()));

        Responder((SensorPosicaoPrecisoGet m) => ConfiguracaoDoComponente(m.IdentidadeComponente, true) is { } c
            ? OperationResult<SensorPosicaoPrecisoModelo>.Success(new(c.PosicaoPrecisa))
            : OperationResult<SensorPosicaoPrecisoModelo>.Failure(SemSensor));
        Responder((AlterarComponenteSensorPosicaoPreciso m) => ConfiguracaoDoComponente(m.IdentidadeComponente, true) is { } c
            ? OperationResult<VersaoNotificacao>.Success(new(() => { lock (trava) c.Realinhamento = m.Realinhamento; }))
            : OperationResult<VersaoNotificacao>.Failure(SemSensor));
        Responder((SensorPosicaoDesligar m) => Ligar(m.IdentidadeComponente, false, null));
        Responder((SensorPosicaoLigar m) => Ligar(m.IdentidadeComponente, true, m.Realinhamento));

        Responder((ObterSessaoDeTrabalhoAtual m) => Achar(Copia(sessoes.LastOrDefault(s => s.IdentidadeSessaoDoDispositivo == m.IdentidadeSessaoDoDispositivo && !s.Finalizada)),
            AvisosSessaoDeTrabalho.NaoEncontrado));
        Responder((AlterarSessaoDeTrabalho m) =>
        {
            int i = sessoes.FindIndex(s => s.Identidade == m.SessaoDeTrabalho.Identidade);
            if (i < 0)
                return AvisosSessaoDeTrabalho.NaoEncontrado;
            sessoes[i] = Copia(m.SessaoDeTrabalho);
            return AvisosSessaoDeTrabalho.Sucesso;
        });
        Responder((ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao m) => trabalhosPorAplicacao.ContainsKey(m.IdentidadeTrabalhoPorAplicacao)
            ? Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho>.Success(new(SessoesDoTrabalho(m.IdentidadeTrabalhoPorAplicacao, m.IncluirFinalizadas)
                .Skip(m.Pagina * m.TamanhoPagina).Take(m.TamanhoPagina).Select(s => Copia(s))))
            : Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho>.Failure(AvisosSessaoDeTrabalho.NaoEncontrado));

        Responder((ObterTrabalho m) => Achar(Copia(trabalhos.GetValueOrDefault(m.IdentidadeTrabalho)), AvisosTrabalho.NaoEncontrado));
        Responder((AlterarTrabalho m) => Substituir(trabalhos, m.Trabalho.Identidade, Copia(m.Trabalho)) ? AvisosTrabalho.Sucesso : AvisosTrabalho.NaoEncontrado);
        Responder((ObterTrabalhoPorAplicacao m) => Achar(Copia(trabalhosPorAplicacao.GetValueOrDefault(m.IdentidadeTrabalhoPorAplicacao)), AvisosTrabalhoPorAplicacao.NaoEncontrado));
        Responder((AlterarTrabalhoPorAplicacao m) => Substituir(trabalhosPorAplicacao, m.TrabalhoPorAplicacao.Identidade, Copia(m.TrabalhoPorAplicacao))
            ? AvisosTrabalhoPorAplicacao.Sucesso : AvisosTrabalhoPorAplicacao.NaoEncontrado);
        SerializacaoSimulada.Responder<InformacaoCurvaAB>(bus);

        Responder((CadastrarApontamentoAlarmeResumido m) =>
        {
            apontamentos.Add(Copia(m.ApontamentoAlarmeResumido));
            return AvisosApontamentoAlarmeResumido.Sucesso;
        });
        Responder((AlterarApontamentoAlarmeResumido m) =>
        {
            int i = apontamentos.FindLastIndex(a => a.Identidade == m.ApontamentoAlarmeResumido.Identidade);
            if (i < 0)
                return AvisosApontamentoAlarmeResumido.NaoEncontrado;
            apontamentos[i] = Copia(m.ApontamentoAlarmeResumido);
            return AvisosApontamentoAlarmeResumido.Sucesso;
        });
        Responder((ObterTodosApontamentosAlarmeResumidoPorTrabalhoPorAplicacao m) =>
        {
            if (!trabalhosPorAplicacao.ContainsKey(m.IdentidadeTrabalhoPorAplicacao))
                return Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido>.Failure(AvisosApontamentoAlarmeResumido.NaoEncontrado);
            var doTrabalho = SessoesDoTrabalho(m.IdentidadeTrabalhoPorAplicacao, m.IncluirFinalizados).Select(s => s.Identidade).ToHashSet();
            return Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido>.Success(
                new(apontamentos.Where(a => doTrabalho.Contains(a.IdentidadeSessaoDeTrabalho)).Select(s => Copia(s))));
        });
    }

    // Filling the tables (tests, the example). Records are stored as copies, sensors as given.

    public void DefinirSessao(SessaoDoDispositivo? sessaoDoDispositivo)
    {
        lock (trava) sessao = sessaoDoDispositivo;
    }

    public void AdicionarVeiculo(DispositivoControlando veiculo)
    {
        lock (trava) veiculos[veiculo.Identidade.IdentidadeDispositivo] = Copia(veiculo)!;
    }

    public void AdicionarImplemento(DispositivoAplicando implemento)
    {
        lock (trava) implementos[implemento.Identidade.IdentidadeDispositivo] = Copia(implemento);
    }

    public void AdicionarMicrocontrolador(IdentidadeEletronica eletronica, IdentidadeMicrocontrolador microcontrolador)
    {
        lock (trava) microcontroladores[eletronica] = microcontrolador;
    }

    public void AdicionarSensor(IdentidadeMicrocontrolador microcontrolador, SensorPosicao sensor)
    {
        lock (trava) sensores.Add((microcontrolador, sensor));
    }

    public void AdicionarSensor(IdentidadeMicrocontrolador microcontrolador, SensorPosicaoPreciso sensor)
    {
        lock (trava) sensoresPrecisos.Add((microcontrolador, sensor));
    }

    public void AdicionarSessaoDeTrabalho(SessaoDeTrabalho sessaoDeTrabalho)
    {
        lock (trava) sessoes.Add(Copia(sessaoDeTrabalho));
    }

    public void AdicionarTrabalho(Trabalho trabalho)
    {
        lock (trava) trabalhos[trabalho.Identidade] = Copia(trabalho);
    }

    public void AdicionarTrabalhoPorAplicacao(TrabalhoPorAplicacao trabalhoPorAplicacao)
    {
        lock (trava) trabalhosPorAplicacao[trabalhoPorAplicacao.Identidade] = Copia(trabalhoPorAplicacao);
    }

    // Read-only snapshots of the tables.

    public IReadOnlyDictionary<IdentidadeDispositivo, DispositivoControlando> Veiculos => Instantaneo(() => veiculos.ToDictionary());

    public IReadOnlyDictionary<IdentidadeDispositivo, DispositivoAplicando> Implementos => Instantaneo(() => implementos.ToDictionary());

    public IReadOnlyList<SessaoDeTrabalho> SessoesDeTrabalho => Instantaneo(() => sessoes.ToList());

    public IReadOnlyDictionary<IdentidadeTrabalho, Trabalho> Trabalhos => Instantaneo(() => trabalhos.ToDictionary());

    public IReadOnlyDictionary<IdentidadeTrabalhoPorAplicacao, TrabalhoPorAplicacao> TrabalhosPorAplicacao => Instantaneo(() => trabalhosPorAplicacao.ToDictionary());

    /// <summary>Saved parameters per (device, controller type).</summary>
    public IReadOnlyDictionary<(IdentidadeDispositivo Dispositivo, IdentidadeTipoControlador Tipo), object> Parametros => Instantaneo(() => parametros.ToDictionary());

    public IReadOnlyList<ApontamentoAlarmeResumido> Apontamentos => Instantaneo(() => apontamentos.ToList());

    private const string SemSensor = "Nenhum sensor de posição atribuído a esse componente.";

    private T Instantaneo<T>(Func<T> ler)
    {
        lock (trava) return ler();
    }

    private void Responder<TMessage, TResult>(Func<TMessage, TResult> responder) where TMessage : IMessage<TResult>
        => bus.Registrar<TMessage, TResult>((m, _) =>
        {
            lock (trava) return Task.FromResult(responder(m));
        });

    private void ResponderParametros<T>() where T : class
    {
        Responder((ObterParametroTipoAplicacao<T> m) => Achar(parametros.GetValueOrDefault((m.IdentidadeDispositivo, m.IdentidadeTipoControlador)) is T p ? Copia(p) : null,
            AvisosParametroTipoAplicacao.NaoEncontrado));
        Responder((AlterarParametroTipoAplicacao<T> m) =>
        {
            parametros[(m.IdentidadeDispositivo, m.IdentidadeTipoControlador)] = Copia(m.Parametro);
            return AvisosParametroTipoAplicacao.Sucesso;
        });
    }

    private IEnumerable<SessaoDeTrabalho> SessoesDoTrabalho(IdentidadeTrabalhoPorAplicacao trabalho, bool incluirFinalizadas)
        => sessoes.Where(s => s.IdentidadeTrabalhoPorAplicacao == trabalho && (incluirFinalizadas || !s.Finalizada));

    /// <summary>The configuration of the sensor assigned to a vehicle's component slot (precise sensors first).</summary>
    private ConfiguracaoSensorPosicao? ConfiguracaoDoComponente(IdentidadeComponenteTeorico identidade, bool soPreciso)
    {
        var componente = veiculos.Values.SelectMany(v => new[] { v.ComponenteTeoricoSensorPosicao, v.ComponenteTeorico1 })
            .FirstOrDefault(c => c?.Identidade == identidade)?.IdentidadeComponente;
        return sensoresPrecisos.FirstOrDefault(s => s.Sensor.Identidade == componente).Sensor?.Configuracao
            ?? (soPreciso ? null : sensores.FirstOrDefault(s => s.Sensor.Identidade == componente).Sensor?.Configuracao);
    }

    private OperationResult<bool> Ligar(IdentidadeComponenteTeorico identidade, bool ligado, PositionUtm2D? realinhamento)
    {
        if (ConfiguracaoDoComponente(identidade, false) is not { } configuracao)
            return OperationResult<bool>.Failure(SemSensor);
        configuracao.Ligado = ligado;
        if (realinhamento is { } r)
            configuracao.Realinhamento = r;
        return OperationResult<bool>.Success(true);
    }

    private static Result<T, TAviso> Achar<T, TAviso>(T? valor, TAviso naoEncontrado) where T : class
        => valor is null ? Result<T, TAviso>.Failure(naoEncontrado) : Result<T, TAviso>.Success(valor);

    private static bool Substituir<TChave, T>(Dictionary<TChave, T> tabela, TChave chave, T valor) where TChave : notnull
    {
        if (!tabela.ContainsKey(chave))
            return false;
        tabela[chave] = valor;
        return true;
    }

    private static DispositivoControlando? Copia(DispositivoControlando? v) => v is null ? null
        : new(v.Identidade, v.IdentidadeEletronica, v.Secoes, Copia(v.ComponenteTeoricoSensorPosicao), Copia(v.ComponenteTeorico1));

    // A shallow copy: the records keep value-typed or replaced-as-a-whole members.
    [return: System.Diagnostics.CodeAnalysis.NotNullIfNotNull(nameof(valor))]
    private static T? Copia<T>(T? valor) where T : class => valor is null ? null : (T)clonar.Invoke(valor, null)!;
}
