using System;
using System.Linq;
using System.Threading.Tasks;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Framework.Aplicacao.Messaging;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores.Controles;

/// <summary>
/// Criação das linhas: pontos marcados, gravação das curvas e linhas guardadas
/// </summary>
public partial class ControlLinhasVeiculo
{
    /// <summary>
    /// Curve points closer than this to the last recorded one are not recorded (metres).
    /// </summary>
    private const double DistanciaGravacao = 1.0;

    private Position2D ultimaPosicao = Position2D.Zero;

    /// <summary>
    /// Ponto A marcado; sem pontos enquanto A não foi marcado
    /// </summary>
    public PontoMarcado? PontoA => new(positionA);

    /// <summary>
    /// Ponto B marcado; sem pontos enquanto B não foi marcado
    /// </summary>
    public PontoMarcado? PontoB => new(positionB);

    public RealinhamentoAB? RealinhamentoAB { get; } = new();

    /// <summary>
    /// Linha geográfica perpendicular à linha AB, passando pelo ponto, com 2500 m para cada lado
    /// </summary>
    public GeoPolyLine2D CriarLinhaPerpendicularGeo(Position2D ponto)
    {
        var pontoMetros = UtmConversions.ToUtm(ref ponto, ZonaUtm).ToMetrePoint();
        var perpendicular = new PolyLine2D(linhaAbPolyline[linhaAbPolyline.Length - 2], pontoMetros).GetPerpendicularLine();

        return new GeoPolyLine2D(perpendicular.Points.Select(ConvertCompleteUtmToGeographic).ToArray());
    }

    /// <summary>
    /// Carrega uma linha guardada como linha ativa, sem desenhar
    /// </summary>
    public async Task CarregarLinhaSemMostrarSync(ShapeCurva linha)
    {
        var geometria = linha.Geometria;

        NomeDaLinha = linha.Nome;
        parallelLinesCount = linha.Nome.Contains("Livre", StringComparison.InvariantCulture) ? 3 : 7;
        linhaAbGeopolyline = geometria;
        linhaAbPolyline = UtmConversions.ToUtm(ref geometria, ZonaUtm).ToMetrePolyLine();

        await SimplifyAndExtendAbLine().WithSync();
        await CriarLinhasParalelas(false).WithSync();
    }

    /// <summary>
    /// Carrega e desenha uma linha guardada, a partir da última posição recebida
    /// </summary>
    public Task MostrarLinhaSelecionada(ShapeCurva linha)
    {
        return CriarLinhaAbGuardada(ultimaPosicao, linha.Geometria, linha.Nome);
    }

    /// <summary>
    /// Guarda o instante e a posição de cada fix e, enquanto uma curva é criada, grava os pontos
    /// </summary>
    private async Task GravarPontoCriacao(StatusSensorPosicao statusPosicao)
    {
        gpsTime = statusPosicao.DataHora;
        ultimaPosicao = statusPosicao.Posicao;

        // Only curves record points; a straight line needs just A and B. A paused curve or a
        // vehicle below the minimum speed records nothing.
        if (!CriandoLinha || ZonaUtm == null || LinhaCurvaPausada ||
            MenuTipoLinhaSelecionado is not (TipoLinha.Curva or TipoLinha.CurvaLivre or TipoLinha.CurvaLivreAutomatica) ||
            statusPosicao.Velocidade is { } velocidade && velocidade < VelocidadeMinima)
            return;

        var posicao = statusPosicao.Posicao;
        var ponto = UtmConversions.ToUtm(ref posicao, ZonaUtm).ToMetrePoint();

        if (linhaCriacao.Length == 0)
            linhaCriacao = new PolyLine2D(pointA);

        if (linhaCriacao[linhaCriacao.Length - 1].Distance(ponto) <= DistanciaGravacao)
            return;

        linhaCriacao = linhaCriacao.AddPoint(ponto);

        // Like the boundary, the curve being recorded is redrawn every seventh point.
        if (contPontosGravacao >= 6)
        {
            contPontosGravacao = 0;
            await bus.Send(new AlterarLinhaMutavel(identidadeLinhaCriacao!, linhaCriacao, 0.5f, 0)).WithSync();
        }
        else
        {
            contPontosGravacao += 1;
        }
    }

    /// <summary>
    /// Cria a linha AB ao marcar B: A e B para a reta, os pontos gravados para as curvas
    /// </summary>
    private async Task CriarLinha()
    {
        var linha = MenuTipoLinhaSelecionado == TipoLinha.Reta || linhaCriacao.Length == 0
            ? new PolyLine2D(pointA, pointB)
            : linhaCriacao.AddPoint(pointB);

        await CriarLinhaAb(linha).WithSync();
    }

    /// <summary>
    /// Mostra ou oculta a perpendicular ao fim da linha, guia da criação automática de curva livre
    /// </summary>
    private async Task MostrarLinhaPerpendicularCurvaLivre(bool mostrar)
    {
        if (identidadeLinhaPerpendicularCurvaLivre == null)
            return;

        var linha = mostrar && linhaAbPolyline.Length > 1 ? linhaAbPolyline.GetPerpendicularLine() : PolyLine2D.Zero;
        await bus.Send(new AlterarLinhaMutavel(identidadeLinhaPerpendicularCurvaLivre, linha, mostrar ? 0.5f : 0, 0)).WithSync();
    }
}
